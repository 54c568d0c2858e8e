/*
 * Spawns a spinning bot at the combat zone centre, or at the screen centre, which chases the
 * closest enemy. After its spin delay, each enemy entering m_AttackRadius around the bot is
 * knocked back and given a damage-over-time effect that ends when it leaves. AddBotFx creates the
 * bot and subscribes to its events. OnSpinFxReady adds the spin effect and creates the
 * TargetHelper, which Update refreshes every frame, raising OnCharacterAdded and
 * OnCharacterRemoved. When RemainingTime falls to m_OutDurationOffset, Update drops the helper and
 * sends the bot out; ManagePowerDone ends every effect, unsubscribes and stops the loop sound,
 * with a fade unless the power was canceled.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

///--------------------------------------------------------------------------------------
/// Pirouette around you slashing and do damage over time to enemies
/// 
///--------------------------------------------------------------------------------------
public class BeardedBallerinaPower : Power
{
	/// <summary>
	/// Damage-over-time ticks once per second.
	/// </summary>
	private const float HIT_FREQUENCY = 1f;

    private BeardedBallerinaData m_TypedPowerData = null;
    private BeardedBallerinaBot m_Bot = null;
	private List<DamageOverTimeEffect> m_DamageOverTimeEffectList = null;
    private TargetHelper m_TargetHelper = null;
	private HitData m_HitData = null;
    private AudioObject m_LoopSfx = null;
    /// <summary>
    /// Makes the out sequence in Update run once per cast.
    /// </summary>
    private bool m_IsStopped = false;
    
    public BeardedBallerinaPower()
    {
    }
    
    //Overrides
    //================================================================================================
	
    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as BeardedBallerinaData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_DamageOverTimeEffectList = new List<DamageOverTimeEffect>();
        m_IsStopped = false;
        m_HitData = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_AttackPower,
            PowerColor = mPowerData.PowerColor,
            HitFX = m_TypedPowerData.m_HitFx,
            FxPoolName = "Power",
            HitSoundName = m_TypedPowerData.m_HitSfx
        };

        AddBotFx();
    }


    // Methods
    //================================================================================================

    private void Update()
    {
        // Update idles until OnSpinFxReady creates the helper, and again after DeleteTargetHelper.
        if(m_TargetHelper == null)
        {
            return;
        }

        if(m_Bot == null)
        {
            return;
        }

        m_TargetHelper.UpdateTargets();

        //Returning event
        if(!m_IsStopped && RemainingTime <= m_TypedPowerData.m_OutDurationOffset)
        {
            DeleteTargetHelper();
            m_IsStopped = true;
            m_Bot.OnResetTarget -= OnResetTarget;
            m_Bot.OnSpinFxReady -= OnSpinFxReady;
            m_Bot.GoOut();
		}
	}

	private void AddBotFx()
	{
        CombatZone combatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        // Without a combat zone, this falls back to the world point under the centre of the camera
        // view.
        Vector3 zonePosition = combatZone != null ? combatZone.m_Center.position : CombatEnemyUtil.GetWorldPositionByRatio(CombatManager.Instance.GetCamera, new Vector2(0.5f, 0.5f));

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_AppearSfx, zonePosition);
        PlayPowerFX(m_TypedPowerData.m_AuraFx, zonePosition, Vector3.zero, m_TypedPowerData.m_AuraFxDuration + m_TypedPowerData.m_AuraFxFade, m_TypedPowerData.m_AuraFxDuration);

        PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_BotFx, zonePosition, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime);
		m_Bot = fx.gameObject.GetComponent<BeardedBallerinaBot>();
        m_Bot.OnSpinFxReady += OnSpinFxReady;
        m_Bot.OnResetTarget += OnResetTarget;
        // The bot gets m_AttackDistance as its stop radius, and its spin lasts the remaining time
        // minus the delay: 10 s remaining with a 2.5 s delay gives a 7.5 s spin.
        m_Bot.Spin(m_TypedPowerData.m_SpinFxDelay, RemainingTime - m_TypedPowerData.m_SpinFxDelay, m_TypedPowerData.m_PositionSpeed, m_TypedPowerData.m_RotationSpeed, m_TypedPowerData.m_AttackDistance);

        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LoopSfx);
        if (m_LoopSfx != null)
        {
            // The reference is cleared once the sound completes, so ManagePowerDone only stops it
            // while it is still playing.
            m_LoopSfx.SetPlayingCompleteCallback((aAudioObject) => { m_LoopSfx = null; });
        }
	}

    private void CreateTargetHelper()
    {
        m_TargetHelper = new TargetHelper()
        {
            OnCharacterAdded = OnCharacterAdded,
            OnCharacterRemoved = OnCharacterRemoved,
            RefreshTargetRule = RefreshTargetRule
        };
	}

    public void DeleteTargetHelper()
    {
        // Callbacks are detached first; applied effects stay in m_DamageOverTimeEffectList and are
        // ended in ManagePowerDone.
        if(m_TargetHelper != null)
        {
            m_TargetHelper.OnCharacterAdded = null;
            m_TargetHelper.OnCharacterRemoved = null;
            m_TargetHelper.RefreshTargetRule = null;
            m_TargetHelper.ClearTargets();
            m_TargetHelper = null;
        }
    }

    private void OnCharacterAdded(CharacterController a_Character)
    {
        AddDoTEffect(a_Character);
        // The knockback is centred on the bot's current position.
        a_Character.KnockBack(m_TypedPowerData.m_KnockBackForce, m_Bot.transform.position, m_TypedPowerData.m_KnockBackRadius);
    }

    private void AddDoTEffect(CharacterController a_Enemy)
    {
        DamageOverTimeEffect doTComp = a_Enemy.GetComponent<DamageOverTimeEffect>();
        // Only the first DamageOverTimeEffect found is checked; it is ended when it comes from
        // this caster, before a new one is added.
        if (doTComp != null && doTComp.Caster == this.mCaster)
        {
            doTComp.EndEffect();
        }

        doTComp = a_Enemy.AddStatusEffect<DamageOverTimeEffect>(mPowerData.PowerColor, false);
        if (doTComp != null)
        {
            DamageOverTimeData doTdata = new DamageOverTimeData();
            doTdata.HitFrequency = HIT_FREQUENCY;
            doTdata.m_HitData = this.m_HitData;
            doTdata.m_EffectFXPoolName = "Power";
            doTdata.m_Caster = this.mCaster;
            // The effect cannot outlast the power that applied it.
            doTdata.m_Duration = RemainingTime; // Just in case
            doTdata.m_PowerColor = this.mPowerData.PowerColor;
            doTdata.m_PowerElement = this.mPowerData.m_PowerElement;
            doTdata.m_StatusClass = typeof(DamageOverTimeEffect);
            doTComp.Init(doTdata);
            m_DamageOverTimeEffectList.Add(doTComp);
        }
        else
        {
            // An enemy that cannot take the effect is dropped from the helper's targets.
            m_TargetHelper.RemoveTarget(a_Enemy);
        }
    }

    private void OnCharacterRemoved(CharacterController a_Character)
    {
        // Only the DamageOverTimeEffect that this power applied and tracks is ended.
        foreach (DamageOverTimeEffect doTComp in a_Character.GetComponents<DamageOverTimeEffect>())
        {
            if (m_DamageOverTimeEffectList.Contains(doTComp))
            {
                m_DamageOverTimeEffectList.Remove(doTComp);
                doTComp.EndEffect();
                break;
            }
        }
    }

    private List<CharacterController> RefreshTargetRule()
	{
        // The area around the bot's current position is re-evaluated on each UpdateTargets.
        List<CharacterController> enemies = CombatEnemyUtil.FindEnemiesInRange(m_Bot.transform.position, m_TypedPowerData.m_AttackRadius);
        return enemies;
    }

    private void OnResetTarget()
    {
        // This takes the closest enemy at any range; a null result makes the bot raise
        // OnResetTarget again on its next step.
        m_Bot.SetTarget(CombatEnemyUtil.GetClosestEnemy(m_Bot.transform.position));
    }

    private void OnSpinFxReady()
    {
        // Unsubscribing makes the spin effect and helper get created once per cast.
        m_Bot.OnSpinFxReady -= OnSpinFxReady;
        AddSpinFx();

        CreateTargetHelper();
        OnResetTarget();
    }

    private void AddSpinFx()
    {
        // The spin effect plays for the remaining time, with its main phase ending
        // m_OutDurationOffset early, and follows the bot through SimpleFollow.
        var instance = PlayPowerFX(m_TypedPowerData.m_SpinFx, m_Bot.transform.position, Vector3.zero, RemainingTime, RemainingTime - m_TypedPowerData.m_OutDurationOffset);
        GameObject go = instance.gameObject;

        var comp = go.GetComponent<SimpleFollow>();
        comp.m_Target = m_Bot.transform;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
        DeleteTargetHelper();
        
        // The ending effect is played only when the power finishes normally.
        if(a_IsPowerCanceled == false)
        {
            if(m_TypedPowerData != null && m_Bot != null)
            {
                PlayPowerFX(m_TypedPowerData.m_EndingFx, m_Bot.transform.position, Vector3.zero, m_TypedPowerData.m_EndingFxDuration);
            }
        }

        if(m_Bot != null)
        {
            m_Bot.OnResetTarget -= OnResetTarget;
            m_Bot.OnSpinFxReady -= OnSpinFxReady;
            m_Bot = null;
        }

        // Every tracked effect is ended, including those on enemies still inside the area.
        if (m_DamageOverTimeEffectList != null)
        {
            int count = m_DamageOverTimeEffectList.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_DamageOverTimeEffectList[i] != null)
                {
                    m_DamageOverTimeEffectList[i].EndEffect();
                }
            }
            m_DamageOverTimeEffectList.Clear();
            m_DamageOverTimeEffectList = null;
        }

        // A canceled power stops the loop at once; otherwise it fades over m_LoopSfxFadeOut.
        if (a_IsPowerCanceled)
        {
            if(m_LoopSfx != null)
            {
                m_LoopSfx.Stop();
            }
        }
        else
        {
            if (m_LoopSfx != null)
            {
                m_LoopSfx.Stop(m_TypedPowerData.m_LoopSfxFadeOut);
            }
        }
	}
}
