/*
 * Turns the caster into a spinning ball that keeps dashing at enemies. UnleashPower builds the hit
 * data and starts Spin. Spin turns off input and the knight-enemy layer collisions, which is a
 * global physics setting, then starts the fade sequence, ramps up the spin, hides the knight and
 * subscribes to the ball's collision sampler. Spin and two cooldown coroutines request dashes
 * through m_CanDash, and Update carries each one out toward the farthest enemy. A hit on that
 * target stops the dash and arms a redash, while other enemies take a pass-through hit.
 * ManagePowerDone undoes the input, collision, visibility and subscription changes.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class RollingHedgehogPower : Power
{
    // Constants
    private const string APPEAR_SFX = "RollingHedgehog_Appear";
    private const string LOOP_SFX = "RollingHedgehog_Loop";
    private const string DASH_SFX = "RollingHedgehog_Dash";
    private const string CC_ID = "HedgehogCC";
    private const float FULL_ROTATION = 360f;
    private const float RANDOM_RANGE = 10f;
    private const float RANDOM_PADDING = 3f;
    private const float HIT_FX_LIFETIME = 3f;
    /// <summary>
    /// The distance in units that CheckDistance compares the caster's position against.
    /// </summary>
    private const float ARRIVAL_TRESHOLD = 0.5f;

    // Member Variables
    private float m_InvisDuration;
    private float m_OutSequenceDuration;
    private float m_InSequenceDuration;
    /// <summary>
    /// Set to true by Spin, CheckDistance and WaitAndReDash, then cleared by Update, so each
    /// request gives exactly one dash.
    /// </summary>
    private bool m_CanDash = false;

    // Class variables
    private Rigidbody m_Body;
    private RollingHedgehogData m_PowerData;
    private RollingHedgehogSequence m_Sequence;
    private Vector3 m_NewEulerAngle;
    private CollisionSampler m_Sampler;
    private Vector3 m_TargetPos;
    private CharacterController m_Target;
    /// <summary>
    /// Built once per unleash and reused for every pass-through hit.
    /// </summary>
    private HitData m_SmallHitData = null;
    private HitData m_BigHitData = null;
    private AudioObject m_LoopSFX;

    // Wait for seconds optim
    private WaitForSeconds m_DashCD;

    public RollingHedgehogPower()
    {
    }

    override public void Cast()
    {
        m_PowerData = mPowerData.SpecificData as RollingHedgehogData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Cached and reused by both cooldown coroutines, so the cooldown value is read only at
        // unleash.
        m_DashCD = new WaitForSeconds(m_PowerData.m_DashCoolDown);
        m_Body = mCaster.GetComponent<Rigidbody>();

        // Hit variable pass through
        m_SmallHitData = new HitData(m_PowerData.m_PassThroughFlatDmg, mCaster, mPowerData.m_PowerElement);
        m_SmallHitData.AttackPowerPercent = m_PowerData.m_PassThroughAP;
        m_SmallHitData.PowerColor = mPowerData.PowerColor;

        // Hit variable final hit
        m_BigHitData = new HitData(m_PowerData.m_FinalHitFlatDmg, mCaster, mPowerData.m_PowerElement);
        m_BigHitData.AttackPowerPercent = m_PowerData.m_FinalHitAP;
        m_BigHitData.PowerColor = mPowerData.PowerColor;

        // The coroutines here are started by name because StopCoroutine("CheckDistance") only
        // stops coroutines started this way, so renaming a method means updating its string.
        StartCoroutine("Spin");
    }

    private void Update()
    {
        if (m_CanDash)
        {
            // Cleared before dashing so that one request gives one dash.
            m_CanDash = false;
            Dash();

            // The next dash is started by CheckDistance after the cooldown; a collision with the
            // real target replaces it with the redash cooldown.
            StartCoroutine("CheckDistance");
        }
    }

    private void GetTargetPos()
    {
        // When no enemy is returned, the destination falls back to a random point.
        m_Target = CombatEnemyUtil.GetFarthestEnemy(mCaster.transform.position, null, true);
        if (m_Target == null)
        {
            m_TargetPos = GetRandomPositionAroundCenter(RANDOM_RANGE, RANDOM_PADDING, null, 0.2f);
        }
        // These two checks exclude each other, because m_Target doesn't change between them.
        if (m_Target != null)
        {
            m_TargetPos = m_Target.transform.position;
        }
        // The caster looks at the target at its real height, and only the stored point is then
        // flattened to y 0.
        mCaster.transform.LookAt(m_TargetPos);
        m_TargetPos.y = 0f;
    }

    private void Dash()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(DASH_SFX, mCaster.Position);
        GetTargetPos();
        // The impulse scales with the raw offset, not a normalized one, so farther targets give
        // harder dashes. With the caster at y 0, a target 5 units away and m_DashForce 100, the
        // impulse is 500.
        m_Body.AddForce((m_TargetPos - mCaster.Position) * m_PowerData.m_DashForce, ForceMode.Impulse);

    }

    private IEnumerator WaitAndEnableKnight()
    {
        // With duration 10, an in sequence of 1.5 and an out sequence of 2, m_InvisDuration is
        // 6.5, so the out sequence starts 4.5s after Spin began.
        yield return new WaitForSeconds(
            (m_InvisDuration - m_OutSequenceDuration));
        m_Sequence.PlayOutSequence();
    }

    private IEnumerator Spin()
    {
        // Appear sound
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(APPEAR_SFX);

        // Copies the current angles so that only y builds up during the spin.
        m_NewEulerAngle = mCaster.transform.eulerAngles;
        float time = 0;
        float timeNeeded = m_PowerData.m_SpinAccelarationTime;
        // Input stays disabled for the whole power; ManagePowerDone turns it back on.
        mCaster.IsListeningInput = false;

        // Disable physic collision with knight
        // this is for getting correct position
        // knightPosition to center
        Physics.IgnoreLayerCollision(
            LayerConstants.KNIGHT, 
            LayerConstants.ENEMY, 
            true);
        
        // The transparent FX lasts for RemainingTime and carries the RollingHedgehogSequence that
        // fades the knight.
        PlayingFX transparentFx = PlayPowerFX(m_PowerData.m_TransparentFX,
            mCaster.Position, Vector3.zero,
            MonoSingleton<PowerActivationManager>.Instance.RemainingTime);

        m_Sequence = transparentFx.GetComponent<RollingHedgehogSequence>();
        m_Sequence.Init(mCaster);

        m_InSequenceDuration = m_Sequence.GetInSequenceDurationWithDelay();
        m_OutSequenceDuration =
            m_Sequence.GetOutSequenceDurationWithDelay();

        // The time the knight stays hidden: the whole duration minus both sequence durations.
        m_InvisDuration = 
            GetDuration() - m_InSequenceDuration - m_OutSequenceDuration;

        // Started before the spin loop so that its wait counts from here.
        StartCoroutine("WaitAndEnableKnight");

        // Start Spinning
        while (time < timeNeeded) // Ease out
        {
            // While the game is paused, time doesn't advance but the loop still yields, so the
            // spin just waits.
            if (!MonoSingleton<CombatManager>.Instance.IsGamePaused())
            {
                time += Time.deltaTime;
                // The per-frame step grows linearly from 0 to m_MaxSpinSpeed degrees, so the spin
                // depends on frame rate. With timeNeeded 0.5 and a max of 10, a frame at time 0.25
                // adds 5 degrees.
                m_NewEulerAngle.y += Mathf.Lerp(
                    0,
                    m_PowerData.m_MaxSpinSpeed,
                    time / timeNeeded);
                mCaster.transform.eulerAngles = m_NewEulerAngle;
            }

            yield return null;
        }

        // Loop Sound
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.
            Play3DSoundWithParent(LOOP_SFX, mCaster.transform);

        // The callback clears the field when the loop sound finishes, so ManagePowerDone won't
        // stop a sound that has already ended.
        if (m_LoopSFX != null)
            m_LoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
            {
                m_LoopSFX = null;
            });

        // Faces the world origin before the ball FX takes the caster's forward as its direction.
        mCaster.transform.LookAt(Vector3.zero);

        // Ball FX
        PlayingFX rollingFX = PlayPowerFX(m_PowerData.m_SpinFX,
            mCaster.Position, mCaster.transform.forward, 
            GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, 
                GetDuration());
        // Parented so the ball FX rolls along with the caster.
        rollingFX.transform.SetParent(mCaster.transform);

        EnableKnight(false);
        
        // Subscribes only once per instance, which keeps OnCollisionStart from being added twice.
        if (m_Sampler == null)
        {
            m_Sampler = rollingFX.transform.GetComponent<CollisionSampler>();
            m_Sampler.OnCollisionStart += OnCollisionStart;
        }

        // Requests the first dash, which Update carries out.
        m_CanDash = true;
    }

    private void EnableKnight(bool a_Enable)
    {
        if(mCaster != null)
        {
            mCaster.SetVisible(a_Enable);
        }
    }

    private IEnumerator CheckDistance()
    {
        yield return Vector3.Distance(mCaster.Position, m_TargetPos) > ARRIVAL_TRESHOLD;

        // Waits out the cached dash cooldown, then requests the next dash.
        yield return m_DashCD;

        m_CanDash = true;
    }

    private IEnumerator WaitAndReDash()
    {
        yield return m_DashCD;
        m_CanDash = true;
    }

    private void OnCollisionStart(GameObject aOther)
    {
        Vector3 knockBackDir = Vector3.zero;
        CharacterController temp = aOther.GetComponent<CharacterController>();
        
        // Ignores objects without a CharacterController and characters that can't be targeted.
        if (temp != null && temp.IsTargetable())
        {
            if (m_Target != null && temp == m_Target)
            {
                // Play hit FX
                PlayPowerFX(m_PowerData.m_BigImpactFX, temp.Position, 
                    Vector3.zero, 3.0f);

                // Stop
                StopDash();

                // Knock Up the enemy
                temp.KnockBack(Vector3.up, m_PowerData.m_EnemyKnockUpForce);

                // Deal damage to enemy
                temp.ReceiveHit(m_BigHitData);

                // KnockBack Knight the opposite direction the hit form
                KnockBackOnHit();

                // Clearing the target makes later contacts with this enemy count as pass-through
                // hits.
                m_Target = null;

                // Only WaitAndReDash re-arms after a target hit, so CheckDistance is stopped to
                // avoid a second request.
                StopCoroutine("CheckDistance");
                StartCoroutine("WaitAndReDash");
            }
            else if (temp != m_Target)
            {
                PlayPowerFX(m_PowerData.m_SmallImpactFX,
                    temp.Position, Vector3.zero, 3.0f).
                    SetFxColor(m_PowerData.m_ImpactColors);
                
                temp.ReceiveHit(m_SmallHitData);

                // Knock back enemies that get in our way
                knockBackDir = temp.Position - mCaster.Position;
                knockBackDir.y = m_PowerData.m_KnockBackHeight;
                temp.KnockBack(knockBackDir, m_PowerData.m_EnemyKnockBackForce);
            }

            // If target is dead, don't apply crowd control
            if (temp.HP > 0)
            {
                temp.GetCrowdControlled(new CrowdControlledInfo
                    (CC_ID, typeof(KnockedInAirNotTargetableBehavior), 
                        ECrowdControlPriority.KNOCKED_IN_AIR, mPowerData.PowerColor));
            }
        }
    }

    private void KnockBackOnHit()
    {
        // Normalized, so the recoil strength comes only from m_KnightHitKnockBackForce.
        mCaster.KnockBack(-(m_TargetPos - mCaster.Position).normalized, m_PowerData.m_KnightHitKnockBackForce);
    }

    private void StopDash()
    {
        m_Body.velocity = Vector3.zero;
        m_Body.angularVelocity = Vector3.zero;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {   
        // Stops the spin, the fade timer and any pending dash requests before restoring state.
        StopAllCoroutines();
        EnableKnight(true);

        // Reset Physic
        Physics.IgnoreLayerCollision(
            LayerConstants.KNIGHT,
            LayerConstants.ENEMY, 
            false);

        if (m_Sampler != null)
        {
            m_Sampler.OnCollisionStart -= OnCollisionStart;
        }
        // Turns input back on after Spin turned it off.
        mCaster.IsListeningInput = true;

        if(m_LoopSFX != null)
        {
            // Passes 0 to Stop when the power is canceled and 1 when it ends normally.
            m_LoopSFX.Stop((a_IsPowerCanceled) ? 0 : 1);
        }

        // The dash momentum is zeroed only on cancel, so a normal end keeps the current velocity.
        if(a_IsPowerCanceled)
        {
            StopDash();
        }
    }
}
