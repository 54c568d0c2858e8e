/*
 * Turns the non-immune targetable enemies into chickens for the power's duration. After a short
 * delay it hides each eligible enemy's visuals behind a pooled chicken FX, confuses and slows it,
 * and watches for its death. Each watched death drops healing chicken pickups and restores that
 * enemy's model, and once no chicken-form enemy remains the power is forced done. ManagePowerDone
 * restores visuals, effects, event subscriptions and the looping sound, and Cast must run first so
 * the typed data is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class TransformationPower : Power
{
    /// <summary>
    /// Cast fills this from SpecificData before CastPower calls back into UnleashPower, so every
    /// later method depends on Cast having run first.
    /// </summary>
    private TransformationData m_TypedPowerData = null;

    /// <summary>
    /// Maps each enemy currently shown as a chicken to the chicken FX parented under it; bosses,
    /// elites and untargetable enemies never enter it, and its count reaching zero on a death ends
    /// the power.
    /// </summary>
    private Dictionary<EnemyController, PlayingFX> m_TransformedEnemiesDict;
    /// <summary>
    /// Looping chicken sound; its completion callback nulls this field, so ManagePowerDone only
    /// stops a sound that is still playing.
    /// </summary>
    private AudioObject m_LoopSFX;
    /// <summary>
    /// Chicken pickups spawned by SpawnChicken during this activation.
    /// </summary>
    private List<PlayingFX> m_ChickenList;
    /// <summary>
    /// Every non-immune enemy subscribed to DeathReached, including those confused but not turned
    /// into chickens, so ManagePowerDone can unsubscribe them all.
    /// </summary>
    private List<EnemyController> m_WatchedEnemies;
    private const string CONFUSED_ID = "Confused";

    #region Functions
    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as TransformationData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_TransformationAppear_SFX);

        m_TransformedEnemiesDict = new Dictionary<EnemyController, PlayingFX>();
        m_WatchedEnemies = new List<EnemyController>();

        // The explosion plays at the caster with the power duration extended by
        // m_WaitingTimeFadeParticules.
        PlayPowerFX(m_TypedPowerData.m_ExplosionFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(),false);

        m_ChickenList = new List<PlayingFX>();
        
        // Transformation runs in a coroutine so it happens m_TransformeWaitDelay seconds (0.2 by
        // default) after the explosion starts.
        StartCoroutine(TransformeEnemies());
    }

    private IEnumerator TransformeEnemies()
    {
        // wait
        yield return new WaitForSeconds(m_TypedPowerData.m_TransformeWaitDelay);
        // Only targetable enemies are fetched; with a null or empty list the power is forced done
        // at once in the else branch.
        List<CharacterController> enemies = CombatEnemyUtil.GetTargetableEnemyList();
        if (enemies != null && enemies.Count > 0)
        {
            MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_TransformationTransform_SFX);
            m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_TransformationChicken_SFX);
            if (m_LoopSFX != null)
            {
                m_LoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) => { m_LoopSFX = null; });
            }

            for (int i = 0; i < enemies.Count; i++)
            {
                EnemyController enemyController = enemies[i] as EnemyController;
                // Enemies immune to the power's colour, to crowd control or to status effects only
                // get an immune icon and are skipped, so they are neither confused nor watched for
                // death.
                if (enemyController.IsImmuneToColor(mPowerData.PowerColor) || enemyController.IsImmuneToCrowdControl || enemyController.IsImmuneToStatusEffect)
                {
                    enemyController.AddIcon(EFX.IMMUNE_ICON, 1.5f, "CombatGeneric");
                    continue;
                }
                // Boss, elite and untargetable enemies still receive confusion and the speed
                // effect here; only the chicken visual is withheld.
                TransformeEnemy(enemyController, true, IsTransformable(enemyController));
                // This subscription drives the chicken drops and the end-of-power check in
                // OnDeathReached.
                enemyController.DeathReached += OnDeathReached;
                m_WatchedEnemies.Add(enemyController);

                // if no transformable enemies end the power
                if (enemies.Count <= 0)
                {
                    MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
                }
            }
        }
        else
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }

    /// <summary>
    /// Decides only whether the chicken visual is applied; for example a targetable elite returns
    /// false, so it is confused but keeps its own model.
    /// </summary>
    private bool IsTransformable(EnemyController aEnemy)
    {
        return aEnemy.IsTargetable() && !aEnemy.IsBoss && !aEnemy.IsElite;
    }

    private void OnDeathReached(CharacterController aEnemy)
    {
        PlayingFX tFXPlaying;
        var enemyController = aEnemy.GetEnemyController();

        // Unsubscribing first stops a later DeathReached from the same enemy from dropping
        // chickens again.
        aEnemy.DeathReached -= OnDeathReached;
        // Every watched enemy drops chickens on death, whether or not it was in chicken form.
        SpawnChicken(aEnemy.Position);
        // For an enemy in chicken form, the chicken FX is detached, reset to unit scale and pooled
        // so the next user does not inherit this parent or size, then the enemy's visuals are
        // re-enabled and its entry removed.
        if (m_TransformedEnemiesDict.TryGetValue(enemyController, out tFXPlaying))
        {
            // Kill Chicken
            tFXPlaying.transform.SetParent(null);
            tFXPlaying.transform.localScale = Vector3.one;
            tFXPlaying.AddToPool();
            TransformeEnemy(enemyController, false, IsTransformable(enemyController));
            m_TransformedEnemiesDict.Remove(enemyController);
        }

        // Checked on every watched death, so the power ends when the last chicken-form enemy dies,
        // or on any watched death once no chicken remains.
        if (m_TransformedEnemiesDict.Count == 0)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }

    /// <summary>
    /// With aToChicken true it adds confusion and, when aCanTransform is also true, a chicken FX
    /// that replaces the enemy's visuals; with false it only re-enables the visuals and
    /// aCanTransform is ignored.
    /// </summary>
    private void TransformeEnemy(EnemyController aEnemy, bool aToChicken, bool aCanTransform)
    {
        Transform tTransform;
        if (aToChicken)
        {
            if (aCanTransform)
            {
                tTransform = aEnemy.GetComponent<CharacterVisualReference>().m_VisualParent;
                // The chicken FX lasts as long as the power has left, read from
                // PowerActivationManager.RemainingTime.
                var tFX = PlayPowerFX(m_TypedPowerData.m_ChickenFX, aEnemy.transform.position, Vector3.zero, MonoSingleton<PowerActivationManager>.Instance.RemainingTime);
                // Scale is set while the FX is unparented; SetParent keeps world scale by default,
                // so the chicken keeps this size under the enemy's visual parent.
                tFX.transform.localScale = GetChickenScale(aEnemy);
                tFX.transform.SetParent(tTransform);
                // Zeroing the local rotation aligns the chicken with the enemy's visual parent
                // after reparenting.
                tFX.transform.localEulerAngles = Vector3.zero;

                // Each enemy may be added once per activation, since Dictionary.Add throws on a
                // duplicate key.
                m_TransformedEnemiesDict.Add(aEnemy, tFX);
                // Passing the chicken transform keeps it active while every other child of the
                // visual parent is hidden.
                EnableVisualEnemy(tTransform, aToChicken, tFX.transform);
            }
            // add confusion
            AddEffect(aEnemy);
        }
        else
        {
            tTransform = aEnemy.GetComponent<CharacterVisualReference>().m_VisualParent;
            EnableVisualEnemy(tTransform, aToChicken);
        }
    }

    /// <summary>
    /// NORMAL uses m_SmallScale, MEDIUM uses m_MoyenScale, and BIG or any other size falls through
    /// the default label to m_BigScale.
    /// </summary>
    private Vector3 GetChickenScale(EnemyController aEnemy)
    {
        Vector3 tChickenScale = Vector3.one;
        switch (aEnemy.GetEnemyData().m_EnemySize)
        {
            case EEnemySize.NORMAL:
                tChickenScale = m_TypedPowerData.m_SmallScale;
                break;
            case EEnemySize.MEDIUM:
                tChickenScale = m_TypedPowerData.m_MoyenScale;
                break;
            default:
            case EEnemySize.BIG:
                tChickenScale = m_TypedPowerData.m_BigScale;
                break;
        }

        return tChickenScale;
    }

    /// <summary>
    /// Sets every direct child of aEnemy except aChicken to the opposite of aEnable; with aEnable
    /// false and no chicken, all children are reactivated.
    /// </summary>
    private void EnableVisualEnemy(Transform aEnemy, bool aEnable, Transform aChicken = null)
    {
        foreach (Transform child in aEnemy)
        {
            if (child != aChicken)
            {
                child.gameObject.SetActive(!aEnable);
            }
        }
    }

    private void AddEffect(EnemyController aEnemy)
    {
        // Confusion uses BLIND priority and lasts GetDuration(); ManagePowerDone releases it by
        // CONFUSED_ID for chicken-form enemies.
        aEnemy.GetCrowdControlled(new CrowdControlledInfo(
                CONFUSED_ID,
                typeof(ConfusedBehaviour),
                ECrowdControlPriority.BLIND,
                mPowerData.PowerColor,
                GetDuration(), EFX.NONE));

        // AddStatusEffect can return null, in which case no speed effect is initialised for this
        // enemy.
        var tEffect = aEnemy.AddStatusEffect<ChangeMoveSpeedEffect>(mPowerData.PowerColor, false);
        if (tEffect != null)
        {
            var tEffectData = new ChangeMoveSpeedEffectData();
            tEffectData.m_StatusClass = typeof(ChangeMoveSpeedEffect);
            tEffectData.SpeedMultiplier = m_TypedPowerData.m_SpeedModifier;
            tEffectData.m_PowerColor = mPowerData.PowerColor;
            tEffectData.m_PowerElement = mPowerData.m_PowerElement;
            tEffect.Init(tEffectData);
        }
    }

    private void SpawnChicken(Vector3 aPosition)
    {
        // Each dropped chicken gets an equal share of the heal: PercentRegainByChicken 20,
        // m_HealRatio 0.5 and 4 drops gives 20 × 0.5 / 4 = 2.5 per chicken.
        var tPercentPerChicken = EnemySpawnManager.Instance.PercentRegainByChicken * m_TypedPowerData.m_HealRatio
                                / EnemySpawnManager.Instance.CountOfChickenDropByCombat;

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_TransformationChicken_Leg_SFX, aPosition);

        // A share of zero or less spawns no pickups, though the leg sound has already played.
        if (tPercentPerChicken > 0)
        {
            for (int i = 0; i < EnemySpawnManager.Instance.CountOfChickenDropByCombat; i++)
            {
                // Pickups are spawned at the power's own transform but initialised with the dead
                // enemy's position and the power's remaining time.
                var tChickenFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.POULET, transform.position, Vector3.forward, 0, "CombatGeneric");
                tChickenFX.gameObject.GetComponent<Poulet>().Init(
                            tPercentPerChicken,
                            "CombatGeneric",
                             aPosition,
                            true,
                            false,
                            MonoSingleton<PowerActivationManager>.Instance.RemainingTime);

                m_ChickenList.Add(tChickenFX);
            }
        }
    }

    /// <summary>
    /// The cleanup is the same whether or not the power was cancelled.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_ChickenList != null)
        {
            m_ChickenList.Clear();
            m_ChickenList = null;
        }

        if (m_TransformedEnemiesDict != null)
        {
            foreach (var enemy in m_TransformedEnemiesDict)
            {
                // Per chicken-form enemy, the speed effect found as a component is ended, visuals
                // are restored, the death handler and confusion are removed, and its chicken FX
                // goes back to the pool at unit scale.
                var tEffect = enemy.Key.GetComponent<ChangeMoveSpeedEffect>();
                if (tEffect != null)
                {
                    tEffect.EndEffect();
                }

                TransformeEnemy(enemy.Key, false, true);
                enemy.Key.DeathReached -= OnDeathReached;
                enemy.Key.ReleaseCrowdControl(CONFUSED_ID);
                enemy.Value.transform.localScale = Vector3.one;
                enemy.Value.AddToPool();
            }

            m_TransformedEnemiesDict.Clear();
        }
        // Covers enemies that never entered the dictionary; removing a handler that is no longer
        // attached does nothing in C#, so overlapping with the loop above is allowed.
        if (m_WatchedEnemies != null)
        {
            for (int i = 0; i < m_WatchedEnemies.Count; i++)
            {
                if (m_WatchedEnemies[i] != null)
                {
                    m_WatchedEnemies[i].DeathReached -= OnDeathReached;
                }
            }
            m_WatchedEnemies.Clear();
        }
        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop();
            m_LoopSFX = null;
        }
    }
    #endregion
}
