/*
 * Plays the tutorial intro where Jestro walks in, talks, summons minions and walks back out.
 * Launch locks and cancels powers, then Load loads the sound player and starts a coroutine that
 * spawns Jestro as a cutscene puppet. LoadDone hides the combat HUD, aims the camera and calls
 * Run. The dialog and the minion summon run concurrently, and two flags make whichever finishes
 * second send Jestro away. Reaching the start point again triggers EndEvent, which destroys Jestro
 * and restores the HUD.
 */
using System.Collections;
using BelmeZa;
using ObreVik;
using UnityEngine;

public class TutorialJestroIntroEvent : MissionEvent
{
    public RData JestroData;
    public CutsceneSFXPlayer m_CutsceneSFXPlayer;

    private CombatHUD m_CombatHud;
    private GameObject m_JestroObj;
    private CutSceneController mJestroCutsceneController;

    /// <summary>
    /// Jestro enters from x = -220 and stops at x = -200, then later returns to the start point to
    /// leave.
    /// </summary>
    private Vector3 mStartPosition = new Vector3(-220, 0f, -1.5f);
    private Vector3 mMoveToPosition = new Vector3(-200f, 0f, -1.5f);
    /// <summary>
    /// Whichever of the two flag-setting callbacks runs last calls MoveJestroAwayFromBattle, so it
    /// runs only once both are true.
    /// </summary>
    private bool mIsDialogComplete;
    private bool mIsMinionsSpawnComplete;

    public override void Launch()
    {
        m_CombatHud = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen).GetComponent<CombatHUD>();
        m_CombatHud.PowerHUD.SetPowerButtonsLocked(true);

        // Clear active powers
        PowerActivationManager.Instance.CancelAllPower();
        Load();
    }

    public override void Load()
    {
        m_CutsceneSFXPlayer.Load();
        StartCoroutine(PrepareCutScene());
    }

    /// <summary>
    /// The asset is disposed right after instantiation, so only the spawned copy stays in use. The
    /// Jestro behaviour is disabled so only the added CutSceneController moves the object.
    /// </summary>
    private IEnumerator PrepareCutScene()
    {
        if (!JestroData.IsLoaded)
        {
            yield return JestroData.Load();
        }

        m_JestroObj = Instantiate(JestroData.target) as GameObject;
        JestroData.Dispose();
        
        mJestroCutsceneController = m_JestroObj.AddComponent<CutSceneController>();
        m_JestroObj.SetActive(true);
        m_JestroObj.transform.position = mStartPosition;
        Jestro jestroControler = m_JestroObj.GetComponent<Jestro>();
        if (jestroControler != null)
        {
            jestroControler.enabled = false;
        }
        yield return new WaitForEndOfFrame();
        LoadDone();
    }

    public override void Run()
    {
        m_CutsceneSFXPlayer.PlaySFX(0);
        // Subscribe before moving so the arrival callback can't be missed, and unsubscribe on
        // arrival so the handler runs once.
        mJestroCutsceneController.OnPositionReached += OnJestroAppear;
        mJestroCutsceneController.MoveToPosition(mMoveToPosition);
    }

    private void OnJestroAppear()
    {
        mJestroCutsceneController.OnPositionReached -= OnJestroAppear;
        // The dialog takes two callbacks: one for completion and one for the summon moment inside
        // the dialog.
        DialogManager.Instance.ShowDialog(m_DialogList, OnJestroDialogCompleted, OnJestroSummonMinions, true, EDialogDirection.Left);
        CombatManager.Instance.PauseBattle(true);
    }

    public override void LoadDone()
    {
        m_CombatHud.gameObject.SetActive(false);
        StartCam(m_JestroObj.GetComponent<JestroVisualReference>().m_CamTarget);
        Run();
    }

    private void OnJestroDialogCompleted()
    {
        CombatManager.Instance.ResumeBattle();
        mIsDialogComplete = true;
        if (mIsMinionsSpawnComplete)
        {
            MoveJestroAwayFromBattle();
        }
    }

    private void OnJestroSummonMinions()
    {
        StartCoroutine(JestroSummonMinions());
    }

    /// <summary>
    /// Spawning resumes first, and after one second the battle resumes. If the dialog is still
    /// open, the battle is paused again in the same step.
    /// </summary>
    private IEnumerator JestroSummonMinions()
    {
        EnemySpawnManager.Instance.ResumeEnemySpawning();
        yield return new WaitForSeconds(1f);
        CombatManager.Instance.ResumeBattle();
        if (!mIsDialogComplete)
        {
            CombatManager.Instance.PauseBattle(true);
        }
        
        mIsMinionsSpawnComplete = true;
        if (mIsDialogComplete)
        {
            MoveJestroAwayFromBattle();
        }
    }

    private void MoveJestroAwayFromBattle()
    {
        m_CutsceneSFXPlayer.PlaySFX(1);
        EnemySpawnManager.Instance.GetCurrentCombatZone().StartCamera(1f);
        mJestroCutsceneController.OnPositionReached += OnJestroLeavedBattleField;
        // Gravity off and a trigger collider let Jestro walk back to the start point without being
        // stopped by physics or other bodies.
        mJestroCutsceneController.GetComponent<Rigidbody>().useGravity = false;
        mJestroCutsceneController.GetComponent<Collider>().isTrigger = true;
        mJestroCutsceneController.MoveToPosition(mStartPosition);
    }

    private void OnJestroLeavedBattleField()
    {
        mJestroCutsceneController.OnPositionReached -= OnJestroLeavedBattleField;
        EndEvent();
    }

    /// <summary>
    /// Undoes everything Launch and LoadDone changed before handing control back to the base event.
    /// </summary>
    protected override void EndEvent()
    {
        Destroy(mJestroCutsceneController.gameObject);
        mJestroCutsceneController = null;
        m_CombatHud.gameObject.SetActive(true);
        m_CombatHud.PowerHUD.SetPowerButtonsLocked(false);

        base.EndEvent();
    }
}
