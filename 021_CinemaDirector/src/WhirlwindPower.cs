/*
 * Whirlwind power. When unleashed, it records the caster as owner in the power settings and runs
 * ManageSphere. ManageSphere spawns the spinning effect at the caster, starts a looping sound and
 * initializes the WhirlwindSphere on that effect. The sphere's collider starts at the small radius
 * and grows to the big one after two seconds. When the power ends, the sphere's coroutines are
 * stopped before its pulled enemies are released, and the loop sound is stopped.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class WhirlwindPower : Power
{
    private WhirlwindData mTypedPowerData;
    private WhirlwindSphere m_Sphere;
    private AudioObject m_LoopingSfx;
    private PlayingFX m_Activate;

    private float TIME_BEFORE_BIGGEST_COLLISION = 2f;
    private float BIG_COLLISION_RADIUS = 4.5f;
    private float SMALL_COLLISION_RADIUS = 3f;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as WhirlwindData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        mTypedPowerData.m_Owner = mCaster;
        // Stopping by name first keeps a second unleash from running two ManageSphere loops at
        // once.
        StopCoroutine("ManageSphere");
        StartCoroutine("ManageSphere");
    }

    private IEnumerator ManageSphere()
    {
        float powerDuration = GetDuration();
        m_Activate = PlayPowerFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, powerDuration + mTypedPowerData.m_WaitingTimeFadeParticules, powerDuration, false);
        m_Sphere = m_Activate.gameObject.GetComponent<WhirlwindSphere>();
        m_LoopingSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_SpinningBladeSfxLinkage);
        if (m_LoopingSfx != null)
            m_LoopingSfx.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
                m_LoopingSfx = null;
            });

        if (m_Sphere != null)
        {
            m_Sphere.m_CurrentCollider.radius = SMALL_COLLISION_RADIUS;
            m_Sphere.Init(mTypedPowerData);
            float time = 0f;
            // Time accumulates frame by frame, so the radius switches on the first frame at or
            // after two seconds.
            while(time<TIME_BEFORE_BIGGEST_COLLISION)
            {
                time+=Time.deltaTime;
                yield return 0;
            }
            m_Sphere.m_CurrentCollider.radius = BIG_COLLISION_RADIUS;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_Sphere != null)
        {
            m_Sphere.StopAllCoroutines();
            m_Sphere.ReleaseAttraction();   
        }
        StopSfx();
    }

    private void StopSfx()
    {
        if (m_LoopingSfx != null)
        {
            m_LoopingSfx.Stop();
            m_LoopingSfx = null;
        }
    }
}
