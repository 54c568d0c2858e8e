/*
 * Applies a stun to each enemy in the targetable list, lifts those not immune to crowd control
 * inside a bubble, chains lightning through all of them, then drops them so they take damage on
 * landing. Cast hands UnleashPower to the caster as a callback. UnleashPower builds the stun and
 * hit data and starts BubbleAndShock, which starts one SpawnInBubbleAndRise coroutine per liftable
 * enemy. Each rise puts an airborne enemy under the BubbledKnockup control and subscribes
 * OnHitGround, which deals m_HitData when that control ends. m_ShockedEnemyList is shared by all
 * of these, and ManagePowerDone unwinds it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BelmeZa;

public class ElectricBubblePower : Power
{
   
	private const string APP_SFX            = "ElectricBubble_Appear_SFX";           
	private const string SHOCK_SFX          = "ElectricBubble_Lightning_SFX"; 
	private const string FALL_SFX           = "ElectricBubble_Fall_SFX";
	private const string LAND_SFX           = "ElectricBubble_Land_SFX"; 
	
    private const string SEQUENCE_ID        = "BubbleAndShock";
    private const string TRAP_IN_BUBBLE_ID  = "SpawnInBubbleAndRise";
    private const string CC_ID              = "BubbledKnockup";
    private const float Y_LIGHTNING_OFFSET  = 10f;
    private const float SHOCK_FX_DURATION   = 0.5f;

    /// <summary>
    /// Filled from CombatEnemyUtil at the start of BubbleAndShock; its index order also sets the
    /// order of the lightning chain.
    /// </summary>
    private List<CharacterController> m_ShockedEnemyList;
    private ElectricBubbleData m_Data;
    private HitData m_HitData;
    private CombatCamera m_Cam;
    /// <summary>
    /// Built once per unleash from m_BubblePopDelay and reused by the coroutine as the wait between
    /// the bubbles appearing and the lightning.
    /// </summary>
    private WaitForSeconds m_BubblePopDelay;
    private StatusEffectData m_StunData;

    public override void Cast()
    {
        // m_Data must be set here before UnleashPower runs, since every later step reads it; the
        // `as` cast gives null if SpecificData is another type.
        m_Data = mPowerData.SpecificData as ElectricBubbleData;
        mCaster.CastPower(mPowerData.PowerID, new Action(UnleashPower));
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_BubblePopDelay =  new WaitForSeconds(m_Data.m_BubblePopDelay);
        // Stun length comes from PowerUtil.GetEffect applied to m_StunDuration and the power
        // colour; ApplyShock hands this same object to every stunned enemy.
        m_StunData = new StatusEffectData
        {
            m_Caster            = mCaster,
            m_PowerColor        = mPowerData.PowerColor,
            m_PowerElement      = mPowerData.m_PowerElement,
            m_StatusClass       = typeof(StunnedEffect),
            m_Duration          = PowerUtil.GetEffect(m_Data.m_StunDuration, mPowerData.PowerColor)
        };
        
        // One shared hit for all enemies, dealt on landing by OnHitGround, which is why its sound
        // is the land effect.
        m_HitData = new HitData(m_Data.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_AttackPowerPercent,
			HitSoundName       = LAND_SFX,
            PowerColor         = mPowerData.PowerColor,
            HitFX              = m_Data.m_ImpactFX,
            HitFXColors        = new List<FXColor>(m_Data.m_Colours),
            FxPoolName         = "Power"
        };
        
        m_ShockedEnemyList      = new List<CharacterController>();
        PlayingFX castFX        = PlayPowerFX(m_Data.m_CastFX, mCaster.Position,Vector3.zero, GetDuration());
        castFX.SetFxColor(m_Data.m_Colours);
        castFX.SetParent(mCaster.transform);
        m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
        // Started by name, so SEQUENCE_ID must keep matching the BubbleAndShock method name;
        // StopAllCoroutines in ManagePowerDone stops it.
        StartCoroutine(SEQUENCE_ID);
    }

    private void OnHitGround(CharacterController aEnemy, string aCCID)
    {
        // Only the end of this power's own BubbledKnockup control counts; the handler unsubscribes
        // first, so a later control ending on the same enemy cannot hit it twice.
        if (aCCID == CC_ID)
        {
            aEnemy.CrowdControlledBehaviorDone -= OnHitGround;
            aEnemy.ReceiveHit(m_HitData);
            if (m_Cam)
            {
                m_Cam.AddCameraShake(m_Data.m_CamShake);
            }
        }
    }

    private void ApplyShock(CharacterController aEnemy)
    {
        // When no stun is returned, the enemy stays unstunned but still goes through the bubble
        // and lightning steps.
        StunnedEffect stunned = aEnemy.AddStatusEffect<StunnedEffect>( mPowerData.PowerColor, false );
        if ( stunned )
        {
            stunned.Init( m_StunData );
        }
    }

    private System.Collections.IEnumerator BubbleAndShock()
    {
        m_ShockedEnemyList = CombatEnemyUtil.GetTargetableEnemyList();
        
        //If there are no enemies nearby to shock, just abort the power
        if ( m_ShockedEnemyList.Count <= 0 )
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }    
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(APP_SFX);
        // Every listed enemy is stunned, but only enemies that are not immune to crowd control get
        // a bubble and a rise; immune ones still get the lightning and the final knockback.
        for (int i = 0; i < m_ShockedEnemyList.Count; i++)
        {
            ApplyShock(m_ShockedEnemyList[i]);
            if (!m_ShockedEnemyList[i].IsImmuneToCrowdControl)
            {
                StartCoroutine(TRAP_IN_BUBBLE_ID, m_ShockedEnemyList[i]);
            }
        }

        yield return m_BubblePopDelay;

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(SHOCK_SFX);
        //Poof lightnings
        for (int i = 0; i < m_ShockedEnemyList.Count; i++)
        {
            // Each bolt runs between two child points of the effect. For enemy 0 it runs from its
            // hit point moved by uSetY to Y_LIGHTNING_OFFSET down to that hit point; for each
            // later enemy it runs from the previous enemy's hit point to its own. Enemies A, B, C
            // therefore give sky to A, A to B and B to C.
            PlayingFX fx            = PlayPowerFX(m_Data.m_ShockChainFX, m_ShockedEnemyList[i].Position, Vector3.zero, SHOCK_FX_DURATION);
            FXReference fxRef       = fx.GetComponentInChildren<FXReference>();
            if (i == 0)
            {
                fxRef.GetSpecificChild(0).transform.position = FunctionUtil.uSetY(m_ShockedEnemyList[i].VisualReference.HitFXParent.position, Y_LIGHTNING_OFFSET);
                fxRef.GetSpecificChild(1).transform.position = m_ShockedEnemyList[i].VisualReference.HitFXParent.position;
            }
            else
            {
                fxRef.GetSpecificChild(0).transform.position = m_ShockedEnemyList[i - 1].VisualReference.HitFXParent.position;
                fxRef.GetSpecificChild(1).transform.position = m_ShockedEnemyList[i].VisualReference.HitFXParent.position;
            }
        }

        // Lets the bolts play out before the enemies are dropped.
        yield return new WaitForSeconds( SHOCK_FX_DURATION );

        for (int i = 0; i < m_ShockedEnemyList.Count; i++)
        {
            m_ShockedEnemyList[i].EnablePhysics();
            // The force is rise height times rise speed, so 5 and 4 give a downward push of 20;
            // for enemies under BubbledKnockup, the end of that control then triggers
            // OnHitGround's damage.
            m_ShockedEnemyList[i].KnockBack(Vector3.down, m_Data.m_MaxEnemyRiseHeight * m_Data.m_RiseSpeed);
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(FALL_SFX, m_ShockedEnemyList[i].Position);
        }
    }

    private System.Collections.IEnumerator SpawnInBubbleAndRise(CharacterController aEnemy)
    {
        // Lasts for the whole power duration and follows the enemy's hit point once parented
        // below.
        PlayingFX bubble    = PlayPowerFX(m_Data.m_BubbleFX, aEnemy.VisualReference.HitFXParent.position, Vector3.zero, GetDuration());
        float size          = 0;
        var colSphere       = aEnemy.Collider as SphereCollider;
        if (colSphere)
        {
            size            = colSphere.radius;
        }
        else
        {
            var colCapsule  = aEnemy.Collider as CapsuleCollider;
            if ( colCapsule )
            {
                size            = colCapsule.radius;
            }
        }
        // Scale is half the collider radius, so a radius of 1.2 gives 0.6; a collider that is
        // neither a sphere nor a capsule leaves size at 0 and a zero-scaled bubble.
        bubble.transform.localScale = Vector3.one * (size / 2);
        bubble.SetParent(aEnemy.VisualReference.HitFXParent);
        bool hasBeenCCed        = false;
        // Each frame moves the enemy up by at most m_RiseSpeed times the frame time, so 4 and 0.02
        // s give 0.08 units, until its Y reaches m_MaxEnemyRiseHeight. An enemy already at or
        // above that height skips the loop and never gets the control or the landing hit.
        while (aEnemy.Position.y < m_Data.m_MaxEnemyRiseHeight)
        {
            aEnemy.DisablePhysics(true, true, true);

            //Set them into a "knocked in air" CC state 
            //so the physics will lerp them back down and they can be easily knocked about
            if (!hasBeenCCed && !aEnemy.IsGrounded(false))
            {
                // The control and the OnHitGround subscription are added once, on the first frame
                // the enemy is off the ground.
                hasBeenCCed         = true;
                aEnemy.GetCrowdControlled(new CrowdControlledInfo(CC_ID, typeof(KnockedInAirBehavior), ECrowdControlPriority.KNOCKED_IN_AIR, mPowerData.PowerColor));
                aEnemy.CrowdControlledBehaviorDone += OnHitGround;
            }
            
            aEnemy.transform.position = Vector3.MoveTowards(aEnemy.Position, FunctionUtil.uSetY(aEnemy.Position, m_Data.m_MaxEnemyRiseHeight), m_Data.m_RiseSpeed * Time.deltaTime);
            yield return null;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops the sequence and rise coroutines first, so none of them moves an enemy after it
        // has been released.
        base.StopAllCoroutines();
        if (m_ShockedEnemyList != null)
        {
            for (int i = 0; i < m_ShockedEnemyList.Count; i++)
            {
                if (m_ShockedEnemyList[i] != null)
                {
                    // Undoes what the coroutines set up: the landing handler, disabled physics and
                    // the BubbledKnockup control. The stun is ended only on cancel; otherwise it
                    // runs its own duration.
                    m_ShockedEnemyList[i].CrowdControlledBehaviorDone -= OnHitGround;
                    m_ShockedEnemyList[i].EnablePhysics();
                    m_ShockedEnemyList[i].ReleaseCrowdControl(CC_ID);
                    if (a_IsPowerCanceled)
                    {
                        var stunned = m_ShockedEnemyList[i].GetComponent<StunnedEffect>();
                        if (stunned)
                            stunned.EndEffect();
                    }
                }
            }
            m_ShockedEnemyList.Clear();
            // Null marks cleanup as done, so a second call skips the loop.
            m_ShockedEnemyList = null;
        }
    }

}
