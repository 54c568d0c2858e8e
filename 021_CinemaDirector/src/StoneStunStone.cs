/*
 * A pooled stone that orbits the caster, then flies to a target to petrify it or dissolves. Init
 * resets state and starts SpinLocal, which ramps the speeds, and SpinGlobal, which circles the
 * caster. StopRotation ends the spin and starts GoToTarget, which moves the stone to within
 * DISTANCE_TRESHOLD of m_Target. It then calls ApplyEffect and reports arrival to the owning
 * StoneStunPower. ApplyEffect calls Kill, plays the impact effect and adds a petrify effect whose
 * end is reported back through PetrifiedEnded. StopSpinning runs Disappear, and OnEnterPool
 * restores the trail and dissolve values.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

//=========================================================================================
public class StoneStunStone : MonoBehaviour, IPoolableObject
{
    //=========================================================================================
    private const float DISTANCE_TRESHOLD = 1f;
    private const float GLOBAL_SPEED = 2.5f;
    private const float LOCAL_SPEED = 200f;
    private const float DISSOLVE_SLOWNESS = 3f;

    //=========================================================================================
    private const string POWER_HIT_SFX = "StoneStun_Hit_SFX";
    private const string POWER_OUT_SFX = "StoneStun_Out_SFX";

    //=========================================================================================
    public CollisionSampler m_CollisionSampler;
    public CharacterController m_Target;
    public Renderer m_Renderer;
    public TrailRenderer m_TrailRenderer;

    private float m_ChaseSpeed;
    private float m_GlobalRotationSpeed;
    private float m_LocalRotationSpeed;
    private KnightController m_Caster;
    private StoneStunData m_PowerData;
    private Vector3 m_ChaseDirection = Vector3.zero;
    private float m_Angle;
    private float m_MaxLocalRotationSpeed = 386f;
    private float m_MaxGlobalRotationSpeed = 210f;
    private Coroutine m_SpinLocal, m_SpinGlobal, m_GoToTarget;
    private float m_StunDuration;
    private StoneStunPower m_Power;
    private PetrifiedEffect m_Effect;

    //=========================================================================================
    public void Init(KnightController aCaster, StoneStunData aPowerData, float aStartAngle, float aStunDuration, StoneStunPower aCaller)
    {
        m_Angle = aStartAngle;
        transform.rotation = Quaternion.Euler(Vector3.zero);
        m_Caster = aCaster;
        // Speeds start at zero so SpinLocal ramps them up from rest.
        m_GlobalRotationSpeed = 0f;
        m_LocalRotationSpeed = 0f;
        m_PowerData = aPowerData;
        m_StunDuration = aStunDuration;
        m_ChaseSpeed = aPowerData.m_ChaseSpeed;

        // Coroutines left from an earlier use are stopped before new ones start.
        StopAllCoroutineManual();
        m_SpinLocal = StartCoroutine(SpinLocal());
        m_SpinGlobal = StartCoroutine(SpinGlobal());

        m_Power = aCaller;
    }

    public void StopRotation()
    {
        StopAllCoroutineManual();
        // stop spinning and chase target
        m_GoToTarget = StartCoroutine(GoToTarget());
    }

    private void StopAllCoroutineManual()
    {
        if (m_SpinLocal != null)
            StopCoroutine(m_SpinLocal);
        if (m_SpinGlobal != null)
            StopCoroutine(m_SpinGlobal);
        if (m_GoToTarget != null)
            StopCoroutine(m_GoToTarget);
    }

    private IEnumerator GoToTarget()
    {
        while (Vector3.Distance(m_Target.transform.position, this.transform.position) > DISTANCE_TRESHOLD)
        {
            // Each frame covers a fraction m_ChaseSpeed × deltaTime of the remaining gap and
            // follows a moving target; with 10 and 0.02 s that is 20%. Lerp clamps the fraction at
            // 1, so at low frame rates the stone jumps straight to the target.
            this.transform.position = Vector3.Lerp(transform.position, m_Target.transform.position, m_ChaseSpeed * Time.deltaTime);
            yield return null;
        }

        ApplyEffect();
        m_Power.DecrementBeingThrownSpheres();
    }

    private void ApplyEffect()
    {
        Kill();

        MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.FX_StoneStun_OrbImpact, m_Target.transform.position, Vector3.zero);

        if (!m_Target.IsDead())
        {
            m_Effect = m_Target.AddStatusEffect<PetrifiedEffect>(m_PowerData.GenericData.PowerColor);

            if (m_Effect != null)
            {
                m_Target.KnockBack(m_ChaseDirection, 0.5f);
                PetrifiedEffectData effectData = new PetrifiedEffectData();
                // The petrify lasts no longer than the power's remaining time: with 4 s left and a
                // 15 s stun, it lasts 4 s.
                effectData.m_Duration = MonoSingleton<PowerActivationManager>.Instance.RemainingTime < m_StunDuration ? MonoSingleton<PowerActivationManager>.Instance.RemainingTime : m_StunDuration;
                effectData.m_StatusClass = typeof(PetrifiedEffect);
                effectData.m_PowerMaterial = m_PowerData.Petrified_Material;
                effectData.m_StoneStunSmallExplodeFX = m_PowerData.FX_StoneStun_SmallExplode;
                effectData.m_InSfxLinkage = POWER_HIT_SFX;
                effectData.m_OutSfxLinkage = POWER_OUT_SFX;
                effectData.m_PowerColor = m_PowerData.GenericData.PowerColor;
                effectData.m_PowerElement = m_PowerData.GenericData.m_PowerElement;
                m_Effect.Init(effectData);
                // The count rises only when an effect was created, so each increment is matched by
                // a PetrifiedEnded call from ParalysisExpired.
                m_Effect.RegisterEffectDone(ParalysisExpired);
                m_Power.IncrementParalysisEffectCount();
            }
        }
    }

    private void ParalysisExpired(CharacterController aCharCtrl, StatusEffect aCallerFX)
    {
        aCallerFX.UnregisterEffectDone(ParalysisExpired);
        m_Power.PetrifiedEnded(aCharCtrl);
    }

    private IEnumerator SpinGlobal()
    {
        while (true)
        {
            Vector3 pos = Vector3.zero;
            // GLOBAL_SPEED acts as the orbit radius, 2.5 units. x uses sin and z uses cos, so
            // angle 0 lies straight along +z from the caster, at a fixed height of 1.
            pos.x = m_Caster.transform.position.x + (Mathf.Sin(m_Angle) * GLOBAL_SPEED);
            pos.y = 1f;
            pos.z = m_Caster.transform.position.z + (Mathf.Cos(m_Angle) * GLOBAL_SPEED);
            this.transform.position = pos;

            // The speed is in degrees per second and is converted to radians for the angle.
            m_Angle += m_GlobalRotationSpeed * Mathf.Deg2Rad * Time.deltaTime;

            yield return null;
        }
    }

    private IEnumerator SpinLocal()
    {
        while (true)
        {
            // Both speeds grow by LOCAL_SPEED, 200 per second, up to their caps: the global 210 is
            // reached after about 1.05 s and the local 386 after about 1.93 s.
            m_GlobalRotationSpeed = Mathf.Min(m_MaxGlobalRotationSpeed,
                                              m_GlobalRotationSpeed + (LOCAL_SPEED * Time.deltaTime)
            );

            m_LocalRotationSpeed = Mathf.Min(m_MaxLocalRotationSpeed,
                                             m_LocalRotationSpeed + (LOCAL_SPEED * Time.deltaTime)
            );

            yield return null;
        }
    }

    /// <summary>
    /// Stops every coroutine, Disappear included, and returns the stone to the pool when it has a
    /// PlayingFX.
    /// </summary>
    public void Kill()
    {
        StopAllCoroutines();
        PlayingFX fx = GetComponent<PlayingFX>();
        if (fx != null)
        {
            fx.AddToPool();
            fx = null;
        }
    }

    public void StopSpinning()
    {
        // Started by name so OnEnterPool can stop it by name.
        StartCoroutine("Disappear");
    }
                    
    private IEnumerator Disappear()
    {
        var dissolve = 1f;
        var time = 0f;

        // Renderer.materials hands back this renderer's own material instances, so dissolving does
        // not touch shared materials.
        Material[] materials = m_Renderer.materials;

        // Ends when dissolve reaches 0, after 3 s at DISSOLVE_SLOWNESS 3, or after
        // m_WaitingTimeFadeParticules, whichever comes first. With a 1 s fade time, the stone is
        // pooled at about 0.67 dissolve.
        while (dissolve > 0f && time < m_PowerData.m_WaitingTimeFadeParticules)
        {
            time += Time.deltaTime;
            dissolve -= Time.deltaTime / DISSOLVE_SLOWNESS;
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i].SetFloat("_Dissolve", dissolve);
            }

            // The trail turns off at half dissolve, about 1.5 s in.
            if (dissolve <= 0.5f && m_TrailRenderer.enabled)
            {
                m_TrailRenderer.enabled = false;
            }

            // SpinGlobal is still running, so the orbit slows in step with the dissolve.
            m_GlobalRotationSpeed = m_MaxGlobalRotationSpeed * dissolve;
            m_LocalRotationSpeed = m_MaxLocalRotationSpeed * dissolve;
            yield return null;
        }

        StopAllCoroutineManual();
        PlayingFX fx = GetComponent<PlayingFX>();
        if (fx != null)
        {
            fx.AddToPool();
            fx = null;
        }
    }

    public void OnEnterPool()
    {
        StopAllCoroutineManual();
        StopCoroutine("Disappear");
        // Restores the trail and full dissolve value for the next use.
        m_TrailRenderer.enabled = true;
        Material[] materials = m_Renderer.materials;

        for (int i = 0; i < materials.Length; i++)
        {
            materials[i].SetFloat("_Dissolve", 1f);
        }
    }

    public void OnExitPool()
    {
        
    }
}
