/*
 * Stages a cutscene that unlocks Lance. Every knight in the combat list is hidden, and new Clay
 * and Lance objects are instantiated from their loaded visuals around m_EventCenter.
 * PrepareCutScene loads the two assets one after the other and calls LoadDone once both exist. Run
 * walks Clay toward Lance, and Clay's arrival opens the dialog. When the dialog ends, EndEvent
 * destroys both objects before the base end runs.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;

public class FindLanceMissionEvent : MissionEvent
{
    // API

    public FindLanceMissionEvent() : base()
    {
    }

    public override void Launch()
    {
        base.Launch();
    }

    public override void Load()
    {
        StartCoroutine(PrepareCutScene());
        
        base.Load();
    }

    IEnumerator PrepareCutScene()
    {
        MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Lance);

        // Hides each knight in the combat list.
        foreach(CharacterController lCharacterController in MonoSingleton<CombatManager>.Instance.GetKnightList())
        {
            lCharacterController.gameObject.SetActive(false);
        }

		RData lKnightRData = EKnightMap.GetKnightData(EKnightType.Clay).m_VisualReference;
		yield return lKnightRData.Load();

		GameObject lSwingPrefab = lKnightRData.target as GameObject;
		lKnightRData.Dispose();

        // Subtracting Vector3.left * 10 places Clay 10 units along +x from the centre.
        // LookRotation faces +x, and the LookAt below turns Clay to -x, toward the centre.
        GameObject clayGameObject = GameObject.Instantiate(lSwingPrefab, m_EventCenter - Vector3.left * 10.0f, Quaternion.LookRotation(-Vector3.left)) as GameObject;
        clayGameObject.transform.LookAt(clayGameObject.transform.position - Vector3.right);

        clayGameObject.AddComponent(EKnightMap.GetKnightData(EKnightType.Clay).CharacterScriptClass);
        // The script is added first so GetComponent<KnightController> finds it for the cutscene
        // crowd control.
        clayGameObject.GetComponent<KnightController>().GetCrowdControlled(new CrowdControlledInfo("CutScene", null, ECrowdControlPriority.MAX, EPowerColor.NONE));

        mClay = clayGameObject.gameObject.AddComponent<CutSceneController>();

        lKnightRData = EKnightMap.GetKnightData(EKnightType.Lance).m_VisualReference;
		yield return lKnightRData.Load();

		GameObject lVisualPrefab = lKnightRData.target as GameObject;
		lKnightRData.Dispose();

        // Lance stands at the centre facing +x, toward Clay.
        GameObject knightGameObject = GameObject.Instantiate(lVisualPrefab, m_EventCenter, Quaternion.LookRotation(-Vector3.left)) as GameObject;

        knightGameObject.AddComponent(EKnightMap.GetKnightData(EKnightType.Lance).CharacterScriptClass);
        knightGameObject.GetComponent<KnightController>().GetCrowdControlled(new CrowdControlledInfo("CutScene", null, ECrowdControlPriority.MAX, EPowerColor.NONE));

        mLance = knightGameObject.AddComponent<CutSceneController>();

        StartCam(knightGameObject.GetComponent<CharacterVisualReference>().m_CamTarget);

        LoadDone();

        yield break;
    }

    public override void Run()
    {
        mClay.OnPositionReached += OnClayReachedPosition;
        // Clay walks from 10 units to 4.5 units along +x from the centre.
        mClay.MoveToPosition(m_EventCenter - Vector3.left * 4.5f);

        mLance.LookAtThat(mClay.gameObject);
    }

    void OnClayReachedPosition()
    {
        mClay.OnPositionReached -= OnClayReachedPosition;
        MonoSingleton<DialogManager>.Instance.ShowDialog(m_DialogList, OnDialogDone);
    }

    void OnDialogDone()
    {
        MonoSingleton<DialogManager>.Instance.HideDialog();
        EndEvent();
    }

    protected override void EndEvent()
    {
        mLance.StopLooking();
        // Both objects were instantiated by PrepareCutScene, so destroying them removes the actors
        // entirely.
        Object.Destroy(mClay.gameObject);
        Object.Destroy(mLance.gameObject);

        base.EndEvent();
    }

    // internal
    CutSceneController mClay;
    CutSceneController mLance;
}
