/*
 * Creates stones that orbit the caster and throws one at each attacker that hits the caster,
 * petrifying it. UnleashPower allocates the stone slots, listens to the caster's OnReceiveHit,
 * works out the petrify time and starts CreateAllSphere. That routine resets the counters, plays
 * the activation effect and looping sound, schedules StopSpheresAfterDelay and creates a stone
 * every m_SpawnDelay. Counters track stones orbiting, stones yet to create, stones in flight and
 * live petrify effects. StopSpheresAfterDelay, DecrementBeingThrownSpheres and PetrifiedEnded each
 * force the power done once the counters they check are zero.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//=========================================================================================
public class StoneStunPower : Power
{
    //=========================================================================================
    const string CREATE_SPHERE_SFX = "Power_StoneStun";
    const float ACTIVATION_LIFETIME = 4f;

    //=========================================================================================
    private StoneStunData m_TypedPowerData;
    private StoneStunStone[] m_Stones;
    private int m_NbSpheres = 0;
    private int m_RemainingSpheresToCreate = 0;
    private int m_ThrownSphereNextIndex = 0;
    /// <summary>
    /// Stones launched at a target and not yet arrived; StoneStunStone lowers this through
    /// DecrementBeingThrownSpheres.
    /// </summary>
    private int m_NbBeingThrownSpheres = 0;
    private AudioObject m_LoopSFX;
    private float m_StunDuration = 0;
    /// <summary>
    /// Live petrify effects, raised by StoneStunStone through IncrementParalysisEffectCount and
    /// lowered in PetrifiedEnded.
    /// </summary>
    private int m_ParalysisEffectsCount = 0;
    /// <summary>
    /// Attackers that already have a stone coming or a petrify running; an entry is removed when
    /// its petrify ends.
    /// </summary>
    private HashSet<CharacterController> m_BeingTarggeted = new HashSet<CharacterController>();
    private Coroutine m_CreateSpheresRoutine;
    private Coroutine m_StopSpheresRoutine;

    //=========================================================================================
    public StoneStunPower()
    {

    }

    //=========================================================================================
    public void IncrementParalysisEffectCount()
    {
        ++m_ParalysisEffectsCount;
    }

    //=========================================================================================
    public override void Cast()
    {
        m_TypedPowerData = (StoneStunData)mPowerData.SpecificData;

        mCaster.CastPower(mPowerData.PowerID, () =>
        {
            UnleashPower();
        });
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_Stones = new StoneStunStone[m_TypedPowerData.m_NbOfStones];

        mCaster.OnReceiveHit += OnReceiveHit;

        // m_IsDurationExpandable chooses between the colour-scaled and the raw petrify duration.
        m_StunDuration = mPowerData.SpecificData.m_IsDurationExpandable ? PowerUtil.GetDuration(m_TypedPowerData.m_PetrifiedDuration, mPowerData.PowerColor) : m_TypedPowerData.m_PetrifiedDuration;

        StopCoroutine(CreateAllSphere());
        m_CreateSpheresRoutine = StartCoroutine(CreateAllSphere());
    }

    private IEnumerator CreateAllSphere()
    {
        m_BeingTarggeted.Clear();
        m_NbSpheres = 0;
        m_ParalysisEffectsCount = 0;
        // Stones fill the array from the top, because CreateSphere writes at the index left after
        // the decrement. With 3 stones, slots 2, 1, 0 fill in that order, and ThrowStone also
        // starts at slot 2, so the oldest stone is thrown first.
        m_RemainingSpheresToCreate = m_TypedPowerData.m_NbOfStones;
        m_ThrownSphereNextIndex = m_TypedPowerData.m_NbOfStones - 1;
        m_NbBeingThrownSpheres = 0;

        Vector3 pos = mCaster.transform.position + mCaster.transform.up + Vector3.forward;
        var fx = PlayPowerFX(m_TypedPowerData.FX_StoneStun_Activate,
                             pos,
                             Vector3.zero,
                             ACTIVATION_LIFETIME,
                             -1f,
                             false
        );
        fx.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.Color_StoneStun_Activate);

        // Orbit time is the power duration minus the petrify time, e.g. 20 - 15 = 5 s, scaled like
        // the petrify duration when expandable.
        float spheresAliveTime = m_TypedPowerData.Duration - m_TypedPowerData.m_PetrifiedDuration;
        spheresAliveTime = mPowerData.SpecificData.m_IsDurationExpandable ? PowerUtil.GetDuration(spheresAliveTime, mPowerData.PowerColor) : spheresAliveTime;
        m_StopSpheresRoutine = StartCoroutine(StopSpheresAfterDelay(spheresAliveTime));

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(CREATE_SPHERE_SFX);

        while (m_RemainingSpheresToCreate > 0)
        {
            m_RemainingSpheresToCreate--;
            CreateSphere();
            // m_NbSpheres rises only after the stone is stored, so OnReceiveHit never throws from
            // an empty slot.
            m_NbSpheres++;

            // The wait also follows the last stone; with 3 stones and 0.5 s they appear at 0, 0.5
            // and 1 s.
            yield return new WaitForSeconds(m_TypedPowerData.m_SpawnDelay);
        }
    }

    private IEnumerator StopSpheresAfterDelay(float aDelay)
    {
        yield return new WaitForSeconds(aDelay);
        // Orbiting stones dissolve, the array is dropped and m_NbSpheres is zeroed, so later hits
        // no longer throw.
        StopSpheres();
        m_Stones = null;
        m_NbSpheres = 0;

        if ((m_NbBeingThrownSpheres == 0) && (m_ParalysisEffectsCount == 0))
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }

    private void CreateSphere()
    {
        // Spawned m_SpawnOffset to the left of this power's transform. Init then starts the
        // stone's orbit, which places it around the caster at once, since StartCoroutine runs up
        // to the first yield.
        var position = transform.position - (transform.right * m_TypedPowerData.m_SpawnOffset);
        var fx = PlayPowerFX(m_TypedPowerData.FX_StoneStun_Orb,
                             position,
                             Vector3.zero
        );
        var sphere = fx.GetComponent<StoneStunStone>();
        sphere.Init(mCaster, m_TypedPowerData, 0f, m_StunDuration, this);

        m_Stones[m_RemainingSpheresToCreate] = sphere;
    }

    public void PetrifiedEnded(CharacterController aCharCtrl)
    {
        m_BeingTarggeted.Remove(aCharCtrl);

        // The count is lowered before the other counters are checked, so the last petrify to end
        // with no stones left completes the power.
        if ((--m_ParalysisEffectsCount) == 0 &&
            m_RemainingSpheresToCreate == 0 && m_NbSpheres == 0 && m_NbBeingThrownSpheres == 0)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }

    public void DecrementBeingThrownSpheres()
    {
        m_NbBeingThrownSpheres--;

        if (m_RemainingSpheresToCreate == 0 && m_NbSpheres == 0 && m_NbBeingThrownSpheres == 0 && m_ParalysisEffectsCount == 0)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }

    private void OnReceiveHit(HitData aHitData)
    {
        // A stone is thrown only while one is orbiting, and only at a living attacker not already
        // targeted.
        if (aHitData.Hitter != null && m_NbSpheres > 0 && !aHitData.Hitter.IsDead() && !m_BeingTarggeted.Contains(aHitData.Hitter))
        {
            ThrowStone(aHitData.Hitter);
        }
    }

    private void ThrowStone(CharacterController aTarget)
    {
        m_BeingTarggeted.Add(aTarget);

        m_NbSpheres--;
        m_NbBeingThrownSpheres++;

        m_Stones[m_ThrownSphereNextIndex].m_Target = aTarget;
        m_Stones[m_ThrownSphereNextIndex].StopRotation();
        // Clearing the slot keeps StopSpheres and ManagePowerDone away from a stone already in
        // flight.
        m_Stones[m_ThrownSphereNextIndex] = null;
        m_ThrownSphereNextIndex--;
    }

    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        if (m_CreateSpheresRoutine != null)
        {
            StopCoroutine(m_CreateSpheresRoutine);
            m_CreateSpheresRoutine = null;
        }

        if (m_StopSpheresRoutine != null)
        {
            StopCoroutine(m_StopSpheresRoutine);
            m_StopSpheresRoutine = null;
        }

        if (m_LoopSFX != null)
            m_LoopSFX.Stop();

        if (mCaster != null)
            mCaster.OnReceiveHit -= OnReceiveHit;

        // There is nothing left to clean up when StopSpheresAfterDelay has already released the
        // stones.
        if (m_Stones == null)
            return;

        // Cancelling returns the stones to the pool at once; a normal end lets them dissolve.
        if (aIsPowerCanceled)
        {
            if (m_Stones != null)
            for (int i = 0; i < m_Stones.Length; i++)
            {
                if (m_Stones[i] != null)
                    m_Stones[i].Kill();
            }
        }
        else
        {
            StopSpheres();
        }

        m_Stones = null;
        m_NbSpheres = 0;

    }

    private void StopSpheres()
    {
        if (m_Stones != null)
        {
            for (int i = 0; i < m_Stones.Length; i++)
            {
                if (m_Stones[i] != null)
                    m_Stones[i].StopSpinning();
            }
        }
    }
}
