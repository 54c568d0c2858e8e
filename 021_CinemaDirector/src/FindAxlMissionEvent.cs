/*
 * Stages a cutscene that unlocks Axl and has Clay walk up to him before a dialog plays. When the
 * player controls another knight, a pooled Clay visual replaces the player, and the player is
 * hidden until the event ends. Axl's pooled visual stays hidden and frozen until its texture-ready
 * event fires; that handler calls LoadDone and starts the camera. Run moves Clay, Clay's arrival
 * opens the dialog, and the dialog's end calls EndEvent, which restores the player after the base
 * end.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;

public class FindAxlMissionEvent : MissionEvent
{
    // API

    public FindAxlMissionEvent() : base()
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
        MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Axl);

        GameObject clayGameObject = null; 

		// The substitute Clay starts at the player's position with its visual scale reset to one.
		// m_AdditionalActorSpawned records it for RestoreOriginalActor.
		if (MonoSingleton<CombatManager>.Instance.GetControlledKnight().GetKnightType() != EKnightType.Clay)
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

        m_KnightGO = MonoSingleton<FXManager>.Instance.GetFromPool(EKnightMap.GetKnightData(EKnightType.Axl).m_VisualReference, "CombatSpecific");

        m_KnightGO.transform.position = mSpawnPosition;
        // Axl faces +x and stays inactive until his texture is ready.
        m_KnightGO.transform.LookAt(m_KnightGO.transform.position + Vector3.right, Vector3.up);
        m_KnightGO.SetActive(false);

        // Axl gets his character script with input off and a MAX-priority "CutScene" crowd
        // control.
        KnightController lController = m_KnightGO.AddComponent(EKnightMap.GetKnightData(EKnightType.Axl).CharacterScriptClass) as KnightController;
        lController.IsListeningInput = false;
        lController.GetCrowdControlled(new CrowdControlledInfo("CutScene", null, ECrowdControlPriority.MAX, EPowerColor.NONE));

        mAxl = m_KnightGO.AddComponent<CutSceneController>();
	
        // Checks once per frame until a KnightVisualController exists, then subscribes to its
        // texture-ready event.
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

        // Unsubscribing keeps this handler from running twice.
        m_KnightGO.GetComponent<KnightVisualController>().KnightTextureIsReady -= OnKnightTextureReady;

        StartCam(m_KnightGO.GetComponent<CharacterVisualReference>().m_CamTarget);
    }

    public override void Run()
    {
        mClay.LookAtThat(mAxl.gameObject);
        mClay.OnPositionReached += OnClayReachedPosition;
        // The target is offset by 4 on both x and z, at height 0 rather than the spawn's 0.065.
        // For example, (-91, 0.065, -8.5) gives (-87, 0, -4.5).
        mClay.MoveToPosition(new Vector3(mSpawnPosition.x+4, 0f, mSpawnPosition.z+4));

        mAxl.LookAtThat(mClay.gameObject);
    }

    void OnClayReachedPosition()
    {
        // Removed first so only the first arrival opens the dialog.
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
        mAxl.UnregisterAndroidCallback();
        // Only the CutSceneController is destroyed, so the player's own object survives when it
        // played Clay.
        Object.Destroy(mClay);
		base.EndEvent();
		// Runs after base.EndEvent.
		RestoreOriginalActor();
    }

	void RestoreOriginalActor()
	{
		// Does nothing unless a substitute Clay was spawned. Otherwise the player is shown again
		// at the substitute's position, and the substitute is returned to the pool.
		if (m_AdditionalActorSpawned != null)
		{
            GameObject lPlayer = MonoSingleton<CombatManager>.Instance.GetControlledKnight().gameObject;
            lPlayer.SetActive(true);
            lPlayer.transform.position = m_AdditionalActorSpawned.transform.position;

			MonoSingleton<FXManager>.Instance.AddToPool(m_AdditionalActorSpawned, "CombatSpecific");
		}
	}



    // internal
    CutSceneController mClay;
    CutSceneController mAxl;
    GameObject m_AdditionalActorSpawned;
    GameObject m_KnightGO;

    Vector3 mSpawnPosition = new Vector3(-91f, 0.065f, -8.5f);
}
