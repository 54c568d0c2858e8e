/*
 * Drives a power that, once unleashed, keeps launching a frog from the caster and drops it onto
 * the nearest enemy or a random nearby point, damaging enemies around where it lands. Cast reads
 * the typed data and hands UnleashPower to the caster; UnleashPower attaches an aura and sets
 * m_Activated. From then on Update adds up time and SpawnManagerUpdate launches a frog each time
 * the interval is passed. Each launch chains two coroutines: FrogDrop waits, picks the landing
 * point and plays the falling effect, then FrogExplode waits 0.25 s more and hits every enemy in
 * range. ManagePowerDone clears the flag and stops all coroutines.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class BullfrogSuperboundPower : Power
{
    /// <summary>
    /// Set in Cast and read by every later method, so Cast must run before UnleashPower.
    /// </summary>
    private BullfrogSuperboundData m_TypedPowerData;

    private PlayingFX m_Aura;

    /// <summary>
    /// Seconds since the last frog launch; reset to 0 on each launch.
    /// </summary>
    private float     m_SpawnInternalTimer;

    /// <summary>
    /// Gates Update: set at the end of UnleashPower and cleared in ManagePowerDone.
    /// </summary>
    private bool      m_Activated;

    public override void Cast()
    {
        // SpecificData must be a BullfrogSuperboundData, or the as cast leaves this field null.
        m_TypedPowerData = this.mPowerData.SpecificData as BullfrogSuperboundData;
        mCaster.CastPower(this.mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // The aura is given Duration plus the particle fade time, and is then parented to the
        // caster so it follows them.
        m_Aura = PlayPowerFX(m_TypedPowerData.m_FXAura, mCaster.transform.position, Vector3.zero,
                                  m_TypedPowerData.Duration + m_TypedPowerData.m_WaitingTimeFadeParticules, 
                                  m_TypedPowerData.Duration);
        m_Aura.SetFxColor(m_TypedPowerData.m_ColorAura);
        m_Aura.SetParent( mCaster.transform );

        GameAudioManager.Instance.Play3DSound("Activate", mCaster.transform.position, 0.0f, 500.0f);

        // The timer starts at the interval and the check below is strict, so the first frog
        // launches on the first frame with a positive deltaTime. With an interval of 2, the timer
        // goes from 2 to about 2.016 after one frame and a frog launches.
        m_SpawnInternalTimer = m_TypedPowerData.m_IntervalSummon;
        m_Activated          = true;
    }

    private void Update()
    {
        if (m_Activated)
        {
            m_SpawnInternalTimer += Time.deltaTime;
            SpawnManagerUpdate();
        }
    }

    private void SpawnManagerUpdate()
    {
        // Resetting to 0 rather than subtracting the interval drops the overshoot, so launches are
        // spaced slightly more than m_IntervalSummon apart.
        if (m_SpawnInternalTimer > m_TypedPowerData.m_IntervalSummon)
        {
            m_SpawnInternalTimer = 0;

            // Up fx
            PlayPowerFX(m_TypedPowerData.m_FXFrogJumpUp, mCaster.transform.position, Vector3.zero, 5.0f);
            GameAudioManager.Instance.Play3DSound("FrogJump", mCaster.transform.position, 0.0f, 500.0f);
            // Each launch runs its own coroutine chain, so several frogs can be in the air at once
            // when m_IntervalDrop is longer than the interval.
            StartCoroutine(FrogDrop());
        }
    }

    private IEnumerator FrogDrop()
    {
        // wait a bit 
        yield return new WaitForSeconds(m_TypedPowerData.m_IntervalDrop);

        // The target is chosen when the drop happens, after the wait, not at launch.
        CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position, null, true);
        Vector3 randomPosition;
        if (closestEnemy != null)
        {
            randomPosition = closestEnemy.transform.position;
        }
        else
        {
            //Generate random position
            Vector2 randomCircle = Random.insideUnitCircle * m_TypedPowerData.m_RainRadius;
            // Maps the 2D circle sample onto the XZ plane; for example, radius 5 giving (3, -4)
            // plus a caster at (10, 2, 1) yields (13, 0, -3) after the next two lines.
            randomPosition = new Vector3(randomCircle.x, 0f, randomCircle.y);
            randomPosition += mCaster.transform.position;
            // The landing point is forced to height 0 whatever the caster's height.
            randomPosition.y = 0;
        }
        PlayPowerFX(m_TypedPowerData.m_FXFrogJumpDown, randomPosition, Vector3.zero, 10.0f);

        // explosion
        StartCoroutine(FrogExplode(randomPosition));
    }

    private IEnumerator FrogExplode(Vector3 aBasePosition)
    {
        // wait a bit 
        float timeBeforeTouchGround = 0.25f;
        // Damage lands 0.25 s after the falling effect starts at the same spot.
        yield return new WaitForSeconds(timeBeforeTouchGround);
        
        var enemies = CombatEnemyUtil.GetEnemiesInRange(aBasePosition, m_TypedPowerData.m_ExplosionRadius);

        // One HitData is built per frog and shared by every enemy it hits.
        HitData hit                = new HitData(m_TypedPowerData.m_DommageExplosionFlatBaseDamage, mCaster, mPowerData.m_PowerElement);
        hit.PowerColor             = mPowerData.PowerColor;
        hit.AttackPowerPercent     = m_TypedPowerData.m_DommageExplosionAttackPowerPercent;

        for(int i = 0; i < enemies.Count; i++)
        {
            enemies[i].ReceiveHit(hit);
        }

        GameAudioManager.Instance.Play3DSound("FrogExplode", aBasePosition, 0.0f, 500.0f);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stopping the coroutines cancels frogs still in the air; clearing m_Activated stops
        // Update from spawning more.
        m_Activated = false;
        StopAllCoroutines();
    }
}
