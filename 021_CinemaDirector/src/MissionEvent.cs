/*
 * Runs a scripted mission moment that takes control away from the player and hands it back
 * afterwards. Launch crowd-controls the knight under the "CutScene" key and hides its selection
 * effect. End-level events first wait for the loading transition to finish showing, while others
 * load at once. Load streams a voice-over sound bank named after this object and the current
 * language. LoadDone hides the combat HUD and the transition, then calls the empty virtual Run.
 * EndEvent resumes the battle and can play a celebration cutscene; EventDone raises OnEventDone
 * and, for non-end-level events, releases the knight and restores the HUD.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using BelmeZa;

public class MissionEvent : MonoBehaviour
{
    private const string BASE_SOUNDBANK_PATH = "Audio/SoundBanks/VO/MissionEvent/";

    public float m_CamTransitionDuration;
    public CamFollowTarget m_CamFollowTarget;
    public Vector3 m_EventCenter;
    public GameObject m_EndCutsceneGO;
    public System.Collections.Generic.List<DialogTextData> m_DialogList;

    private RData mLoadedDialogSoundbank;
    private KnightCelebrationCutscene m_EndCutscene;
    private CombatHUD m_CombatHUD;
    private KnightController m_Knight;

    /// <summary>
    /// Defaults to true. It picks the transition path in Launch and decides, in EndEvent and
    /// EventDone, whether powers are cleared or control and the HUD are returned.
    /// </summary>
    protected bool m_IsEndLevel = true;

    public event System.Action OnEventDone;

    public virtual void Launch()
    {
        // Store Knight for later
        m_Knight = CombatManager.Instance.GetControlledKnight();
        m_Knight.GetCrowdControlled(new CrowdControlledInfo("CutScene"));
        m_Knight.KnightVisualRef.m_SelectedFX.gameObject.SetActive(false);
        
        m_CombatHUD = CombatManager.Instance.GetCombatHUD();

        if (m_IsEndLevel)
        {
            // The handler removes itself on its first call, so it runs once per Launch.
            ScreenManager.OnScreenAnimationInDone += OnTransitionInDone;

            // Show Transition
            LoadingTransitionManager.Instance.ShowTransition();
        }
        else
        {
            Load();
        }
    }

    private void OnTransitionInDone(RData aRData, UIScreen aScreen)
    {
        ScreenManager.OnScreenAnimationInDone -= OnTransitionInDone;

        Load();
    }

    public virtual void Load()
    {
        CoroutineManager.Instance.StartCoroutine(LoadDialogSoundbank());
    }

    public virtual void LoadDone()
    {
        m_CombatHUD.gameObject.SetActive(false);
        m_CombatHUD.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;
        LoadingTransitionManager.Instance.HideTransition();
        Run();
    }

    protected IEnumerator LoadDialogSoundbank()
    {
        mLoadedDialogSoundbank = GetCutSceneVOSoundBank();

        if (!RData.IsNullOrEmpty(mLoadedDialogSoundbank))
        {
            // Polls once per frame until the audio manager exists, then waits on the bank load.
            while (!AudioManager.IsInstantiated)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return AudioManager.Instance.LoadSoundBank(new SoundBankInfo(mLoadedDialogSoundbank, SoundCategory.VO.ToString()));
        }
    }

    protected virtual RData GetCutSceneVOSoundBank()
    {
        string lCutSceneName = this.gameObject.name;
        // Removes every "(Clone)" suffix: an object named Intro(Clone) gives the path
        // BASE_SOUNDBANK_PATH + "Intro" and, with a language code of en, the file name Intro_en.
        while (lCutSceneName.Contains("(Clone)"))
        {
            lCutSceneName = lCutSceneName.Replace("(Clone)", string.Empty);
        }
        

        string lCutsceneSoundBankRelPath = BASE_SOUNDBANK_PATH + lCutSceneName;
        string lCutsceneSoundBankFileName = lCutSceneName + "_" + LocalizationManager.CurrentLanguageCodeVO;
        RData lSoundBankCutsceneVO = new RData(lCutsceneSoundBankRelPath, lCutsceneSoundBankFileName, typeof(GameObject));

        return lSoundBankCutsceneVO;
    }

    protected IEnumerator UnloadDialogSoundbank()
    {
        if (!RData.IsNullOrEmpty(mLoadedDialogSoundbank))
        {
            AudioManager.Instance.UnloadSoundBank(mLoadedDialogSoundbank);
            mLoadedDialogSoundbank = null;
        }

        yield return null;
    }

    protected void StartCam(Transform aCamTarget)
    {
        if (aCamTarget != null)
        {
            m_CamFollowTarget.m_Ori.m_Target = aCamTarget;
            m_CamFollowTarget.m_Pos.m_Target = aCamTarget;
        }
        // Assumes the main camera's parent carries a CombatCamera.
        CombatCamera lCombatCamera = Camera.main.transform.parent.GetComponent<CombatCamera>();
        lCombatCamera.SetCombatCollisionsActive(false);

        if (!CombatManager.Instance.IsCurrentMissionMech())
        {
            lCombatCamera.SetShieldHUDColiderActive(false);
        }

        // A duration of zero or less snaps straight to the follow target; a positive one moves
        // there over that many seconds.
        if (m_CamTransitionDuration <= 0.0f)
            lCombatCamera.FollowTarget(m_CamFollowTarget, CAM_PRIORITY.MEDIUM);
        else
            lCombatCamera.MoveToFollowTarget(m_CamFollowTarget, m_CamTransitionDuration, CAM_PRIORITY.MEDIUM);
    }

    public virtual void Run() { }

    protected virtual void EndEvent()
    {
        if (CombatManager.Instance.IsBattlePaused())
            CombatManager.Instance.ResumeBattle();

        if (m_IsEndLevel)
        {
            CombatCamera lCombatCamera = Camera.main.transform.parent.GetComponent<CombatCamera>();
            lCombatCamera.SetIdle();
            // Clears all three power slots, indices 0 to 2.
            InventoryManager.Instance.SetPowerAtIndex(0, EPower.NONE);
            InventoryManager.Instance.SetPowerAtIndex(1, EPower.NONE);
            InventoryManager.Instance.SetPowerAtIndex(2, EPower.NONE);
        }

        if (m_EndCutsceneGO != null)
        {
            // With an end cutscene, EventDone waits for the cutscene's end callback instead of
            // running now.
            m_EndCutscene = Instantiate(m_EndCutsceneGO, m_EventCenter, Quaternion.identity).gameObject.GetComponent<KnightCelebrationCutscene>();
            m_EndCutscene.m_OnCutsceneEnd += CutsceneEnd;
            return;
        }
        CoroutineManager.Instance.StartCoroutine(UnloadDialogSoundbank());
        EventDone();
    }

    void CutsceneEnd()
    {
        m_EndCutscene.m_OnCutsceneEnd -= CutsceneEnd;
        EventDone();
    }

    protected void EventDone()
    {
        // Listeners run before the knight and the HUD are restored.
        if (OnEventDone != null)
            OnEventDone();

        // Fetches the knight again instead of using m_Knight, and skips restoring it if no knight
        // is controlled now.
        KnightController lKnight = CombatManager.Instance.GetControlledKnight();
        if (lKnight != null)
        {
            lKnight.KnightVisualRef.m_SelectedFX.gameObject.SetActive(true);
            if (!m_IsEndLevel)
            {
                lKnight.ReleaseCrowdControl("CutScene");
            }
        }

        if (!m_IsEndLevel)
        {
            m_CombatHUD.gameObject.SetActive(true);
            m_CombatHUD.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
        }
    }
}
