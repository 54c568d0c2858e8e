/*
 * Plays the tutorial scene where the Fortrex rolls in behind the controlled knight, opens its
 * door, and the knight walks onto it. Load waits for the asset and for any knight switch, then
 * turns the knight into a cutscene puppet and works out the spawn point. A dialog follows, and its
 * completion calls Run. Run spawns the Fortrex and subscribes to its door events. The knight then
 * walks to the bridge point and then to the spawn point, and arriving there ends the event.
 */
using System.Collections;
using BelmeZa;
using ObreVik;
using UnityEngine;

public class TutorialMerlokGetClayWithFortrexEvent : MissionEvent
{
    public RData FortrexData;

    GameObject mFortrex;
    CombatIntroFortrex mCombatFortex;
    KnightController mClay;
    CutSceneController mClayCutSceneController;

    public float FortrexSpawnDistance = 15;
    /// <summary>
    /// Only x is recomputed at load time, and y and z stay as set here.
    /// </summary>
    public Vector3 StartPos = new Vector3 (0, 0, -1.58f);

    public override void Launch()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.CombatHUD);
        Load ();
    }

    public override void Load()
    {
        StartCoroutine(PrepareCutScene());
    }

    private IEnumerator PrepareCutScene()
    {
        if (!FortrexData.IsLoaded)
        {
            yield return FortrexData.Load();
        }

        // Waiting until no knight switch is in progress ensures GetControlledKnight returns the
        // knight that will stay on screen.
        while (CombatManager.Instance.IsSwitchingKnight)
        {
            yield return null;
        }

        mClay = CombatManager.Instance.GetControlledKnight();
        mClay.GetComponent<Rigidbody>().useGravity = false;
        mClay.KnightVisualRef.m_SelectedFX.gameObject.SetActive(false);
        
        // All child colliders become triggers, so the knight can walk through the Fortrex without
        // collisions.
        Collider[] colliders = mClay.gameObject.GetComponentsInChildren<Collider>();
        for (int cpt = 0; cpt < colliders.Length; cpt++)
        {
            colliders[cpt].isTrigger = true;
        }

        // The spawn point is placed FortrexSpawnDistance behind the knight on x. Example: knight
        // at x = 10 with the default 15 gives x = -5.
        StartPos.x = mClay.transform.position.x;
        StartPos.x -= FortrexSpawnDistance;
        
        mClayCutSceneController = mClay.gameObject.AddComponent<CutSceneController>();
        yield return new WaitForEndOfFrame();
        LoadDone();
    }


    public override void LoadDone()
    {
        CombatManager.Instance.PauseBattle(false);
        // Run is passed as the dialog's completion callback, so the Fortrex spawns only after the
        // dialog closes.
        DialogManager.Instance.ShowDialog(m_DialogList, Run, null, true, EDialogDirection.Left);
    }

    public override void Run()
    {
        StartCoroutine (PrepareFortrex ());
    }

    private IEnumerator PrepareFortrex()
    {
        SpawnFortrex ();
        StartCoroutine(PlayRollingFortrexSound ());
        // Door events are subscribed only after three end-of-frame waits following the spawn.
        yield return new WaitForEndOfFrame ();
        yield return new WaitForEndOfFrame ();
        yield return new WaitForEndOfFrame ();
        mCombatFortex.DoorStartOpen += OnDoorStartOpen;
        mCombatFortex.DoorOpened += OnFortrexReady;
    }

    private IEnumerator PlayRollingFortrexSound()
    {
        // Each frame lowers the pitch by 0.005 until it drops below 0.005, then stops the sound.
        // From a pitch of 1 that takes about 200 frames, a slowing-down roll.
        AudioObject fortrexSound = MonoSingleton<GameAudioManager>.Instance.Play2DSound("Fortrex_Decelerate_SFX", 1f, 0f);
        if (fortrexSound != null)
        {
            do
            {
                fortrexSound.pitch -= 0.005f;
                yield return null;
            } while (fortrexSound.pitch >= 0.005f);
            
            fortrexSound.Stop();
        }
    }

    /// <summary>
    /// Unsubscribes right away, so the opening-door sound plays once for this Fortrex.
    /// </summary>
    private void OnDoorStartOpen()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("Fortrex_OpeningDoor_SFX", mFortrex.transform, 1f, 0f, 0f);
        mCombatFortex.DoorStartOpen -= OnDoorStartOpen;
        StopCoroutine("PlayRollingFortrexSound");
    }

    private void SpawnFortrex()
    {
        mFortrex = Instantiate(FortrexData.target) as GameObject;
        mCombatFortex = mFortrex.GetComponent<CombatIntroFortrex>();
        FortrexData.Dispose();

        // A negative x scale mirrors the model, and the 90 degree turn about up orients it along
        // the lane before it is placed at StartPos.
        mFortrex.transform.localScale = new Vector3(-1, 1, 1);
        mFortrex.transform.localRotation = Quaternion.AngleAxis(90, Vector3.up);
        mFortrex.transform.position = StartPos;
        StartCam(mFortrex.GetComponent<CombatIntroFortrex>().m_CamTarget);
    }

    /// <summary>
    /// Each stage unsubscribes itself before chaining the next: door opened, then bridge point
    /// reached, then spawn point reached, then EndEvent.
    /// </summary>
    private void OnFortrexReady()
    {
        mCombatFortex.DoorOpened -= OnFortrexReady;
        mClayCutSceneController.OnPositionReached += OnknightFirstMovementDone;
        mClayCutSceneController.MoveToPosition(mCombatFortex.m_MoveToBridgePoint.transform.position);
    }

    private void OnknightFirstMovementDone()
    {
        mClayCutSceneController.OnPositionReached -= OnknightFirstMovementDone;
        mClayCutSceneController.OnPositionReached += OnKnightMovementDone;
        mClayCutSceneController.MoveToPosition(mCombatFortex.m_SpawnPoint.transform.position);
    }

    private void OnKnightMovementDone()
    {
        mClayCutSceneController.OnPositionReached -= OnKnightMovementDone;
        EndEvent();
    }

    protected override void EndEvent()
    {
        base.EndEvent();
    }
}
