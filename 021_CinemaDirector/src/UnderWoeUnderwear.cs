/*
 * A pooled trigger sphere that, once armed, shrinks, slows and weakens one enemy that enters it.
 * Init places it, sizes and disarms the collider, and starts a named coroutine that re-arms the
 * collider 3.5 seconds later. OnTriggerEnter accepts only enemy-layer objects that carry no
 * ShrinkEffect and are not yet in the AffectedEnemies list of the owning UnderWoePower. It records
 * the enemy there, applies the three status effects and keeps the latest ones in fields.
 * ManagePowerDone ends those effect types on every living enemy, pools the FX and ends the stored
 * effects on cancel, and clears the references.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using BelmeZa;

/// <summary>
///  The Underwear use by the UnderWoePower, it an independant entity that will handle itself
/// </summary>
public class UnderWoeUnderwear : MonoBehaviour, IPoolableObject
{
    /// <summary>
    /// Settings passed in by Init; every hit reads durations, scales, sounds and FX from it.
    /// </summary>
    private UnderWoeData m_Data;
    /// <summary>
    /// Fetched in Init, so OnTriggerEnter and WaitAndActivateCollider depend on Init having run
    /// first.
    /// </summary>
    private SphereCollider m_Collider;
    /// <summary>
    /// Owner whose AffectedEnemies list stops an enemy from being recorded and affected twice
    /// through this object.
    /// </summary>
    private UnderWoePower m_Power;

    //FX
    private PlayingFX m_ShrinkFX;
    //PowerStatusEffect
    private ShrinkEffect m_ShrinkEffect;
    /// <summary>
    /// This field and the damage-reduction field hold the effects of the most recent enemy hit,
    /// whether they were newly added or existing ones that were reset.
    /// </summary>
    private ChangeMoveSpeedEffect m_SlowEffect;
    private DamageDealtModifier m_DmgReductionEffect;

    /// <summary>
    /// Initialize the underwear at its spawn position
    /// </summary>
    public void Init(UnderWoeData aData, Vector3 aSpawnPos, UnderWoePower aPower)
    {
        m_Power = aPower;

        //Init Collider
        m_Collider = GetComponent<SphereCollider>();
        m_Collider.enabled = false;  //give time for the fxs to flicker
        m_Data = aData;
        // The radius is taken straight from m_UnderwareDiameter with no halving.
        m_Collider.radius = m_Data.m_UnderwareDiameter;

        //Init view
        transform.position = aSpawnPos;

        // Stopping by name before starting means a re-Init of a reused object restarts the 3.5
        // second wait instead of running two timers.
        StopCoroutine("WaitAndActivateCollider");
        StartCoroutine("WaitAndActivateCollider");

    }
    

    /// <summary>
    /// Runs both when the power ends and when it is canceled. The enemy sweep runs in both cases,
    /// but the FX and stored-effect cleanup runs only on cancel.
    /// </summary>
    public void ManagePowerDone(bool aIsPowerCanceled)
    {
        // Stops the arming coroutine so a finished underwear cannot re-enable its collider later.
        StopAllCoroutines();

        // The sweep ends shrink, slow and damage-reduction effects on every alive enemy, including
        // enemies this object never touched. Each effect is found by component type.
        List<CharacterController> enemyList = CombatEnemyUtil.GetAliveEnemyList();
        CharacterController ctrlr;

        for (int i = 0; i < enemyList.Count; i++)
        {
            ctrlr = enemyList[i];

            ShrinkEffect shrink = ctrlr.GetComponent<ShrinkEffect>();
            if (shrink != null)
                shrink.EndEffect();

            ChangeMoveSpeedEffect slow = ctrlr.GetComponent<ChangeMoveSpeedEffect>();
            if (slow != null)
                slow.EndEffect();

            DamageDealtModifier dmgReduction = ctrlr.GetComponent<DamageDealtModifier>();
            if (dmgReduction != null)
                dmgReduction.EndEffect();
        }

        if (aIsPowerCanceled)
        {
            if (m_ShrinkFX != null)
                m_ShrinkFX.AddToPool();

            if (m_ShrinkEffect != null)
                m_ShrinkEffect.EndEffect();

            if (m_SlowEffect != null)
                m_SlowEffect.EndEffect();

            if (m_DmgReductionEffect != null)
                m_DmgReductionEffect.EndEffect();
        }

        // The null check covers a call that arrives before Init has fetched the collider.
        if (m_Collider != null)
            m_Collider.enabled = false;

        // Dropping the handles lets a pooled object start its next use without stale effect
        // references.
        m_ShrinkFX = null;
        m_ShrinkEffect = null;
        m_SlowEffect = null;
        m_DmgReductionEffect = null;
    }

    
    private void OnTriggerEnter(Collider aCol)
    {
        // The layer bit is tested against the enemy mask; other layers are ignored.
        if (((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.ENEMY) != 0)
        {
            CharacterController enemyController = aCol.GetComponent<CharacterController>();

            // An enemy that already carries a ShrinkEffect is skipped entirely. For this reason
            // ApplyShrink never checks for an existing one.
            if(enemyController != null && enemyController.GetComponent<ShrinkEffect>() != null)
                return;

            if (enemyController != null && !m_Power.AffectedEnemies.Contains(enemyController))
            {
                m_Power.AffectedEnemies.Add(enemyController); //avoid trigger twice
                
                ApplyShrink(enemyController);
                ApplySlow(enemyController);
                ApplyDamageDealtReduction(enemyController);

                // Turning the collider off after the first accepted enemy limits each arming to at
                // most one enemy.
                m_Collider.enabled = false;
            }
        }
    }

    /// <summary>
    /// If the enemy already has an effect, it is reset rather than stacked. A new effect gets its
    /// duration and speed multiplier scaled through PowerUtil.GetEffect by the power color.
    /// </summary>
    private void ApplySlow(CharacterController aEnemy)
    {
        m_SlowEffect = aEnemy.GetComponent<ChangeMoveSpeedEffect>();

        if (m_SlowEffect != null)
        {
            m_SlowEffect.Reset();
        }
        else
        {
            // AddStatusEffect may return null. In that case nothing is initialised and the field
            // stays null.
            m_SlowEffect = aEnemy.AddStatusEffect<ChangeMoveSpeedEffect>(m_Data.GenericData.PowerColor, false);

            if (m_SlowEffect != null)
            {
                ChangeMoveSpeedEffectData effectData = new ChangeMoveSpeedEffectData();
                effectData.m_Caster = m_Data.m_Caster;
                effectData.m_Duration = PowerUtil.GetEffect(m_Data.m_ShrinkDuration, m_Data.GenericData.PowerColor);
                effectData.SpeedMultiplier = PowerUtil.GetEffect(m_Data.m_MovementSpeedPercent, m_Data.GenericData.PowerColor);
                effectData.m_StatusClass =  typeof(ChangeMoveSpeedEffect);
                effectData.m_PowerColor = m_Data.GenericData.PowerColor;
                effectData.m_PowerElement = m_Data.GenericData.m_PowerElement;
                m_SlowEffect.Init(effectData);
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as ApplySlow, except that the duration is the raw m_ShrinkDuration.
    /// Only the multiplier goes through PowerUtil.GetEffect.
    /// </summary>
    private void ApplyDamageDealtReduction(CharacterController aEnemy)
    {
        m_DmgReductionEffect = aEnemy.GetComponent<DamageDealtModifier>();

        if (m_DmgReductionEffect != null)
        {
            m_DmgReductionEffect.Reset();
        }
        else
        {
            m_DmgReductionEffect = aEnemy.AddStatusEffect<DamageDealtModifier>(m_Data.GenericData.PowerColor, false);

            if (m_DmgReductionEffect != null)
            {
                DamageDealtModifierEffectData effectData = new DamageDealtModifierEffectData();
                effectData.m_Caster = m_Data.m_Caster;
                effectData.m_Duration = m_Data.m_ShrinkDuration;
                effectData.DamageMultiplier = PowerUtil.GetEffect(m_Data.m_AttackReducePercent, m_Data.GenericData.PowerColor);
                effectData.m_FlatDamage = 0;
                effectData.m_StatusClass = typeof(DamageDealtModifier);
                effectData.m_PowerColor = m_Data.GenericData.PowerColor;
                effectData.m_PowerElement = m_Data.GenericData.m_PowerElement;
                m_DmgReductionEffect.Init(effectData);
            }
        }
    }

    /// <summary>
    /// Plays the shrink sound attached to the enemy and spawns the scale-down FX parented to it so
    /// it follows the enemy. It then adds a ShrinkEffect that carries the growth sound and the
    /// scale-up FX for the return to size.
    /// </summary>
    private void ApplyShrink(CharacterController aEnemy)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_ShrinkSoundName, aEnemy.transform, 1f, 0f);

        // The FX lifetime is 1 second plus the fade wait. For example, with
        // m_WaitingTimeFadeParticules of 0.5 it lives 1.5 seconds.
        m_ShrinkFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ScaleDownFX, aEnemy.transform.position, Vector3.zero, 1f + m_Data.m_WaitingTimeFadeParticules, "Power", 1f, false, false);
        m_ShrinkFX.SetParent(aEnemy.transform);

        m_ShrinkEffect = aEnemy.AddStatusEffect<ShrinkEffect>(m_Data.GenericData.PowerColor, false);
		
        // Uses Unity's implicit object-to-bool conversion, so a destroyed or missing component
        // counts as false.
        if (m_ShrinkEffect)
        {
            ShrinkEffectData effectData = new ShrinkEffectData();
            effectData.m_Caster = m_Data.m_Caster;
            effectData.m_Duration = m_Data.m_ShrinkDuration;
            effectData.m_IsKnight = false;
            effectData.m_ScaleMultiplier = m_Data.m_ShrinkScale;
            effectData.m_ScaleSpeed = m_Data.m_ShrinkSpeed;
            effectData.m_SoundToPlay = m_Data.m_GrowthSoundName;
            effectData.m_Target = aEnemy;
            effectData.m_GrowFx = m_Data.m_ScaleUpFX;
            effectData.m_PoolName = "Power";
            effectData.m_StatusClass = typeof(ShrinkEffect);
            effectData.m_PowerColor = m_Data.GenericData.PowerColor;
            effectData.m_PowerElement = m_Data.GenericData.m_PowerElement;
            m_ShrinkEffect.Init(effectData);
        }
    }

    #region Coroutine Methods
    private IEnumerator WaitAndActivateCollider()
    {
        yield return new WaitForSeconds(3.5f);
        m_Collider.enabled = true;
    }
    #endregion

    #region IPoolableObject Members

    /// <summary>
    /// Stops the arming timer when the object is pooled, so an object sitting in the pool never
    /// turns its collider on.
    /// </summary>
    public void OnEnterPool()
    {
        StopCoroutine("WaitAndActivateCollider");
    }

    public void OnExitPool()
    {

    }

    #endregion
}
