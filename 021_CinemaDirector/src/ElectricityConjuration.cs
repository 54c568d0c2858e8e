/*
 * Summons a storm cloud that keeps every targetable enemy paralyzed. InitialisePhase places the
 * cloud at the center of the screen, or at the caster when there is no combat HUD. It starts a
 * fade-in on the cloud material and builds one shared ParalyzedEffectData. CoroutineUpdate
 * refreshes the enemy list on each call and paralyzes enemies that lack the effect.
 * ManagePhaseDone swaps the fade-in for a fade-out, and on cancel it ends the paralysis on the
 * enemies in the last list.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElectricityConjuration : ComboPowerConjuration
{
    const string CLOUD_SFX = "ElectricityConjuration_Appear";
    const string LIGHTNING_SFX = "ElectricityConjuration_Lightning";

    const float CLOUD_FADETIME = 5f;

    ElectricityConjurationData m_TypedData;

    List<CharacterController> m_Enemies;

    Renderer m_CloudRenderer;
    Material m_Material;
    Coroutine m_FadeInRoutine;

    ParalyzedEffectData m_EffectData;

    public ElectricityConjuration()
        : base()
    {
    }

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as ElectricityConjurationData;

        // The center of the screen is turned into a world point 100 units from the camera.
        Vector3 spawnPos =  CombatManager.Instance.CombatHUD != null ? 
            CombatEnemyUtil.GetWorldPositionByRatio(CombatManager.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100) : m_Caster.Position;
        transform.position = spawnPos;

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(CLOUD_SFX, spawnPos, 0, 500);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(LIGHTNING_SFX, spawnPos, 0, 500);

        // The cloud FX outlives the phase by CLOUD_FADETIME, which leaves time for the fade-out
        // started in ManagePhaseDone.
        m_CloudRenderer = PlayComboFX(m_TypedData.m_CloudFX, spawnPos, Vector3.zero, m_RemainingTime + CLOUD_FADETIME, m_RemainingTime).GetComponent<FXReference>().GetSpecificChild(0).GetComponent<MeshRenderer>();
        // Unity's Renderer.materials returns the renderer's own material instances, so alpha
        // changes do not affect the shared material asset.
        m_Material = m_CloudRenderer.materials[0];
        
        PlayComboFX(m_TypedData.m_LightningFX, spawnPos, Vector3.zero, m_RemainingTime, -1f);

        // Runs on CoroutineManager rather than on this component, and the handle is kept so that
        // ManagePhaseDone can stop it.
        m_FadeInRoutine = CoroutineManager.Instance.StartCoroutine(FadeCloud(true));

        // One data object is shared by every paralysis applied during this phase.
        m_EffectData = new ParalyzedEffectData();
        m_EffectData.m_Caster = m_Caster;
        m_EffectData.m_Duration = m_TypedData.m_StunDuration;
        m_EffectData.m_Color = m_TypedData.m_EffectColor;
        m_EffectData.m_PowerColor = m_PowerData.PowerColor;
        m_EffectData.m_CCBehaviorVisual = EFX.STUNNED_FX;
        m_EffectData.m_PoolName = "Power";
        m_EffectData.m_StatusClass = typeof(ParalyzedEffect);
        m_EffectData.m_PowerElement = m_PowerData.m_PowerElement;

        // Setting the list here also lets CoroutineUpdate run, since that method returns while the
        // list is null.
        m_Enemies = CombatEnemyUtil.GetTargetableEnemyList();
    }

    void ApplyEffectToEnemies()
    {
        for (int i = 0; i < m_Enemies.Count; ++i)
        {
            // Enemies that already carry the effect are skipped, so repeated updates neither stack
            // it nor refresh its duration.
            ParalyzedEffect parEffect = m_Enemies[i].GetComponent<ParalyzedEffect>();
            if (parEffect != null)
                continue;

            parEffect = m_Enemies[i].AddStatusEffect<ParalyzedEffect>(m_PowerData.PowerColor, false);
            if (parEffect != null)
            {
                parEffect.Init(m_EffectData);
            }
        }
    }

    protected override void CoroutineUpdate()
    {
        if (m_Enemies == null)
        {
            return;
        }

        m_Enemies = CombatEnemyUtil.GetTargetableEnemyList();
        ApplyEffectToEnemies();
    }

    /// <summary>
    /// The fade-in never ends by itself. Alpha moves by one unit per second and is not clamped, so it
    /// only stops when the coroutine is stopped. The fade-out runs for CLOUD_FADETIME.
    /// </summary>
    IEnumerator FadeCloud(bool aIsFadeIn)
    {
        float elapsed = 0f;
        float dissolve = 1f;
        if (aIsFadeIn)
        {
            dissolve = 0f;
        }

        while (aIsFadeIn || elapsed < CLOUD_FADETIME)
        {
            elapsed += Time.deltaTime;
            if (aIsFadeIn)
            {
                dissolve += Time.deltaTime;
            }
            else
            {
                // In the fade-out, alpha drops from 1 to 0 in the first second and keeps falling
                // until five seconds have passed.
                dissolve -= Time.deltaTime;
            }

            m_Material.SetFloat("_Alpha", dissolve);
            yield return null;
        }
    }

    protected override void CallConjurationDoneEvent()
    {
        // Passes this transform, which InitialisePhase moved to the cloud position.
        ConjurationDone(transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Stops the fade-in started by this phase so only the fade-out writes alpha.
        if (m_FadeInRoutine != null)
        {
            CoroutineManager.Instance.StopCoroutine(m_FadeInRoutine);
            m_FadeInRoutine = null;
        }

        // The fade-out starts on every phase end, canceled or not.
        CoroutineManager.Instance.StartCoroutine(FadeCloud(false));

        if (aIsPhaseCanceled)
        {
            if (m_Enemies != null)
            {
                for (int i = 0; i < m_Enemies.Count; ++i)
                {
                    // Enemies destroyed since the last refresh compare equal to null under Unity,
                    // and they are skipped.
                    if (m_Enemies[i] != null)
                    {
                        ParalyzedEffect parEffect = m_Enemies[i].GetComponent<ParalyzedEffect>();
                        if (parEffect != null)
                        {
                            parEffect.EndEffect();
                        }
                    }
                }
            }
        }
    }
}
