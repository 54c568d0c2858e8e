/*
 * Spawns a shark attack effect and reacts to two animation events from it. On "SharkJump", enemies
 * within a radius of the shark's ground position are knocked back and hit. On "SharkLand", they
 * are squished if not already, hit again, and the handler unsubscribes. The hit data is built once
 * in InitialisePhase and reused for every hit, so InitialisePhase must run before ActivateEffects.
 * ManagePhaseDone also unsubscribes, covering the case where the landing event never arrives.
 */
using UnityEngine;

public class FishBehavior : ComboPowerBehavior
{
    private FishBehaviorData m_TypedData = null;
    private HitData m_HitData;
    private EventProxy m_SharkEventProxy = null;
    private Transform m_SharkTransform;

    public FishBehavior()
    {
        
    }

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        // The `as` cast yields null for any other phase data type, and the next statement
        // dereferences the result, so the phase data must be a FishBehaviorData.
        m_TypedData = aPhaseData as FishBehaviorData;
		// One HitData serves both the jump and the landing hits on every enemy. IsCrit is forced
		// true, so every hit from this behavior is treated as critical.
		m_HitData = new HitData(m_TypedData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement)
        {
			AttackPowerPercent = m_TypedData.m_AttackPowerPercent,
			PowerColor = aPowerData.PowerColor,
			HitFX = m_TypedData.m_SharkAttackHitFX,
			HitFXColors = m_TypedData.m_SharkAttackHitFXColors, 
			FxPoolName = "Power",
			IsCrit = true
		};
    }

    public override void ActivateEffects()
    {
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_BehaviorAppear_SFX);
		// The FX lifetime is the attack duration plus the fadeout, while the last argument is the
		// attack duration alone; for example, 2 and 0.5 give a 2.5 second lifetime.
		PlayingFX playingFx  = PlayComboFX(m_TypedData.m_SharkAttackFX, transform.position, Vector3.zero, m_TypedData.m_SharkAttackDuration + m_TypedData.m_SharkAttackFadeoutDuration, m_TypedData.m_SharkAttackDuration);
		FXReference fxRef = playingFx.GetComponent<FXReference>();
		// The effect's script slot 0 must hold the EventProxy that raises the shark events, and
		// child 1 is taken as the shark's moving transform used for hit centers.
		m_SharkEventProxy = fxRef.GetSpecificScript(0) as EventProxy;	
        m_SharkEventProxy.OnAnimationEvent += OnSharkAttackEvent;
		m_SharkTransform = fxRef.GetSpecificChild(1).transform;
    }

    public void OnSharkAttackEvent(string aEvent)
    {
        if (aEvent == "SharkJump")
        {
            // Y is flattened to 0 so the range query is centered on the ground under the shark,
            // whatever its height at that point in the jump.
            Vector3 everybodyPlacesYourBets = m_SharkTransform.position.uSetY(0.0f);

            CombatEnemyUtil.FindEnemiesInRange(everybodyPlacesYourBets, m_TypedData.m_SharkAttackRadius)
                .uForEach(aCharacter =>
                          {
                              // The knockback uses the same center and radius as the range query,
                              // so every enemy it found is pushed away from the shark's ground
                              // point.
                              aCharacter.KnockBack(m_TypedData.m_JumpKnockbackForce, everybodyPlacesYourBets, m_TypedData.m_SharkAttackRadius);
                              aCharacter.ReceiveHit(m_HitData);
                          });
        }
        else if (aEvent == "SharkLand")
        {
            Vector3 everybodyPlacesYourBets = m_SharkTransform.position.uSetY(0.0f);

            CombatEnemyUtil.FindEnemiesInRange(everybodyPlacesYourBets, m_TypedData.m_SharkAttackRadius)
                .uForEach(aCharacter =>
                          {
                              // A squished effect is only added when the enemy has none, so an
                              // existing one is left as it is rather than stacked or
                              // re-initialised.
                              SquishedEffect squishedEffect = aCharacter.gameObject.GetComponent<SquishedEffect>();
                              if (squishedEffect == null)
                              {
                                  // The null check skips Init when no effect comes back. The
                                  // effect's duration and element are set through a fresh
                                  // StatusEffectData.
                                  squishedEffect = aCharacter.AddStatusEffect<SquishedEffect>(m_PowerData.PowerColor, false);
                                  if (squishedEffect != null)
                                  {
                                      StatusEffectData squishedData = new StatusEffectData
                                                              {
                                                                  m_StatusClass = typeof(SquishedEffect),
                                                                  m_Duration = m_TypedData.m_LandSquishedDuration,
                                                                  m_PowerElement = m_PowerData.m_PowerElement
                                                              };
                                      squishedEffect.Init(squishedData);
                                  }
                              }
							// The landing hit applies whether or not a squished effect was added.
							aCharacter.ReceiveHit(m_HitData);
                          });
            
            // Landing is the last event handled, so the handler removes itself here and later
            // events from the same proxy no longer reach this behavior.
            m_SharkEventProxy.OnAnimationEvent -= OnSharkAttackEvent;
        }
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // The proxy is null if ActivateEffects never ran. Removing a handler that was already
        // removed on landing has no effect on a C# event.
        if (m_SharkEventProxy != null)
        {
            m_SharkEventProxy.OnAnimationEvent -= OnSharkAttackEvent;
        }
    }
}
