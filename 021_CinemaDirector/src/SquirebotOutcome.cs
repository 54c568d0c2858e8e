/*
 * Runs the Squirebot outcome of a combo power: on activation it spawns one healer bot that follows
 * the caster and two fighter bots that push each other apart, and gives the caster a
 * heal-over-time effect. Fighters start without a target, so their first pursuit reports a miss,
 * and the missed and completed handlers then choose a target through GetBestTarget. Each fighter's
 * target is kept in a SquirebotStuff entry found by bot reference. Swing starts slow the target,
 * completed swings hit enemies in front of the bot, target deaths abort pursuits, and
 * ManagePhaseDone detaches the handlers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handle Squirebot Outcome effects on all enemies.
/// Spawn one Squirebot to heal the player, and 2 Squirebots
/// to attack enemies
/// </summary>
public class SquirebotOutcome : ComboPowerOutcome
{
    private SquirebotOutcomeData m_TypedData;
    private SquirebotDupe m_BotHealer;
    private HitData m_HitData;
    private ChangeMoveSpeedEffect m_SpeedEffect;
    private HealEffectData m_HealEffectData;
    private HealEffect m_HealEffect;
    /// <summary>
    /// Sized for the two fighters spawned in ActivateEffects; the event handlers find entries by
    /// bot reference.
    /// </summary>
    private List<SquirebotStuff> m_BotFighters = new List<SquirebotStuff>(2);

    // Attacking Squirebot stuff
    private class SquirebotStuff
    {
        /// <summary>
        /// Pairs a fighter with the enemy it is chasing; m_Target is null between a clear and the
        /// next assignment.
        /// </summary>
        public SquirebotDupe m_Bot;
        public CharacterController m_Target;
    }

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as SquirebotOutcomeData;
        // The hit and heal data are built once here and reused by every fighter hit and by the
        // caster's heal.
        m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, Color.yellow, m_PowerData.PowerColor);
        m_HitData.HitSoundName = m_TypedData.m_SquirebotAttack_SFX;
        m_HitData.HitFX = m_TypedData.m_SquirebotSwordImpactFX;
        m_HitData.HitFXColors = m_TypedData.m_SquirebotSwordImpactFXColors;
        m_HitData.FxPoolName = "Power";
        m_HealEffectData = new HealEffectData(m_TypedData.m_HealPerTick)
        {
            m_StatusClass = typeof(HealEffect),
            m_Duration = m_TypedData.m_HealingDuration,
            m_Tick = m_TypedData.m_HealTick,
            m_PowerColor = m_PowerData.PowerColor,
            m_PowerElement = m_PowerData.m_PowerElement,
            m_StatusEffectFX = m_TypedData.m_HealingFX,
            m_FadeTime = 2f
        };
    }

    public override void ActivateEffects()
    {
        GameAudioManager.Instance.Play2DSound(m_TypedData.m_SquirebotAppear_SFX);
		SquirebotDupe.FOOT_STEP_SFX = m_TypedData.m_SquirebotFootstep_SFX;
        // The FX lives for m_SquirebotDuration plus the fade-out; the bot script comes from slot 0
        // of its FXReference and receives the FX transform and the healer parameters before it
        // starts following the caster.
        PlayingFX lFX = PlayComboFX(m_TypedData.m_SquirebotHealerFX, transform.position, Vector3.zero, m_TypedData.m_SquirebotDuration + m_TypedData.m_SquirebotFadeoutDuration, m_TypedData.m_SquirebotDuration);
        m_BotHealer = lFX.GetComponent<FXReference>().GetSpecificScript(0) as SquirebotDupe;
        m_BotHealer.m_Transform = lFX.transform;
        m_BotHealer.m_Params = m_TypedData.m_SquirebotHealerParams;
        m_BotHealer.Follow(m_Caster.transform);

        var lBot1 = SpawnSquirebotFighter();
        var lBot2 = SpawnSquirebotFighter();
        // Each fighter lists the other's transform, so their Update pushes them apart when they
        // come within 2 units.
        lBot1.m_FakeCollision.Add(lBot2.m_Transform);
        lBot2.m_FakeCollision.Add(lBot1.m_Transform);

        // Added with no target: each fighter's first Attack state sees a null target and reports a
        // miss, and OnSquirebotAttackMissed then assigns one.
        m_BotFighters.Add(new SquirebotStuff { m_Bot = lBot1 });
        m_BotFighters.Add(new SquirebotStuff { m_Bot = lBot2 });
        // The heal is initialised only when AddStatusEffect returns an effect.
        m_HealEffect = m_Caster.AddStatusEffect<HealEffect>(m_PowerData.PowerColor, true);
        if(m_HealEffect != null)
        {
            m_HealEffect.Init(m_HealEffectData);
        }
    }

    private SquirebotDupe SpawnSquirebotFighter()
    {
        // Uses the healer's spawn path but with the sword FX and parameters, and wires the three
        // attack events to this outcome.
        PlayingFX lFX = PlayComboFX(m_TypedData.m_SquirebotSwordFX, transform.position, Vector3.zero, m_TypedData.m_SquirebotDuration + m_TypedData.m_SquirebotFadeoutDuration, m_TypedData.m_SquirebotDuration);
        var lBot = lFX.GetComponent<FXReference>().GetSpecificScript(0) as SquirebotDupe;
        lBot.m_Transform = lFX.transform;
        lBot.m_Params = m_TypedData.m_SquirebotSwordParams;
        lBot.OnAttackStart += OnSquirebotAttackStart;
        lBot.OnAttackCompleted += OnSquirebotAttackCompleted;
        lBot.OnAttackMissed += OnSquirebotAttackMissed;
        return lBot;
    }

    // Action on Squirebot attack started
    private void OnSquirebotAttackStart(SquirebotDupe aSquirebot)
    {
        // Get corresponding stuff
        int lStuffIndex = m_BotFighters.FindIndex((a) => a.m_Bot == aSquirebot);

		// The target is slowed only if it is still assigned and targetable when the swing starts.
		if(m_BotFighters[lStuffIndex].m_Target != null
			&& m_BotFighters[lStuffIndex].m_Target.IsTargetable())
		{
        	AddSpeedEffect(m_BotFighters[lStuffIndex].m_Target);
		}
	}

    // Action on Squirebot attack completed
    private void OnSquirebotAttackCompleted(SquirebotDupe aSquirebot)
    {
        // Get corresponding stuff
        int lStuffIndex = m_BotFighters.FindIndex((a) => a.m_Bot == aSquirebot);

        // Display damage zone
        List<CharacterController> lEnemies = CombatEnemyUtil.FindEnemiesInRange(aSquirebot.Position + aSquirebot.m_Transform.forward, m_TypedData.m_SquirebotDamageRadius);
        // Starts as the missed FX and switches to the damage-zone FX when at least one enemy lies
        // within m_SquirebotDamageRadius of the point one unit ahead of the bot; each of those
        // enemies receives the same hit data.
        BelmeZa.RData lFXToPlay = m_TypedData.m_SquirebotAttackMissedFX;
        if (lEnemies.Count > 0)
        {
            lFXToPlay = m_TypedData.m_SquirebotDamageZoneFX;
            FunctionUtil.uForEach(lEnemies, (aCharacter) =>
            {
                aCharacter.ReceiveHit(m_HitData);
            });
        }
        PlayComboFX(lFXToPlay, aSquirebot.Position + aSquirebot.m_Transform.forward, aSquirebot.m_Transform.forward, m_TypedData.m_DamageZoneDuration + m_TypedData.m_DamageZoneFadeoutDuration, m_TypedData.m_DamageZoneDuration);

        // Retarget to most recent best target
        ClearTarget(m_BotFighters[lStuffIndex]);
        // ClearTarget has already set m_Target to null, so GetBestTarget returns the enemy closest
        // to the caster here, not the previous target.
        AssignTarget(m_BotFighters[lStuffIndex], GetBestTarget(m_BotFighters[lStuffIndex]));
    }

    // Action on Squirebot attack missed
    private void OnSquirebotAttackMissed(SquirebotDupe aSquirebot)
    {
        // Get corresponding stuff
        int lStuffIndex = m_BotFighters.FindIndex((a) => a.m_Bot == aSquirebot);

        // Retarget to most recent best target
        ClearTarget(m_BotFighters[lStuffIndex]);
        // A miss also retargets to the enemy closest to the caster.
        AssignTarget(m_BotFighters[lStuffIndex], GetBestTarget(m_BotFighters[lStuffIndex]));
    }

    // Assign target
    private void AssignTarget(SquirebotStuff aBotStuff, CharacterController aCharacter)
    {
        // A null result leaves the bot without a target, so its next pursuit misses again and the
        // search repeats.
        if (aCharacter != null)
        {
            aBotStuff.m_Target = aCharacter;
            aBotStuff.m_Target.DeathReached += OnTargetDeathReached;
            aBotStuff.m_Bot.Attack(aCharacter.transform);
        }
    }

    // Clear target
    private void ClearTarget(SquirebotStuff aBotStuff)
    {
        // Attack(null) makes the bot's current pursuit report a miss on its next update; the first
        // ChangeMoveSpeedEffect found on the target is ended.
        if (aBotStuff.m_Target != null)
        {
            aBotStuff.m_Target.DeathReached -= OnTargetDeathReached;
            aBotStuff.m_Bot.Attack(null);
            m_SpeedEffect = aBotStuff.m_Target.GetComponent<ChangeMoveSpeedEffect>();
			if(m_SpeedEffect != null)
			{
            	m_SpeedEffect.EndEffect();
			}
            aBotStuff.m_Target = null;
        }
    }

    // Action on target death reached
    private void OnTargetDeathReached(CharacterController aCharacter)
    {
        // AbortAttack raises OnAttackMissed at once when the bot is in Attack, so the missed
        // handler runs before ClearTarget here.
        FunctionUtil.uForEach(m_BotFighters, (aBotStuff) =>
        {
            if (aBotStuff.m_Target == aCharacter)
            {
                aBotStuff.m_Bot.AbortAttack();
                ClearTarget(aBotStuff);
            }
        });
    }

    // Action on attack, slow target
    private void AddSpeedEffect(CharacterController aCharacter)
    {
        // Clear current speed effect
        m_SpeedEffect = aCharacter.GetComponent<ChangeMoveSpeedEffect>();
        // Any existing slow on the target is ended before a new one is added; the new one lasts
        // m_SpeedEffectDuration, and its multiplier comes from PowerUtil.GetEffect on the
        // configured ratio.
        if (m_SpeedEffect != null)
        {
            m_SpeedEffect.EndEffect();
        }

        // Apply new speed effect
        m_SpeedEffect = aCharacter.AddStatusEffect<ChangeMoveSpeedEffect>(m_PowerData.PowerColor, true);
        if (m_SpeedEffect != null)
        {
            ChangeMoveSpeedEffectData lSpeedData = new ChangeMoveSpeedEffectData();
            {
                lSpeedData.m_Caster = m_Caster;
                lSpeedData.SpeedMultiplier = PowerUtil.GetEffect(m_TypedData.m_SpeedEffectRatio, m_PowerData.PowerColor);
                lSpeedData.m_Duration = m_TypedData.m_SpeedEffectDuration;
                lSpeedData.m_StatusClass = typeof(ChangeMoveSpeedEffect);
                lSpeedData.m_PowerColor = m_PowerData.PowerColor;
                lSpeedData.m_PowerElement = m_PowerData.m_PowerElement;
            }
            m_SpeedEffect.Init(lSpeedData);
        }
    }

    // Get target with which the Squirebot should attack
    private CharacterController GetBestTarget(SquirebotStuff aSquirebotStuff)
    {
        // The current target is kept while it is targetable and closer to the caster than
        // m_SquarebotFighterRadius. With the radius at 12, a target 10 units away is kept (100 <
        // 144), while one 13 units away (169) gives way to the closest enemy.
        if (aSquirebotStuff.m_Target != null && aSquirebotStuff.m_Target.IsTargetable())
        {
            if ((aSquirebotStuff.m_Target.Position - m_Caster.Position).sqrMagnitude < FunctionUtil.uSquared(m_TypedData.m_SquarebotFighterRadius))
            {
                return aSquirebotStuff.m_Target;
            }
        }

        return CombatEnemyUtil.GetClosestEnemy(m_Caster.Position);
    }

    /// <summary>
    /// Detaches all three handlers and clears the mutual collision lists, so fighters that still
    /// exist stop reporting to this outcome.
    /// </summary>
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        if(m_BotFighters != null)
        {
            FunctionUtil.uForEach(m_BotFighters, (aBotStuff) =>
            {
                aBotStuff.m_Bot.OnAttackStart -= OnSquirebotAttackStart;
                aBotStuff.m_Bot.OnAttackCompleted -= OnSquirebotAttackCompleted;
                aBotStuff.m_Bot.OnAttackMissed -= OnSquirebotAttackMissed;
                aBotStuff.m_Bot.m_FakeCollision.Clear();
            });
            m_BotFighters.Clear();
        }

        if(m_BotHealer != null)
        {
            // Clearing the follow target sends the healer's Follow state to Idle on its next
            // update.
            m_BotHealer.Follow(null);
        }
    }
}
