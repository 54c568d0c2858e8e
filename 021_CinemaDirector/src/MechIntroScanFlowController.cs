/*
 * Stages the mech-intro scan: a miniboss is spawned outside combat, brought onto its podium, and
 * for a forbidden-power mission given a shield reveal, camera zoom and callout before the player
 * character entrance starts. Init places the floor and knight podium from MechInPos, creates the
 * boss and loads a VO sound bank that OnDestroy unloads. The scan-state hooks move the boss in or
 * far out through SmoothMove run on CoroutineManager, and the handle in m_BossSmoothMoveCoroutine
 * keeps at most one such move running. m_PresentationDone makes OnEnemyEntered run the
 * presentation only on the first arrival, while later arrivals only show the evaluation screen.
 * Camera callbacks subscribe to OnAnimationCompleted and unsubscribe themselves when they fire.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class MechIntroScanFlowController : ComboScanFlowController {

    // =========================================================
    // FIELDS
    // =========================================================

    // Boss anim
    private EnemyController          m_EnemyMiniBoss;
    /// <summary>
    /// Set to true by the first presentation, either in OnEnemyEntered or at once for a specific
    /// entrance; it is never reset here, so every later OnEnemyEntered goes to the evaluation
    /// screen instead.
    /// </summary>
    private bool                     m_PresentationDone;

    // Forbidden
    private const float              DELAY_BEFORE_STAFF_HIT_GROUND = 1.6f;
    private const float              DELAY_BEFORE_FORBIDDEN_REVEAL = 0.4f;
    /// <summary>
    /// Written to "_Dissolve" on the shield renderer's second material during the Jestro staff-hit
    /// step.
    /// </summary>
    private const float              DISSOLVE_VALUE_INGROUND       = 0.07f;
    /// <summary>
    /// Zoom and callout run side by side: the callout's first 1 s wait matches this 1 s zoom, so
    /// the sound and text start when the camera arrives.
    /// </summary>
    private const float              m_ForbiddenZoomDuration        = 1.0f;
    private const float              m_ForbiddenDezoomDuration      = 1.0f;
    private const float              m_ForbiddenCalloutDuration     = 1.0f;
    /// <summary>
    /// Holds a bank only when LoadSoundbank loaded it itself, so OnDestroy never unloads a bank
    /// that was already loaded before this controller.
    /// </summary>
    private RData                    m_ForbiddenPowerVO;

    // Movement
    private Vector3                  m_EnemyInPos    = new Vector3(4f, 0f, 0f);
    private Vector3                  m_EnemyOutPos   = new Vector3(12f, 0f, 0f);
    private Vector3                  m_EnemyFarOutPos= new Vector3(40f, 0f, 0f);
    /// <summary>
    /// Camera position restored by the dezoom at the end of ForbiddenPresentation.
    /// </summary>
    private Vector3                  m_CameraDetaultPos = new Vector3(0f, 3.2f, -18f);
    /// <summary>
    /// Started on CoroutineManager, not on this component, so StopAllCoroutines here does not stop
    /// it; StopBossSmoothCoroutine must be used.
    /// </summary>
    private Coroutine                m_BossSmoothMoveCoroutine;

    // =========================================================
    // INIT
    // =========================================================

    public override void Init(Scanner aScanner) {
        // Set before base.Init so MechPodiumPos, and MechInPos built from it, already hold
        // (-4,0,0) when the base runs.
        m_MechPodiumPos = new Vector3(-4f, 0f, 0f);
        base.Init(aScanner);

        // Only x of the floor moves to MechInPos.x; its y and z are kept.
        m_Scanner.m_FortrexFloor.transform.position = new Vector3(MechInPos.x, m_Scanner.m_FortrexFloor.transform.position.y, m_Scanner.m_FortrexFloor.transform.position.z);
        m_Scanner.m_KnightPodium.transform.position = MechPodiumPos;

        // ScanOut is true only when the next combat is not forbidden.
        m_MechAnimationController.SetBool("ScanOut", !MonoSingleton<CombatTransitionManager>.Instance.IsNextCombatForbidden);

        // Reuses an existing boss if one is set. The sound bank load runs as this component's
        // coroutine, so StopSpecificCoroutines can cut it short.
        CreateMinibossEnemy();
        StartCoroutine(LoadSoundbank());
    }

    public override void StopSpecificCoroutines() {
        // The boss move runs on CoroutineManager, so it is stopped explicitly before this
        // component's own coroutines are cleared.
        StopBossSmoothCoroutine();
        base.StopAllCoroutines();
        base.StopSpecificCoroutines();
    }

    protected override void OnDestroy() {
        m_EnemyMiniBoss = null;
        // Unloads only when the AudioManager still exists and LoadSoundbank recorded a bank.
        if (MonoSingleton<AudioManager>.IsInstantiated && !RData.IsNullOrEmpty(m_ForbiddenPowerVO))
            MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_ForbiddenPowerVO);
        base.OnDestroy();
    }

    private IEnumerator LoadSoundbank() {
        // No power data for the mission means no bank is loaded.
        GenericPowerData forbiddenPower = EForbiddenPowerMap.GetForbiddenPowerData(MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData.m_ForbiddenPower);
        if (forbiddenPower) {
            RData soundBankRData = PowerUtil.GetForbiddenPowerEnemyVOSoundBank(forbiddenPower);
            // An already loaded bank is skipped and left unrecorded.
            if (!RData.IsNullOrEmpty(soundBankRData) && !MonoSingleton<AudioManager>.Instance.IsSoundBankLoaded(soundBankRData)) {
                m_ForbiddenPowerVO = soundBankRData;
                SoundBankInfo info = new SoundBankInfo(soundBankRData, SoundCategory.VO.ToString());
                yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(info);
            }
        }
    }

    // =========================================================
    // SCAN STATE
    // =========================================================

    public override void StartScanningState() {
        base.StartScanningState();
        // Starting a scan hides the enemy podium and sends the boss to the far-out position over 1
        // s.
        ShowEnemyBoss(false, 1f);
    }

    public override void OnEnterPresentationState() {
        JestroFB jestro = m_EnemyMiniBoss.GetComponent<JestroFB>();
        // Jestro keeps its shield renderer on here; ForbiddenPresentation only adjusts its
        // dissolve. Other bosses hide the shield so PlayForbiddenShieldAppearSequence can reveal
        // it.
        if (jestro == null)
            ShowEnemyShield(false);

        // Clears the boss target and removes it from the CombatManager enemy list while it is
        // being staged.
        m_EnemyMiniBoss.SetTarget(null);
        MonoSingleton<CombatManager>.Instance.UnregisterEnemy(m_EnemyMiniBoss);

        // Target is (4,0,0) + 0.8 left = (3.2,0,0); OnEnemyEntered later snaps the boss to exactly
        // (4,0,0).
        Vector3 destination = m_EnemyInPos + Vector3.left * 0.8f;
        // A ForbiddenBoss with its own entrance drives the walk and presentation itself, so the
        // flag is set at once and later arrivals go to evaluation.
        if (IsEnemyEntranceSpecific()) {
            m_Scanner.m_EnemyPodium.SetActive(true);
            StartCoroutine(EnemyEntrance(destination));
            m_PresentationDone = true;
        }
        else {
            // The boss walks with its own movement, and OnEnemyEntered fires on arrival.
            m_EnemyMiniBoss.MoveDestination = destination;
            m_EnemyMiniBoss.OnDestinationReached += OnEnemyEntered;
        }
    }

    public override void OnEnterEvalState() {
        // Brings the boss back to m_EnemyInPos over 1 s; SmoothMove then calls OnEnemyEntered.
        ShowEnemyBoss(true, 1f);
    }

    // =========================================================
    // ENEMY LIFECYCLE
    // =========================================================

    private void CreateMinibossEnemy() {
        // Only one boss is created per controller; a repeated call only replays the intro sound.
        if (m_EnemyMiniBoss == null) {
            EEnemy type = MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData.MinibossEnemyType;
            // Spawned at the (8,0,0) midpoint with power colour NONE and all four flags false.
            m_EnemyMiniBoss = MonoSingleton<EnemySpawnManager>.Instance
                .CreateEnemy(type, (m_EnemyInPos + m_EnemyOutPos) * 0.5f, m_Mech.transform,
                    EPowerColor.NONE, false, false, false, false);

            m_EnemyMiniBoss.IsElite = false;
            m_EnemyMiniBoss.ChangeMoveSpeed(1f);
            m_EnemyMiniBoss.RemoveRedCircle();
            m_EnemyMiniBoss.transform.localScale = Vector3.one;
            // Starts at MinDissolve and is removed from the global enemy list.
            m_EnemyMiniBoss.SetDissolveValue(m_EnemyMiniBoss.MinDissolve);
            MonoSingleton<CombatManager>.Instance.UnregisterGlobalEnemy(m_EnemyMiniBoss);
        }
        m_EnemyMiniBoss.PlayIntroSound();
    }

    private void OnEnemyEntered() {
        // Unsubscribes first so one subscription triggers one run; when called as the SmoothMove
        // callback nothing was subscribed, and removing an absent handler does nothing.
        m_EnemyMiniBoss.OnDestinationReached -= OnEnemyEntered;

        // Snaps to the exact in position, including the 0.8 offset left by
        // OnEnterPresentationState.
        m_EnemyMiniBoss.transform.position = m_EnemyInPos;
        m_Scanner.m_EnemyPodium.SetActive(true);
        // Turns the model to face -z, toward the camera whose default z is -18.
        m_EnemyMiniBoss.VisualTransform.LookAt(m_EnemyMiniBoss.transform.position + Vector3.back);
        m_EnemyMiniBoss.GetAnimator().SetTrigger("FlourishIn");

        // The boss is paused in both branches so the flourish stays put during the cutscene or
        // entrance.
        if (!m_PresentationDone) {
            m_PresentationDone = true;
            if (MonoSingleton<CombatTransitionManager>.Instance.IsNextCombatForbidden) {
                m_EnemyMiniBoss.SetPaused(true);
                StartCoroutine(ForbiddenPresentation());
            }
            else {
                m_EnemyMiniBoss.SetPaused(true);
                StartPlayerCharacterEntrance();
            }
        }
        else {
            // Later arrivals, such as the return in the evaluation state, only reopen the
            // evaluation screen.
            m_Scanner.m_ScreensController.ShowEvaluationScreen();
        }
    }

    // =========================================================
    // MOVEMENT
    // =========================================================

    private void StopBossSmoothCoroutine() {
        if (m_BossSmoothMoveCoroutine != null) {
            MonoSingleton<CoroutineManager>.Instance.StopCoroutine(m_BossSmoothMoveCoroutine);
            m_BossSmoothMoveCoroutine = null;
        }
    }

    /// <summary>
    /// true moves the boss to the in position and calls OnEnemyEntered when done; false hides the
    /// enemy podium and moves the boss far out with no callback. Does nothing before a boss exists.
    /// </summary>
    public void ShowEnemyBoss(bool aValue, float aTime = 1f) {
        if (m_EnemyMiniBoss == null) return;
        // Stops any earlier move so two coroutines never drive the same transform.
        StopBossSmoothCoroutine();
        if (aValue) {
            m_BossSmoothMoveCoroutine = MonoSingleton<CoroutineManager>.Instance.StartCoroutine(
                SmoothMove(m_EnemyMiniBoss.transform, m_EnemyMiniBoss.transform.position, m_EnemyInPos, aTime, OnEnemyEntered));
        } else {
            m_Scanner.m_EnemyPodium.SetActive(false);
            m_BossSmoothMoveCoroutine = MonoSingleton<CoroutineManager>.Instance.StartCoroutine(
                SmoothMove(m_EnemyMiniBoss.transform, m_EnemyMiniBoss.transform.position, m_EnemyFarOutPos, aTime));
        }
    }

    public override void HideEnemyAndPodiums() {
        StopBossSmoothCoroutine();
        // Parks the boss far out, then hands its object to the FX pool under "CombatSpecific"; the
        // field still points at it.
        m_EnemyMiniBoss.transform.position = m_EnemyFarOutPos;
        MonoSingleton<FXManager>.Instance.AddToPool(m_EnemyMiniBoss.gameObject, "CombatSpecific");
        m_Scanner.m_KnightPodium.SetActive(false);
        m_Scanner.m_EnemyPodium.SetActive(false);
    }

    public override void DeleteCurrentMech() {
        if (m_Mech == null) return;
        // Unsubscribes before destroying so the handler is not left on a destroyed mech.
        m_Mech.OnDashDone -= OnMechBackFromTry;
        Destroy(m_Mech.gameObject);
        m_Mech = null;
        m_MechAnimationController = null;
    }

    // =========================================================
    // FORBIDDEN PRESENTATION
    // =========================================================

    private void ShowEnemyShield(bool aShow) {
        ForbiddenEnemyVisualReference forbiddenEnemyVisualReference = m_EnemyMiniBoss.GetComponent<ForbiddenEnemyVisualReference>();
        // The bool casts use Unity's object check, so a missing component or renderer skips the
        // change.
        if ((bool)forbiddenEnemyVisualReference && (bool)forbiddenEnemyVisualReference.m_ForbiddenShieldRenderer)
            forbiddenEnemyVisualReference.m_ForbiddenShieldRenderer.enabled = aShow;
    }

    /// <summary>
    /// Timeline when all parts are present: 2 s wait, shield reveal 0.6 + 1.8 = 2.4 s, zoom with
    /// callout 2 s, dezoom 1 s, then 0.5 s, for about 7.9 s before the player entrance.
    /// </summary>
    private IEnumerator ForbiddenPresentation() {
        JestroFB jestro = m_EnemyMiniBoss.GetComponent<JestroFB>();
        if (jestro != null) {
            yield return new WaitForSeconds(DELAY_BEFORE_STAFF_HIT_GROUND);
            ForbiddenEnemyVisualReference forbiddenVisual = m_EnemyMiniBoss.GetComponent<ForbiddenEnemyVisualReference>();
            if ((bool)forbiddenVisual && (bool)forbiddenVisual.m_ForbiddenShieldRenderer) {
                // The dissolve goes on the renderer's second material.
                Material mat = forbiddenVisual.m_ForbiddenShieldRenderer.materials[1];
                mat.SetFloat("_Dissolve", DISSOLVE_VALUE_INGROUND);
            }
            yield return new WaitForSeconds(DELAY_BEFORE_FORBIDDEN_REVEAL);
        } else {
            yield return new WaitForSeconds(2f);
        }

        yield return StartCoroutine(PlayForbiddenShieldAppearSequence());

        ForbiddenEnemyVisualReference forbVisual = m_EnemyMiniBoss.GetComponent<ForbiddenEnemyVisualReference>();
        // Aims at the shield bone if there is one, else the boss root, and then sits 0.6 up and 5
        // units toward the camera.
        Vector3 camDestination = forbVisual && forbVisual.m_ShieldBone
            ? forbVisual.m_ShieldBone.position
            : m_EnemyMiniBoss.transform.position;
        camDestination += new Vector3(0f, 0.6f, -5f);

        // The camera animator stays off while SmoothMove moves the camera and is turned back on
        // after the dezoom.
        m_Scanner.m_WorldCamera.CamAnimator.enabled = false;
        // Not awaited, so it runs beside ForbiddenCallout.
        StartCoroutine(SmoothMove(m_Scanner.m_WorldCamera.transform, m_Scanner.m_WorldCamera.transform.position, camDestination, m_ForbiddenZoomDuration));

        yield return StartCoroutine(ForbiddenCallout());

        // The dezoom is started and then waited for by the same 1 s duration.
        StartCoroutine(SmoothMove(m_Scanner.m_WorldCamera.transform, m_Scanner.m_WorldCamera.transform.position, m_CameraDetaultPos, m_ForbiddenDezoomDuration));
        yield return new WaitForSeconds(m_ForbiddenDezoomDuration);

        m_Scanner.m_WorldCamera.CamAnimator.enabled = true;
        yield return new WaitForSeconds(0.5f);
        StartPlayerCharacterEntrance();
    }

    private IEnumerator ForbiddenCallout() {
        yield return new WaitForSeconds(m_ForbiddenCalloutDuration);
        // Without power data only the first 1 s wait happens, with no sound and no text.
        GenericPowerData forbiddenPower = EForbiddenPowerMap.GetForbiddenPowerData(MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData.m_ForbiddenPower);
        if (forbiddenPower) {
            MonoSingleton<GameAudioManager>.Instance.PlayForbiddenPowerEnemyCalloutSound(forbiddenPower.PowerID);
            m_Scanner.m_ScreensController.ShowForbiddenText();
            yield return new WaitForSeconds(m_ForbiddenCalloutDuration);
        }
    }

    private IEnumerator PlayForbiddenShieldAppearSequence() {
        ForbiddenEnemyVisualReference forbiddenVisual = m_EnemyMiniBoss.GetComponent<ForbiddenEnemyVisualReference>();
        // Without the visual reference or renderer the sequence ends at once, with no effects.
        if ((bool)forbiddenVisual && forbiddenVisual.m_ForbiddenShieldRenderer != null) {
            MonoSingleton<GameAudioManager>.Instance.Play2DSound("LightningExplosion_SFX", 1f, 0f);

            FXReference fxReveal = m_Scanner.m_ScreensController.FxForbiddenEnemyReveal;
            fxReveal.gameObject.SetActive(true);
            fxReveal.transform.position = forbiddenVisual.m_ShieldBone ? forbiddenVisual.m_ShieldBone.transform.position : forbiddenVisual.transform.position;

            // The shield appears 0.6 s into the reveal effect, and the effect is turned off 1.8 s
            // later.
            yield return new WaitForSeconds(0.6f);
            ShowEnemyShield(true);
            yield return new WaitForSeconds(1.8f);
            fxReveal.gameObject.SetActive(false);

            FXReference fxElectricity = m_Scanner.m_ScreensController.FXForbiddenEnemyElectricity;
            fxElectricity.gameObject.SetActive(true);
            // The electricity effect is left active when the sequence ends.
            fxElectricity.transform.position = forbiddenVisual.m_ShieldBone ? forbiddenVisual.m_ShieldBone.transform.position : forbiddenVisual.transform.position;
        }
    }

    protected override void OnEnterTransitionToFight() {
        base.OnEnterTransitionToFight();
        // On the transition to the fight the boss moves far out over 1 s.
        ShowEnemyBoss(false, 1f);
    }

    // =========================================================
    // SCAN FX
    // =========================================================

    public override void OnCameraDownFromScanForReal() {
        // The first scan plays the go-to-fight camera animation, picked by the current state,
        // clears FirstScan and moves to TransitionToFight. Later scans play the include-enemy
        // animation, which leads back to evaluation.
        if (m_Scanner.FirstScan) {
            if (m_Scanner.m_StateMachine.CompareState(COMBO_SCAN_STATE.Evaluation))
                m_Scanner.m_WorldCamera.PlayGoToFightAnimMechIntro();
            else
                m_Scanner.m_WorldCamera.PlayGoToFightFromScanAnim();

            m_Scanner.FirstScan = false;
            m_MechAnimationController.SetTrigger("VsScreenOut");
            // Subscribed before the state change so the end of the camera animation is caught.
            m_Scanner.m_WorldCamera.OnAnimationCompleted += OnCameraFightTransitionDone;
            m_Scanner.ChangeState(COMBO_SCAN_STATE.TransitionToFight);
        }
        else {
            m_Scanner.m_WorldCamera.OnAnimationCompleted += OnCameraIncludeEnemyDone;
            m_Scanner.m_WorldCamera.PlayIncludeEnemyAnimation();
        }
    }

    public override void PlayGoDownFromScanAnim() {
        m_Scanner.m_WorldCamera.PlayGoDownMechMission();
        // Moves the mech to its receive-power position as the camera starts going down.
        SetMechReceivePowerPosition();
    }

    protected override void PlayGoBackFromFightAnim() {
        m_Scanner.m_WorldCamera.PlayGoBackFromFightMechIntroAnim();
    }

    protected override void PlayGoToFightAnim() {
        m_Scanner.m_WorldCamera.PlayGoToFightAnimMechIntro();
    }

    public override void PlayGoUpAnim() {
        m_Scanner.m_WorldCamera.PlayGoUpMechIntro();
    }

    private void OnCameraIncludeEnemyDone() {
        m_Scanner.m_WorldCamera.OnAnimationCompleted -= OnCameraIncludeEnemyDone;
        // If already in Evaluation the state is restarted by coroutine, since changing to the same
        // state is avoided.
        if (m_Scanner.m_StateMachine.CompareState(COMBO_SCAN_STATE.Evaluation))
            StartCoroutine(m_Scanner.RestartState(COMBO_SCAN_STATE.Evaluation));
        else
            m_Scanner.ChangeState(COMBO_SCAN_STATE.Evaluation);
    }

    /// <summary>
    /// true only when the boss has a ForbiddenBoss and that component reports a specific entrance.
    /// </summary>
    private bool IsEnemyEntranceSpecific() {
        ForbiddenBoss forbiddenBoss = m_EnemyMiniBoss.GetComponent<ForbiddenBoss>();
        if ((bool)forbiddenBoss && forbiddenBoss.IsEnemyEntranceSpecific())
            return true;
        return false;
    }

    private IEnumerator EnemyEntrance(Vector3 aDestination) {
        ForbiddenBoss forbiddenBossComponent = m_EnemyMiniBoss.GetComponent<ForbiddenBoss>();
        if ((bool)forbiddenBossComponent) {
            // Waits for the flourish entrance to the given point, facing -z, then starts
            // ForbiddenPresentation without awaiting it.
            yield return StartCoroutine(forbiddenBossComponent.ForbiddenFlourishEntrance(aDestination, Vector3.back, false));
            StartCoroutine(ForbiddenPresentation());
        }
    }

    /// <summary>
    /// Null until Init creates the boss.
    /// </summary>
    public EnemyController Enemy => m_EnemyMiniBoss;
}
