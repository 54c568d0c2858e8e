/*
 * Stages a cutscene that unlocks Macy, unless the current mission is already completed. In that
 * case Launch ends the event at once. Otherwise PrepareCutScene hides the combat knights and
 * instantiates Clay and Macy from their loaded visuals around m_EventCenter. It aims the camera at
 * Macy and calls LoadDone. Run walks Clay toward Macy, and Clay's arrival opens the dialog. When
 * the dialog ends, EndEvent destroys both actors.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;

public class FindMacyMissionEvent : MissionEvent
{
    // API

    public FindMacyMissionEvent() : base()
    {
    }

    public override void Launch()
    {
        // Macy is unlocked before the completion check, so she is unlocked even when the cutscene
        // is skipped.
        MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Macy);
        
        // An already completed mission calls EventDone and returns without calling base.Launch.
        if(MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(MonoSingleton<CombatManager>.Instance.MissionData.Id))
        {
            EventDone();
            return;
        }

        base.Launch();
    }

    public override void Load()
    {
        StartCoroutine(PrepareCutScene());
        
        base.Load();
    }

    IEnumerator PrepareCutScene()
    {
        // Hides each knight in the combat list.
        foreach(CharacterController lCharacterController in MonoSingleton<CombatManager>.Instance.GetKnightList())
        {
            lCharacterController.gameObject.SetActive(false);
        }

        RData lKnightRData = EKnightMap.GetKnightData(EKnightType.Clay).m_VisualReference;
		yield return lKnightRData.Load();
		
		GameObject lSwingPrefab = lKnightRData.target as GameObject;
		lKnightRData.Dispose();

		// Clay starts 10 units along +x from the centre. The LookAt on the next line turns him to
		// face -x, toward Macy.
		GameObject clayGameObject = GameObject.Instantiate(lSwingPrefab, m_EventCenter - Vector3.left * 10.0f, Quaternion.LookRotation(-Vector3.left)) as GameObject;
        clayGameObject.transform.LookAt(clayGameObject.transform.position - Vector3.right);

        clayGameObject.AddComponent(EKnightMap.GetKnightData(EKnightType.Clay).CharacterScriptClass);
        // Adding the script first lets GetComponent<KnightController> apply the MAX-priority
        // cutscene crowd control.
        clayGameObject.GetComponent<KnightController>().GetCrowdControlled(new CrowdControlledInfo("CutScene", null, ECrowdControlPriority.MAX, EPowerColor.NONE));

        mClay = clayGameObject.gameObject.AddComponent<CutSceneController>();

        lKnightRData = EKnightMap.GetKnightData(EKnightType.Macy).m_VisualReference;
		yield return lKnightRData.Load();

		GameObject lVisualPrefab = lKnightRData.target as GameObject;
		lKnightRData.Dispose();
     
        // Macy is placed at the centre facing +x, toward Clay.
        GameObject knightGameObject = GameObject.Instantiate(lVisualPrefab, m_EventCenter, Quaternion.LookRotation(-Vector3.left)) as GameObject;

        knightGameObject.AddComponent(EKnightMap.GetKnightData(EKnightType.Macy).CharacterScriptClass);
        knightGameObject.GetComponent<KnightController>().GetCrowdControlled(new CrowdControlledInfo("CutScene", null, ECrowdControlPriority.MAX, EPowerColor.NONE));

        mMacy = knightGameObject.AddComponent<CutSceneController>();

        StartCam(knightGameObject.GetComponent<CharacterVisualReference>().m_CamTarget);

        LoadDone();

        yield break;
    }

    public override void Run()
    {
        mClay.OnPositionReached += OnClayReachedPosition;
        // Clay stops 4.5 units along +x from the centre.
        mClay.MoveToPosition(m_EventCenter - Vector3.left * 4.5f);

        mMacy.LookAtThat(mClay.gameObject);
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
        mMacy.StopLooking();
        // Both objects exist only for this cutscene, so they are destroyed whole rather than only
        // their components.
        Object.Destroy(mClay.gameObject);
        Object.Destroy(mMacy.gameObject);

        base.EndEvent();
    }

    // internal
    CutSceneController mClay;
    CutSceneController mMacy;
}
