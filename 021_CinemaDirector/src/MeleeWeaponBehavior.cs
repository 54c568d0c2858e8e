/*
 * Throws pairs of axes in a straight line from the caster toward the closest enemy, at a fixed
 * interval once ActivateEffects enables throwing. CoroutineUpdate starts a ThrowAxes coroutine
 * every m_DelayBetweenThrow seconds. Each throw moves two axe FX along m_AxeCurve, the second
 * launched m_DelayBetweenAxes after the first, and keeps a TargetHelper damage zone on the first
 * axe that hits the enemies it adds. Open zones are tracked in m_DamageZones so ManagePhaseDone
 * can clear them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class MeleeWeaponBehavior : ComboPowerBehavior
{
    private MeleeWeaponBehaviorData m_TypedData;
    private List<TargetHelper> m_DamageZones = new List<TargetHelper>();
    private HitData m_HitData;
    
    private bool    m_CanThrowAxes;
    private float   m_NextThrowTime;
    
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as MeleeWeaponBehaviorData;
        
        // One HitData is built here and shared by every damage zone of every throw.
        m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, Color.yellow, m_PowerData.PowerColor);
        m_HitData.HitSoundName = m_TypedData.m_AxeHit_SFX;
        
        m_HitData.HitFX = m_TypedData.m_ImpactFX;
        m_HitData.HitFXColors = m_TypedData.m_ImpactFXColors;
        m_HitData.FxPoolName = "Power";
    }
    
    public override void ActivateEffects()
    {
        m_CanThrowAxes = true;
    }
    
    protected override void CoroutineUpdate()
    {
        // m_NextThrowTime starts at 0, so the first throw comes on the first update after
        // ActivateEffects. Throws overlap: with defaults each lasts 1.5 + 1.0 + 0.1 = 2.6 s, while
        // a new one starts every 0.75 s.
        if (m_CanThrowAxes && Time.time > m_NextThrowTime)
        {
            m_NextThrowTime = Time.time + m_TypedData.m_DelayBetweenThrow;
            StartCoroutine(ThrowAxes());
        }
    }
    
    private IEnumerator ThrowAxes()
    {
        GameAudioManager.Instance.Play2DSound(m_TypedData.m_AxeAppear_SFX);
        
        // Get direction
        CharacterController l_Enemy = CombatEnemyUtil.GetClosestEnemy(transform.position);
        
        Vector3 l_Position = transform.position;
        
        // With no enemy, the aim point is this behaviour's own position. If the direction computed
        // below has zero length, Normalize leaves it zero and both axes stay at the start.
        if (l_Enemy != null)
        {
            l_Position = l_Enemy.Position;
        }
        
        Vector3 l_Direction = l_Position.uSetY(0) - m_Caster.Position.uSetY(0);
        l_Direction.Normalize();

        Vector3 l_EndPosition = l_Direction * m_TypedData.m_AxeTravelDistance;

        PlayingFX l_Axe1 = PlayComboFX(m_TypedData.m_AxeFX, m_Caster.Position, l_Direction, m_TypedData.m_AxeDuration + m_TypedData.m_AxeFadeoutDuration, m_TypedData.m_AxeDuration);
        // Each axe's child FX is shifted sideways by half of m_OffsetBetweenAxes, left here and
        // right for the second axe; the default 2.0 gives ±1.0.
        l_Axe1.GetComponent<FXReference>().ChildFx.transform.localPosition = Vector3.zero + Vector3.left * m_TypedData.m_OffsetBetweenAxes * 0.5f;
        
        float l_ElapsedTime = 0;
        Vector3 l_StartPosition = l_Axe1.transform.position;
        l_EndPosition += l_StartPosition;
        float l_PositionRatio = 0;

        PlayingFX l_Axe2 = null;

        Transform l_Axe1Transform = l_Axe1.transform;
        Transform l_Axe2Transform = null;
        
        TargetHelper damageZone = SetupDamageZone(m_HitData, l_Axe1Transform);
        m_DamageZones.Add(damageZone);

        // Update while alive
        while (l_ElapsedTime < m_TypedData.m_AxeDuration + m_TypedData.m_AxeFadeoutDuration + m_TypedData.m_DelayBetweenAxes)
        {
            l_ElapsedTime += Time.deltaTime;
            
            // Axe 1
            if (l_ElapsedTime < m_TypedData.m_AxeDuration + m_TypedData.m_AxeFadeoutDuration)
            {
                // The ratio passes 1 during the fade-out, reaching (1.5 + 1.0) / 1.5 ≈ 1.67 with
                // defaults. LerpUnclamped lets curve values outside 0..1 place the axe short of
                // the start or past the end.
                l_PositionRatio = l_ElapsedTime / m_TypedData.m_AxeDuration;
                l_Axe1Transform.position = Vector3.LerpUnclamped(l_StartPosition, l_EndPosition, m_TypedData.m_AxeCurve.Evaluate(l_PositionRatio));
            }
            
            // Axe 2
            if (l_ElapsedTime > m_TypedData.m_DelayBetweenAxes)
            {
                // The second axe is created on the first frame past the delay and follows the same
                // path, shifted by that delay. The loop's extra m_DelayBetweenAxes gives it its
                // full lifetime.
                if (l_Axe2 == null)
                {
                    l_Axe2 = PlayComboFX(m_TypedData.m_AxeFX, l_StartPosition, l_Direction, m_TypedData.m_AxeDuration + m_TypedData.m_AxeFadeoutDuration, m_TypedData.m_AxeDuration);
                    l_Axe2.GetComponent<FXReference>().ChildFx.transform.localPosition = Vector3.zero + Vector3.right * m_TypedData.m_OffsetBetweenAxes * 0.5f;
                    
                    l_Axe2Transform = l_Axe2.transform;
                }
                
                l_PositionRatio = (l_ElapsedTime - m_TypedData.m_DelayBetweenAxes) / m_TypedData.m_AxeDuration;
                l_Axe2Transform.position = Vector3.LerpUnclamped(l_StartPosition, l_EndPosition, m_TypedData.m_AxeCurve.Evaluate(l_PositionRatio));
            }
            
            // The damage zone follows only the first axe's transform.
            damageZone.UpdateTargets();
            
            yield return null;
        }
        
        damageZone.ClearTargets();
        m_DamageZones.Remove(damageZone);
    }
    
    private TargetHelper SetupDamageZone(HitData aHit, Transform aDamageSource)
    {
        TargetHelper damageZone = new TargetHelper()
        {
            OnCharacterAdded = (CharacterController aCharacter) =>
            {
                aCharacter.ReceiveHit(aHit);
            },
            RefreshTargetRule = () =>
            {
                return CombatEnemyUtil.FindEnemiesInRange(aDamageSource.position, m_TypedData.m_AxeDamageRadius);
            }
        };
        
        return damageZone;
    }
    
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Stopping the coroutines skips their own ClearTargets calls, so every zone still open is
        // cleared here.
        StopAllCoroutines();

        if (m_DamageZones != null)
        {
            m_DamageZones.uForEach((TargetHelper a) =>
            {
                a.ClearTargets();
            });

            m_DamageZones.Clear();
        }
    }
}
