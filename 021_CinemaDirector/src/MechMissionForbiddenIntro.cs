/*
 * Plays the forbidden power intro, either before a level or before a boss. Each path freezes the
 * controlled mech and makes it invincible, loads the SFX bank and any enemy voice bank, and shows
 * the power's name and icon with Animator "In"/"Out" triggers and callout audio. It then gives
 * input back and hides this screen. A ten-second failsafe started in Awake ends the intro if
 * nothing stops it first: the level path stops it only after its sequence ends, the boss path at
 * once. OnDestroy unloads the banks loaded here.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using TMPro;

public class MechMissionForbiddenIntro : UIScreen
{
    public Image m_Icon;
    public TextMeshProUGUI m_ForbiddenText;
    public RData m_SoundBank;
    private RData m_ForbiddenPowerVO;

    /// <summary>
    /// Set back to null when the timer fires or is stopped, so the null checks stop it at most
    /// once.
    /// </summary>
    Coroutine m_FailSafeCoroutine;

    protected override void OnDestroy()
    {
        if (MonoSingleton<AudioManager>.IsInstantiated)
        {
            MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_SoundBank);

            if(!RData.IsNullOrEmpty(m_ForbiddenPowerVO))
            {
                MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_ForbiddenPowerVO);
            }
        }

        base.OnDestroy();
    }

    public void Awake()
    {
        // The timer starts when the component wakes, before either intro method is called.
        m_FailSafeCoroutine = StartCoroutine(FailSafeTimer());
    }

    IEnumerator FailSafeTimer()
    {
        yield return new WaitForSeconds(10.0f);
        // If neither intro stops the timer within 10 seconds, input is given back and the screen
        // hidden anyway, so the mech is not left frozen when no intro runs.
        EndPreLevelIntro();
        m_FailSafeCoroutine = null;
    }

    /// <summary>
    /// The caller must run this as a coroutine. When no power data maps from the enum, the text and
    /// icon stay hidden and the method goes straight to stopping the timer and ending the intro.
    /// </summary>
    public IEnumerator StartForbiddenIntroPreLevel(EForbiddenPower aForbiddenPower)
    {
        // Clear all players input
        PauseKnight(true);

        GenericPowerData forbiddenPower = EForbiddenPowerMap.GetForbiddenPowerData(aForbiddenPower);
        m_ForbiddenText.gameObject.SetActive(false);
        m_Icon.gameObject.SetActive(false);

        if (forbiddenPower)
        {
            yield return StartCoroutine(LoadSoundbanks(forbiddenPower));

            // Set text and anim
            SetForbiddenPowerText(forbiddenPower);

            Animator animator = GetComponentInChildren<Animator>();
            animator.SetTrigger("In");

            SetForbiddenPowerTexture(forbiddenPower);

            // Coroutine for text and sound
            yield return StartCoroutine(ForbiddenCalloutLevel(forbiddenPower));

            animator.SetTrigger("Out");
            // Waits one second so the "Out" animation can play before the screen is hidden.
            yield return new WaitForSeconds(1.0f);
        }

        // Stopping the timer before ending keeps EndPreLevelIntro from running a second time when
        // the failsafe fires.
        if (m_FailSafeCoroutine != null)
        {
            StopCoroutine(m_FailSafeCoroutine);
            m_FailSafeCoroutine = null;
        }

        EndPreLevelIntro();
    }

    void EndPreLevelIntro()
    {
        // Give back player input
        PauseKnight(false);
        
        // Delete screen
        ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.MechMissionForbiddenIntro].m_Screen);
    }

    /// <summary>
    /// Boss variant; it stops the timer started on wake, since its sequence can run past
    /// 10 seconds.
    /// </summary>
    public IEnumerator StartForbiddenIntroPreBoss(EForbiddenPower aForbiddenPower, bool aReturnCombatCamera = false)
    {
        // The timer is stopped first because the boss sequence can wait up to 5 seconds for a boss
        // before its own timed steps.
        if (m_FailSafeCoroutine != null)
        {
            StopCoroutine(m_FailSafeCoroutine);
            m_FailSafeCoroutine = null;
        }

        // Clear all players input
        PauseKnight(true);
        // This is set before the power lookup, so it applies even when no power data is found.
        SetInCombatWithForbiddenBoss();

        GenericPowerData forbiddenPower = EForbiddenPowerMap.GetForbiddenPowerData(aForbiddenPower);
        m_ForbiddenText.gameObject.SetActive(false);
        m_Icon.gameObject.SetActive(false);

        if (forbiddenPower)
        {
            yield return StartCoroutine(LoadSoundbanks(forbiddenPower));

            // Set text and anim
            yield return StartCoroutine(ForbiddenCalloutBoss(forbiddenPower, aReturnCombatCamera));
        }

        // Give back player input
        PauseKnight(false);

        // Delete screen
        ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.MechMissionForbiddenIntro].m_Screen);
    }

    /// <summary>
    /// Passing true stops input, pauses the mech and makes it invincible; passing false undoes all
    /// three. The controlled mech is fetched again for each step.
    /// </summary>
    private void PauseKnight(bool aPause)
    {
        CombatManager.Instance.GetControlledMech().IsListeningInput = !aPause;
        CombatManager.Instance.GetControlledMech().SetPaused(aPause);
        CombatManager.Instance.GetControlledMech().IsInvincible = aPause;
    }

    private void SetInCombatWithForbiddenBoss()
    {
        CombatManager.Instance.GetControlledMech().SetInCombatWithForbiddenBoss();
    }

    private IEnumerator LoadSoundbanks(GenericPowerData aForbiddenPower)
    {
        if (MonoSingleton<AudioManager>.IsInstantiated)
        {
            // The SFX bank is loaded whenever the AudioManager exists. The voice bank is loaded
            // only when the power has one that is not yet loaded, and only then is it stored in
            // m_ForbiddenPowerVO, so OnDestroy unloads only a voice bank this screen loaded.
            yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(new SoundBankInfo(m_SoundBank, SoundCategory.SFX.ToString()));

            RData soundBankRData = PowerUtil.GetForbiddenPowerEnemyVOSoundBank(aForbiddenPower);
            if(!RData.IsNullOrEmpty(soundBankRData) && !MonoSingleton<AudioManager>.Instance.IsSoundBankLoaded(soundBankRData))
            {
                m_ForbiddenPowerVO = soundBankRData;
                SoundBankInfo info = new SoundBankInfo(soundBankRData, SoundCategory.VO.ToString());
                yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(info);
            }
        }
    }

    private void SetForbiddenPowerText(GenericPowerData aForbiddenPower)
    {
        m_ForbiddenText.gameObject.SetActive(true);
        m_ForbiddenText.text = aForbiddenPower.m_PowerNameLocID.Text;
    }

    private void SetForbiddenPowerTexture(GenericPowerData aForbiddenPower)
    {
        //Set texture
        m_Icon.gameObject.SetActive(true);
        m_Icon.sprite = SpriteResourcesManager.InstanceOrCreate.AddSpriteReference(SpriteResourcesManager.InstanceOrCreate.PowerIconPath(aForbiddenPower.PowerNameID));
    }

    /// <summary>
    /// Timeline: 0.5 s, then the enemy callout, 2 s, then a one-second blend to the start camera at
    /// low priority, 1 s, then the GPI and the laugh, then 1 s more, about 4.5 s before the
    /// caller's "Out".
    /// </summary>
    IEnumerator ForbiddenCalloutLevel(GenericPowerData aForbiddenPower)
    {
        // Play enemy vo, if any
        yield return new WaitForSeconds(.5f);
        GameAudioManager.Instance.PlayForbiddenPowerEnemyCalloutSound(aForbiddenPower.PowerID);
        yield return new WaitForSeconds(2f);

        // Set the camera to the start cam
        CombatManager.Instance.SetKnightFollowCam(CombatManager.Instance.m_StartCamera, 1.0f, CAM_PRIORITY.LOW);

        // Activate GPI
        yield return new WaitForSeconds(1.0f);
        ForbiddenGPIManager.Instance.ShowForbiddenGPI();

        // Play Laugh
        GameAudioManager.Instance.Play2DSound("Forbidden_Laugh_SFX");
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// "Out" is triggered first so the panel is hidden while the camera moves to the boss.
    /// </summary>
    IEnumerator ForbiddenCalloutBoss(GenericPowerData aForbiddenPower, bool aReturnCombatCamera)
    {
        Animator animator = GetComponentInChildren<Animator>();
        animator.SetTrigger("Out");

        // Wait until a boss is available
        CharacterController boss = CombatManager.Instance.GetGlobalEnemyList().Count > 0 ? CombatManager.Instance.GetGlobalEnemyList()[0] : null;
        float timeout = 5f;
        while (!boss && timeout > 0.0f)
        {
            boss = CombatManager.Instance.GetGlobalEnemyList().Count > 0 ? CombatManager.Instance.GetGlobalEnemyList()[0] : null;
            if (!boss)
            {
                timeout -= Time.deltaTime;
                yield return null;
            }
        }

        if (boss)
        {
            // Show/Hide the combat HUD
            ShowHud(false);

            yield return new WaitForSeconds(.5f);

            // Stop the activity of the boss
            boss.SetPaused(true);

            // Focus it
            Vector3 camDestination = boss.transform.position;
            // The camera sits 5 units along x, 4 up and 15 along +z from the boss, turned 180
            // degrees about Y so it looks back along -z toward the boss.
            camDestination += new Vector3(5f, 4.0f, 15.0f);
            Quaternion camRotation = Quaternion.Euler(0f, 180f, 0f);

            // Force idle
            CombatManager.Instance.GetCombatCamera.SetIdle();

            // Translate to see the boss
            Transform cameraTransform = CombatManager.Instance.GetCombatCamera.transform;
            yield return StartCoroutine(PositionCamera(cameraTransform, cameraTransform.position, camDestination, 
                cameraTransform.rotation, camRotation, 1.0f));

            // -Vector3.back equals Vector3.forward, so the boss's visual faces +z, toward the
            // camera.
            boss.VisualTransform.LookAt(boss.transform.position + -Vector3.back);
            animator.SetTrigger("In");

            // Set text and texture
            SetForbiddenPowerText(aForbiddenPower);
            SetForbiddenPowerTexture(aForbiddenPower);

            // Play boss start animation
            if(boss.GetComponent<ForbiddenBoss>().IsEnemyEntranceSpecific())
            {
                yield return StartCoroutine(boss.GetComponent<ForbiddenBoss>().ForbiddenFlourishEntrance(boss.transform.position, Vector3.forward, true));
            }
            else
            {
                boss.GetComponent<ForbiddenBoss>().PlayFlourishAnimation(2.5f, "FlourishIn");
            }

            // Play enemy vo, if any
            yield return new WaitForSeconds(.5f);
            GameAudioManager.Instance.PlayForbiddenPowerEnemyCalloutSound(aForbiddenPower.PowerID);
            yield return new WaitForSeconds(2f);

            // Play laugh
            GameAudioManager.Instance.Play2DSound("Forbidden_Laugh_SFX");
            animator.SetTrigger("Out");
            yield return new WaitForSeconds(1.0f);

            // Reverse pause
            boss.SetPaused(false);

            // Show/Hide the combat HUD
            ShowHud(true);

            // Without aReturnCombatCamera the camera stays on the boss shot.
            if(aReturnCombatCamera)
            {
                // Reverse cam to combat cam
                EnemySpawnManager.Instance.GetCurrentCombatZone().StartCamera(1f);
            }
        }
    }

    IEnumerator PositionCamera(Transform aCameraTransform, Vector3 aStartPosition, Vector3 aEndPosition, 
        Quaternion aStartRotation, Quaternion aEndRotation, float aDuration)
    {
        if (aCameraTransform != null)
        {
            float timer = 0.0f;

            while (timer < aDuration)
            {
                // Percent is read before the timer advances, so the last frame stays below 1 and
                // there is no final set to the end pose; with a 1 s duration and 0.4 s frames, the
                // percents are 0, 0.4 and 0.8. A null transform returns at once.
                float percent = timer / aDuration;
                timer += Time.deltaTime;
                aCameraTransform.position = Vector3.Lerp(aStartPosition, aEndPosition, percent);
                aCameraTransform.rotation = Quaternion.Lerp(aStartRotation, aEndRotation, percent);

                yield return null;
            }
        }
    }

    /// <summary>
    /// Both the combat HUD object and the mech combat HUD are toggled together.
    /// </summary>
    private void ShowHud(bool aShow)
    {
        MonoSingleton<CombatManager>.Instance.CombatHUD.gameObject.SetActive(aShow);
        MonoSingleton<CombatManager>.Instance.MechCombatHUD.Show(aShow);
    }
}
