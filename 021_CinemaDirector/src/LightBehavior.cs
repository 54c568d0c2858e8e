/*
 * Runs a combo behavior phase of beams of light. A shoot-up FX plays when the phase is
 * initialised. On activation, after m_ShootDownFxWaitDuration seconds, m_BeamCount beam FX appear
 * evenly spaced on a unit circle around this object, starting at a random angle. Each beam's
 * collision sampler reports to OnCollisionStart, which hits targetable characters with one shared
 * critical HitData and attaches a fire FX sized to the enemy. ManagePhaseDone stops a pending wait
 * and unsubscribes from every beam.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightBehavior : ComboPowerBehavior
{
    public const float COMPLETE_REVOLUTION = 360f;

    private List<LightBehaviorBeam> m_BeamList;
    private LightBehaviorData m_TypedData;
    private Coroutine m_WaitForShootDown;
    private HitData m_HitData;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as LightBehaviorData;

        PlayComboFX(m_TypedData.m_ShootUpFx, transform.position, Vector3.zero, m_Duration);
    }

    public override void ActivateEffects()
    {
        // The beam list and hit data are created on activation, so ManagePhaseDone before
        // activation skips the beam cleanup.
        m_BeamList = new List<LightBehaviorBeam>();

        m_HitData = new HitData(m_TypedData.m_FlatDamage, m_Caster, m_PowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedData.m_AttackPowerPercent
            , PowerColor = m_PowerData.PowerColor
            , IsCrit = true
        };

        StartShootUp(transform.position);
    }

    private void StartShootUp(Vector3 a_Position)
    {
        GameAudioManager.Instance.Play2DSound(m_TypedData.m_AppearSfx);

        // Restarting cancels any wait already running, so only one batch of beams is spawned per
        // call.
        if (m_WaitForShootDown != null)
        {
            StopCoroutine(m_WaitForShootDown);
            m_WaitForShootDown = null;
        }

        m_WaitForShootDown = StartCoroutine("WaitForShootDown");
    }

    private IEnumerator WaitForShootDown()
    {
        float time = 0;

        while (time < m_TypedData.m_ShootDownFxWaitDuration)
        {
            time += Time.deltaTime;
            yield return null;
        }

        // A random starting angle between 0 and 360 degrees rotates the whole beam pattern each
        // time.
        float angle = Random.value * COMPLETE_REVOLUTION;
        Vector3 offsetPos = Vector3.zero;

        for (int i = 0; i < m_TypedData.m_BeamCount; i++)
        {
            // The offset lies on the XZ plane at radius 1 from the center.
            offsetPos.x = Mathf.Cos(angle * Mathf.Deg2Rad);
            offsetPos.z = Mathf.Sin(angle * Mathf.Deg2Rad);

            PlayingFX beamFx = PlayComboFX(m_TypedData.m_ShootDownFx, transform.position + offsetPos, Vector3.zero, m_Duration);

            LightBehaviorBeam beam = beamFx.GetComponent<LightBehaviorBeam>();
            beam.m_CollisionSampler.OnCollisionStart += OnCollisionStart;
            // Each beam gets the center position and its own starting angle along with the
            // remaining time.
            beam.Init(m_RemainingTime, m_TypedData.m_RevolutionMaxDistance, transform.position, angle, m_TypedData.m_RevolutionAngle);
            m_BeamList.Add(beam);

            // Beams are spaced 360/BeamCount degrees apart: 3 beams starting at 300 give 300, 60
            // (420 wrapped) and 180.
            angle += COMPLETE_REVOLUTION / m_TypedData.m_BeamCount;
            angle = angle >= COMPLETE_REVOLUTION ? angle % COMPLETE_REVOLUTION : angle;
        }
    }

    private void OnCollisionStart(GameObject a_GameObject)
    {
        CharacterController cc = a_GameObject.GetComponent<CharacterController>();

        // Objects without a CharacterController or that are not targetable cause no hit.
        if (cc == null || !cc.IsTargetable())
            return;

        GameAudioManager.Instance.Play2DSound(m_TypedData.m_HitSfx);

        // Enemies of size BIG get the larger fire FX; all others get the normal one.
        PlayingFX fireFx = PlayComboFX(
                cc.GetEnemyData().m_EnemySize != EEnemySize.BIG
                    ? m_TypedData.m_FireFx
                    : m_TypedData.m_BigFireFx
                , cc.VisualReference.OverheadTransform.position
                , Vector3.zero
                , m_TypedData.m_FireFxDuration
                , m_TypedData.m_FireFxFadeDuration
            );

        // Parented to the overhead point so the fire follows the enemy.
        fireFx.transform.SetParent(cc.VisualReference.OverheadTransform, true);

        cc.ReceiveHit(m_HitData);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        if (m_WaitForShootDown != null)
        {
            StopCoroutine(m_WaitForShootDown);
            m_WaitForShootDown = null;
        }

        if (null != m_BeamList)
        {
            // Only the collision handlers are detached; the beam FX objects are not pooled here.
            for (int i = m_BeamList.Count - 1, length = 0; i >= length; --i)
            {
                m_BeamList[i].m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
            }

            m_BeamList.Clear();
            m_BeamList = null;
        }
    }
}
