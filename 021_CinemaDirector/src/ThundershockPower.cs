/*
 * Casts a flash power. After a short effect delay it fades a white screen in, confuses each alive,
 * targetable enemy for the rest of the power's duration, and gives the controlled knight a
 * ThundershockEffect carrying a weapon damage modifier. It then fades the screen back out.
 * WaitAndContinueSequence runs this timed sequence. ManagePowerDone stops it, hides any fader
 * still shown and, only on cancel, releases the confusion on the enemies that accepted it.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class ThundershockPower : Power
{
    const string CONFUSED_EFFECT_ID = "Confused";
    const float FX_DURATION = 1.5f;
    const float FX_WAIT_TIME = 0.5f;
    const float SCREEN_FADE_IN_TIME = 0.3f;
    const float WHITE_SCREEN_TIME = 0.25f;
    const float SCREEN_FADE_OUT_TIME = 0.5f;

    ThundershockData        mTypedPowerData;
    ScreenFader             m_WhiteScreen;
    List<CharacterController>  m_EnemyList;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as ThundershockData;
        // This power has no enemy-caster path, so mCaster must be set.
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }
                
    public override void UnleashPower()
    {
        base.UnleashPower();
        MonoSingleton<AudioManager>.Instance.PlaySound("Power_Thundershock");
        PlayPowerFX(EFX.THUNDERSHOCK, transform.position, Vector3.right, FX_DURATION);
        StartCoroutine(WaitAndContinueSequence());
    }

    private IEnumerator WaitAndContinueSequence()
    {
        yield return new WaitForSeconds(FX_WAIT_TIME);
        // The fader screen loads through a coroutine, and Value is read only after that coroutine
        // has finished.
        Coroutine<UIScreen> screenLoader = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.GameFader);
        yield return screenLoader.coroutine;
        m_WhiteScreen = screenLoader.Value as ScreenFader;

        m_WhiteScreen.SetColor(Color.white);
        m_WhiteScreen.FadeScreen(1f, SCREEN_FADE_IN_TIME);
        yield return new WaitForSeconds(SCREEN_FADE_IN_TIME);

        // The confusion and the knight effect start after the 0.5 s wait and the 0.3 s fade-in, so
        // this subtracts both to make them end with the power. For example, a duration of 10 s
        // gives 9.2 s.
        float effectRemainingDuration = GetDuration() - FX_WAIT_TIME - SCREEN_FADE_IN_TIME;
        List<CharacterController>  enemies = CombatEnemyUtil.GetAliveEnemyList();
        m_EnemyList = new List<CharacterController>();
        for (int i = 0; i < enemies.Count; ++i)
        {
            CharacterController enemy = enemies[i];
            if (enemy != null && enemy.IsTargetable())
            {
                if (enemy.GetCrowdControlled(
                    new CrowdControlledInfo(
                        CONFUSED_EFFECT_ID, typeof(ConfusedBehaviour),
                        ECrowdControlPriority.BLIND, mPowerData.PowerColor,
                        effectRemainingDuration, EFX.BLIND_ICON)))
                {
                    // Only enemies that accepted the crowd control are recorded, so a cancel
                    // releases exactly those.
                    m_EnemyList.Add(enemy);
                }
            }
        }

        KnightController knightRef = CombatManager.Instance.GetControlledKnight();
        ThundershockEffect effect = knightRef.AddStatusEffect<ThundershockEffect>(mPowerData.PowerColor, true);
        if (effect != null)
        {
            ThundershockEffectData data = new ThundershockEffectData();
            if (knightRef.GetKnightType() == EKnightType.Aaron)
            {
                // Aaron gets a dedicated status effect; other knights keep the default.
                data.m_StatusEffectFX = mTypedPowerData.m_AaronFX;
            }
            data.m_Duration = effectRemainingDuration;
            data.m_StatusClass = typeof(ThundershockEffect);
            data.m_BaseFlatDamage = mTypedPowerData.m_WeaponDamageModifierFlatBaseDamage;
            data.m_WeaponDamageModifier = GetEffect(mTypedPowerData.WeaponDamageModifier_AttackPowerPercent);
                
            data.m_Target = knightRef; // Player is the target
            data.m_PowerColor = mPowerData.PowerColor;
            data.m_PowerElement = mPowerData.m_PowerElement;

            effect.Init(data);
        }
        // The screen stays fully white for 0.25 s, then fades out over 0.5 s before the widget is
        // hidden.
        yield return new WaitForSeconds(WHITE_SCREEN_TIME);
        m_WhiteScreen.FadeScreen(0, SCREEN_FADE_OUT_TIME);
        yield return new WaitForSeconds(SCREEN_FADE_OUT_TIME);
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(m_WhiteScreen);
        // Cleared so ManagePowerDone does not hide the fader a second time.
        m_WhiteScreen = null;
    }

    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        StopAllCoroutines();
        if (m_WhiteScreen != null)
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(m_WhiteScreen);
            m_WhiteScreen = null;
        }

        // On a normal end, the confusion expires on its own duration. Dead enemies are skipped
        // when releasing.
        if (aIsPowerCanceled && m_EnemyList != null)
        {
            for (int i = 0; i < m_EnemyList.Count; ++i)
            {
                if (!m_EnemyList[i].IsDead())
                {
                    m_EnemyList[i].ReleaseCrowdControl(CONFUSED_EFFECT_ID);
                }
            }
            m_EnemyList = null;
        }
    }
}
