/*
 * Stages a cutscene in which the player's knight walks up to a newly instantiated Ava NPC and a
 * dialog plays. PrepareCutScene loads Ava's prefab through an RData, instantiates it at the spawn
 * point, aims the camera at it and calls LoadDone. Run then moves the player's knight. Its arrival
 * opens the dialog, and the dialog's end calls EndEvent.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;

public class FindAvaMissionEvent : MissionEvent
{
    // API

    public FindAvaMissionEvent() : base()
    {
    }

    public override void Launch()
    {
		m_IsEndLevel = false;
        base.Launch();
    }

    public override void Load()
    {
        StartCoroutine(PrepareCutScene());

        base.Load();
    }

    IEnumerator PrepareCutScene()
    {
        GameObject clayGameObject = MonoSingleton<CombatManager>.Instance.GetControlledKnight().gameObject;
        mClay = clayGameObject.gameObject.AddComponent<CutSceneController>();

        RData lAvaRData = MonoSingleton<CombatManager>.Instance.m_AvaNPCRData;
        // Waits for the asset load; the prefab is read from target before Dispose is called.
        yield return lAvaRData.Load();

        GameObject lAvaPrefab = lAvaRData.target as GameObject;
        lAvaRData.Dispose();
     
        GameObject lNewGO;

        // LookRotation of (0.5, 0, 0.5) turns Ava halfway between +x and +z.
        lNewGO = GameObject.Instantiate(lAvaPrefab,  mSpawnPosition,  Quaternion.LookRotation(new Vector3(0.5f,0f,0.5f))) as GameObject;

        mAva = lNewGO.gameObject.AddComponent<CutSceneController>();

        StartCam(lNewGO.GetComponent<CharacterVisualReference>().m_CamTarget);

        LoadDone();

        yield break;
    }

    public override void Run()
    {
        mClay.OnPositionReached += OnClayReachedPosition;
        // The target is 3 units along +x from the spawn: (-160.93, 0, -3.6).
        mClay.MoveToPosition(new Vector3(mSpawnPosition.x+3, 0f, mSpawnPosition.z));

        mAva.LookAtThat(mClay.gameObject);
    }

    void OnClayReachedPosition()
    {
        // Clay turns to Ava only on arrival, not during the walk.
        mClay.LookAtThat(mAva.gameObject);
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
        mAva.UnregisterAndroidCallback();
        Object.Destroy(mClay);
		base.EndEvent();
    }

    // internal
    CutSceneController mClay;
    CutSceneController mAva;
    Vector3 mSpawnPosition = new Vector3(-163.93f, 0f, -3.6f);
}
