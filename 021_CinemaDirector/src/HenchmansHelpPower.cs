/*
 * Drops an effect object from a height, lands it with an area hit, then keeps leaping it onto
 * nearby enemies. Cast reads the typed data and hands UnleashPower to the caster as a callback.
 * UnleashPower builds the shared hit data, spawns the effect and starts two coroutines that run
 * side by side. ScrurrierFalls pushes the rigidbody down until the object reaches ground height
 * and then plays the landing. AttackEnemy waits the landing time and then repeats jumps while
 * enough power time remains. ManagePowerDone stops both coroutines and gives the rigidbody back to
 * physics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class HenchmansHelpPower : Power
{
    private HenchmansHelpData m_TypedPowerData;
    private PlayingFX m_ScrurrierFX;
    private PlayingFX m_TrailFallFX;
    private PlayingFX m_TrailFX;
    private HitData m_HitData;
    private Animator m_Animator;
    private Rigidbody m_Rigidbody;

    private CombatCamera m_Cam;
    private CamShake m_CamShake;

    public override void Cast()
    {
        // Every later step reads m_TypedPowerData, so Cast must run before UnleashPower; a data
        // asset of another type leaves it null.
        m_TypedPowerData = mPowerData.SpecificData as HenchmansHelpData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        

       
        // One hit object is built per unleash and reused by the first landing and by every jump
        // impact in ApplyHit.
        m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement)
        {
            PowerColor = mPowerData.PowerColor,
            AttackPowerPercent = m_TypedPowerData.m_AP
        };

        Vector3 _PosToPlay = GetRandomPositionAroundCenter(0.0f, 0.0f, null, 0.2f);
        // The random point's height is replaced, so the drop always starts at m_FallingHeight
        // whatever y the point had.
        _PosToPlay.y = m_TypedPowerData.m_FallingHeight;

        m_ScrurrierFX = PlayPowerFX(m_TypedPowerData.m_HenchmansHelpFX, _PosToPlay, Vector3.zero, GetDuration(), GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules);

        m_TrailFallFX = PlayPowerFX(m_TypedPowerData.m_TrailFallFX, m_ScrurrierFX.transform.position, Vector3.zero, 2.0f);
        // Parenting makes the fall trail follow the object as it drops; it goes back to the pool
        // on landing.
        m_TrailFallFX.SetParent(m_ScrurrierFX.transform);

        // The animator sits on the child effect that FXReference points to, while the rigidbody is
        // on the root object.
        m_Animator = m_ScrurrierFX.GetComponent<FXReference>().ChildFx.GetComponent<Animator>();
        m_Rigidbody = m_ScrurrierFX.GetComponent<Rigidbody>();

        // Both triggers are cleared first so that none left set earlier fires at once.
        m_Animator.ResetTrigger("to_land");
        m_Animator.ResetTrigger("to_jumpfallland");

        m_Cam = CombatManager.Instance.GetCombatCamera;
        m_CamShake = new CamShake(m_TypedPowerData.m_CameraShakeDuration, m_TypedPowerData.m_CameraShakeIntensity, m_TypedPowerData.m_CameraShakeDamping);

        // The coroutines are started by name because ManagePowerDone stops them by name, and
        // StopCoroutine with a string only stops coroutines that were started with a string.
        StartCoroutine("ScrurrierFalls");
        StartCoroutine("AttackEnemy");
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AppearSFX, m_ScrurrierFX.transform);
    }

    IEnumerator ScrurrierFalls()
    {
        while (!IsLanding())
        {
            // A further downward impulse is added every frame, so the drop keeps speeding up until
            // the height check passes.
            m_Rigidbody.AddForce(Vector3.down * m_TypedPowerData.m_Force, ForceMode.Impulse);

            yield return null;
        }

        // The last frame can overshoot below ground, so y is snapped to exactly 0. The body is
        // then made kinematic so physics no longer moves it.
        m_ScrurrierFX.transform.position = new Vector3(m_ScrurrierFX.transform.position.x, 0.0f, m_ScrurrierFX.transform.position.z);
        SetRigidbody(true);
        m_Animator.SetTrigger("to_land");
        m_TrailFallFX.AddToPool();

        PlayImpactFX();

        PlayTrail();
    }

    private void PlayImpactFX()
    {
        PlayPowerFX(m_TypedPowerData.m_GroundImpactFX, m_ScrurrierFX.transform.position, Vector3.zero, 2.0f);
        CameraShake();
        ApplyHit();

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_LandSFX, m_ScrurrierFX.transform);
    }

    private void SetRigidbody(bool aIsKinematic)
    {
        if (m_Rigidbody != null)
        {
            m_Rigidbody.isKinematic = aIsKinematic;
            // Gravity is on only while the body is not kinematic; ManagePowerDone passes false,
            // which turns gravity back on.
            m_Rigidbody.useGravity = !aIsKinematic;
        }
    }

    private void PlayTrail()
    {
        // The trail's lifetime is the power duration less the fade wait and the landing time, for
        // example 10 − 1 − 2 = 7 seconds.
        m_TrailFX = PlayPowerFX(m_TypedPowerData.m_TrailFX, m_ScrurrierFX.transform.position, Vector3.zero, GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules - m_TypedPowerData.m_LandingDuration);
        m_TrailFX.SetParent(m_ScrurrierFX.transform);
    }

    private bool IsLanding()
    {
        return m_ScrurrierFX.transform.position.y <= 0;
    }

    IEnumerator AttackEnemy()
    {
        // The list only ever holds the last target, so two jumps in a row go to different enemies
        // when more than one is alive.
        List<CharacterController> _ExcludedEnemies = new List<CharacterController>();

        // Both coroutines start together, so this wait is counted from the unleash and not from
        // the actual touchdown.
        yield return new WaitForSeconds(m_TypedPowerData.m_LandingDuration);

        // A new jump starts only while more than one cooldown of power time is left. For example,
        // 3 s left with a 1 s cooldown continues, and 0.8 s left stops.
        while (MonoSingleton<PowerActivationManager>.Instance.RemainingTime > m_TypedPowerData.m_CoolDownAttack)
        {
            // With one or no enemies alive, the exclusion is dropped so the lone enemy can be
            // targeted again.
            if (CombatEnemyUtil.GetAliveEnemyList().Count <= 1)
            {
                _ExcludedEnemies.Clear();
            }
            CharacterController _Enemy = CombatEnemyUtil.GetClosestEnemy(m_ScrurrierFX.transform.position, _ExcludedEnemies);

            if (_Enemy != null)
            {
                Vector3 _NewPos = Vector3.zero;

                float _CurrentTime = Time.time;

                _ExcludedEnemies.Clear();
                _ExcludedEnemies.Add(_Enemy);

                m_Animator.SetTrigger("to_jumpfallland");
                m_ScrurrierFX.transform.LookAt(_Enemy.transform);

                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_JumpSFX, m_ScrurrierFX.transform);

                while (_CurrentTime + m_TypedPowerData.m_AttackDuration > Time.time)
                {
                    // The lerp fraction grows from 0 toward 1 over m_AttackDuration. Each frame it
                    // starts from the current position, so the object closes in faster than linear
                    // and follows the enemy if it moves.
                    _NewPos = Vector3.Lerp(m_ScrurrierFX.transform.position, _Enemy.Position, (Time.time - _CurrentTime) / m_TypedPowerData.m_AttackDuration);
                    m_ScrurrierFX.transform.position = _NewPos;
                    yield return null;
                }
                // Each jump ends with the same impact effect, camera shake and area hit as the
                // first landing.
                PlayImpactFX();
            }
            // The cooldown is also waited when no enemy was found, so the loop never spins without
            // yielding.
            yield return new WaitForSeconds(m_TypedPowerData.m_CoolDownAttack);
        }
    }

    private void CameraShake()
    {
        if (m_Cam != null)
        {
            m_Cam.AddCameraShake(m_CamShake);
        }
    }

    private void ApplyHit()
    {
        List<CharacterController> _Enemies = CombatEnemyUtil.GetEnemiesInRange(m_ScrurrierFX.transform.position, m_TypedPowerData.m_Range);

        for (int i = 0; i < _Enemies.Count; ++i)
        {
            // Only enemies that are targetable at this moment within m_Range take the shared hit.
            if (_Enemies[i].IsTargetable())
            {
                _Enemies[i].ReceiveHit(m_HitData);
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopCoroutine("ScrurrierFalls");
        StopCoroutine("AttackEnemy");
        SetRigidbody(false);
    }
}
