/*
 * Stages a cutscene in which Clay walks up to Aaron, a dialog plays and Aaron walks away. Load
 * starts PrepareCutScene, which unlocks Aaron, picks or spawns a Clay actor and takes Aaron's
 * visual from the pool. Loading finishes only when Aaron's texture-ready event fires; that handler
 * calls LoadDone and starts the camera. Run moves Clay, Clay's arrival opens the dialog, and the
 * dialog's end calls EndEvent. EndEvent restores the hidden player when a substitute Clay was
 * used.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;

public class FindAaronMissionEvent : MissionEvent
{
    // API

    public FindAaronMissionEvent() : base()
    {
    }

    public override void Launch()
    {
        // Set before base.Launch so the flag is already false while the base launch runs.
        m_IsEndLevel = false; 
        base.Launch();
    }

    public override void Load()
    {
        // The coroutine runs over several frames, so base.Load is called while the cutscene is
        // still being prepared.
        StartCoroutine(PrepareCutScene());
        
        base.Load();
    }

    private IEnumerator PrepareCutScene()
    {
        MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Aaron);

        GameObject clayGameObject = null;

        // When the player controls another knight, a pooled Clay visual takes the player's
        // position with its visual scale reset to one. The player's object is hidden until
        // RestoreOriginalActor runs.
        if(MonoSingleton<CombatManager>.Instance.GetControlledKnight().GetKnightType() != EKnightType.Clay)
        {
            m_AdditionalActorSpawned = MonoSingleton<FXManager>.Instance.GetFromPool(EKnightMap.GetKnightData(EKnightType.Clay).m_VisualReference, "CombatSpecific");
            clayGameObject = m_AdditionalActorSpawned;
            clayGameObject.transform.position = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position;
            clayGameObject.GetComponent<KnightVisualReference>().m_VisualParent.transform.localScale = Vector3.one;
            
            MonoSingleton<CombatManager>.Instance.GetControlledKnight().gameObject.SetActive(false);
        }
        else
        {
            clayGameObject = MonoSingleton<CombatManager>.Instance.GetControlledKnight().gameObject;
        }

        mClay = clayGameObject.gameObject.AddComponent<CutSceneController>();

        m_KnightGO = MonoSingleton<FXManager>.Instance.GetFromPool(EKnightMap.GetKnightData(EKnightType.Aaron).m_VisualReference, "CombatSpecific");

        m_KnightGO.transform.position = mSpawnPosition;
        // Aaron faces +x and stays hidden until his texture is ready.
        m_KnightGO.transform.LookAt(m_KnightGO.transform.position + Vector3.right, Vector3.up);
        m_KnightGO.SetActive(false);

        // Aaron gets his own character script with input off and a MAX-priority "CutScene" crowd
        // control.
        KnightController lController = m_KnightGO.AddComponent(EKnightMap.GetKnightData(EKnightType.Aaron).CharacterScriptClass) as KnightController;
        lController.IsListeningInput = false;
        lController.GetCrowdControlled(new CrowdControlledInfo("CutScene", null, ECrowdControlPriority.MAX, EPowerColor.NONE));

        mAaron = m_KnightGO.AddComponent<CutSceneController>();

        // Polls once per frame until a KnightVisualController exists, because the texture event
        // can only be subscribed on that component.
        while(m_KnightGO.GetComponent<KnightVisualController>() == null)
        {
            yield return null;
        }

        m_KnightGO.GetComponent<KnightVisualController>().KnightTextureIsReady += OnKnightTextureReady;

        yield break;
    }

    private void OnKnightTextureReady(EKnightType aKnight)
    {
        LoadDone();
        m_KnightGO.SetActive(true);

        // Unsubscribing makes this handler run once for this event.
        m_KnightGO.GetComponent<KnightVisualController>().KnightTextureIsReady -= OnKnightTextureReady;

        StartCam(m_KnightGO.GetComponent<CharacterVisualReference>().m_CamTarget);
    }

    public override void Run()
    {
        mClay.LookAtThat(mAaron.gameObject);
        mClay.OnPositionReached += OnClayReachedPosition;
        // Clay stops 4 units along +x from Aaron's spawn, at height 0. The spawn (-60.52, 0,
        // -3.96) gives (-56.52, 0, -3.96).
        mClay.MoveToPosition(new Vector3(mSpawnPosition.x+4, 0f, mSpawnPosition.z));

        mAaron.LookAtThat(mClay.gameObject);
    }

    void OnClayReachedPosition()
    {
        // Unsubscribed first so a later arrival of Clay does not open the dialog again.
        mClay.OnPositionReached -= OnClayReachedPosition;
        MonoSingleton<DialogManager>.Instance.ShowDialog(m_DialogList, OnDialogDone);
    }

    void OnDialogDone()
    {
        // Aaron walks 10 units along +x and keeps his height and depth.
        mAaron.MoveToPosition(new Vector3(mAaron.transform.position.x + 10f, mAaron.transform.position.y, mAaron.transform.position.z));
        MonoSingleton<DialogManager>.Instance.HideDialog();
        EndEvent();
    }

    protected override void EndEvent()
    {
		base.EndEvent();
        
        mAaron.UnregisterAndroidCallback();
        // Only the CutSceneController component is destroyed, so Clay's object stays in the scene,
        // even when it is the player's own.
        Object.Destroy(mClay);
		RestoreOriginalActor();
    }

	void RestoreOriginalActor()
	{
		// m_AdditionalActorSpawned is non-null only when a substitute Clay was spawned, so nothing
		// happens when the player already was Clay.
		if (m_AdditionalActorSpawned != null)
		{
            GameObject lPlayer = MonoSingleton<CombatManager>.Instance.GetControlledKnight().gameObject;
            lPlayer.SetActive(true);
            // The player reappears where the substitute ended up, and the substitute then goes
            // back to the pool.
            lPlayer.transform.position = m_AdditionalActorSpawned.transform.position;

			MonoSingleton<FXManager>.Instance.AddToPool(m_AdditionalActorSpawned, "CombatSpecific");
		}
	}

    // internal
    CutSceneController mClay;
    CutSceneController mAaron;
    GameObject m_AdditionalActorSpawned;
    GameObject m_KnightGO;

    Vector3 mSpawnPosition = new Vector3(-60.52f, 0f, -3.96f);
}
