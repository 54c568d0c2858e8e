/*
 * Casts striking backlash. On unleash the caster loses input, becomes invincible, and stops
 * colliding with enemies and projectiles. After one second it repeatedly dashes toward the nearest
 * enemy, and each dash spawns a charge effect whose StrikingBacklashCollider does the hitting.
 * Dashing ends, and the power is forced done, when the dashes run out, too little time is left, or
 * no enemy is found. ManagePowerDone then restores input, vulnerability and collisions, and zeroes
 * the body's velocity on cancel.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;

public class StrikingBacklashPower : Power
{
    const string ACTIVATE_SFX = "StrikingBacklash_Appear_SFX";
    const string DASH_SFX = "StrikingBacklash_Dash_SFX";

    const float GLOW_DRATION = 0.8f;
    const float DASH_DURATION = 1f;

    int m_MaxNbOfDash;

    WaitForSeconds m_AnimDelay;
    WaitForSeconds m_DashCD;

    StrikingBacklashData m_PowerData;
    Rigidbody m_Body;
    InvincibilityEffect m_Effect;
    HitData m_HitData;

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as StrikingBacklashData;

        mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        float lDuration = GetDuration();
        // Truncating cast. For example, a 9 s duration with a 2 s delay allows 4 dashes.
        m_MaxNbOfDash = (int)(lDuration / m_PowerData.m_DashDelay);
        // These WaitForSeconds objects are built once and yielded again on every loop pass.
        m_DashCD = new WaitForSeconds(m_PowerData.m_DashDelay);
        m_AnimDelay = new WaitForSeconds(0.25f);

        // A single HitData is shared by every dash's collider.
        m_HitData = new HitData(m_PowerData.m_FlatBAseDmg, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = m_PowerData.GenericData.PowerColor;
        m_HitData.AttackPowerPercent = m_PowerData.m_AttackPower;

        m_Body = mCaster.GetComponent<Rigidbody>();

        GameAudioManager.Instance.Play3DSoundWithParent(ACTIVATE_SFX, mCaster.transform);

        PlayingFX casting = PlayPowerFX(m_PowerData.m_CastingFX, mCaster.transform.position, Vector3.zero, 1f);
        // Parented so the effect follows the caster while dashing.
        casting.transform.SetParent(mCaster.transform);
        casting.GetComponentInChildren<FXStartColor>().SetColor(m_PowerData.m_CastingColors);

        PlayingFX casting_burst = PlayPowerFX(m_PowerData.m_CastingBurstFX, mCaster.transform.position, Vector3.zero, 1f);
        casting_burst.transform.SetParent(mCaster.transform);
        casting_burst.GetComponentInChildren<FXStartColor>().SetColor(m_PowerData.m_PulseColor);

        SetupDash(true);

        StartCoroutine("ChargeOnEnemies");
    }

    private void SetupDash(bool aIsStart)
    {
        if (mCaster != null)
        {
            // Input is turned off when starting and back on when ending.
            mCaster.IsListeningInput = !aIsStart;
            SetInvulnerable(aIsStart);
        }        

        // Kept outside the null check so the layer collision rules are always restored, even
        // without a caster.
        Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, aIsStart);
        Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE, aIsStart);
    }

    IEnumerator ChargeOnEnemies()
    {
        yield return new WaitForSeconds(1f);

        // Needs time for a full delay plus the 0.25 s animation wait. For example, a 2 s delay
        // needs at least 2.25 s left.
        while (RemainingTime >= m_PowerData.m_DashDelay + 0.25f)
        {
            if (m_MaxNbOfDash <= 0)
                break;

            mCaster.GetAnimator().Play("ShieldShoot");
            yield return m_AnimDelay;

            Dash();

            yield return m_DashCD;
        }

        // Reached when the time or dash count runs out. Ends the power, which leads to
        // ManagePowerDone.
        PowerActivationManager.Instance.ForcePowerDone(m_PowerData.GenericData.PowerID);
    }

    private void Dash()
    {
        Vector3 target = GetTargetPos();

        // A zero vector from GetTargetPos means no enemy was found.
        if (target == Vector3.zero)
        {
            PowerActivationManager.Instance.ForcePowerDone(m_PowerData.GenericData.PowerID);
            return;
        }

        GameAudioManager.Instance.Play3DSoundWithParent(DASH_SFX, mCaster.transform);

        // The charge effect spawns one unit ahead of the caster and one unit up.
        Vector3 chargePos = mCaster.transform.position + mCaster.transform.forward;
        chargePos.y += 1;
        PlayingFX playing_fx = PlayPowerFX(m_PowerData.m_ChargeFX, chargePos, mCaster.transform.forward, 1f);
        playing_fx.transform.SetParent(mCaster.transform);
        playing_fx.GetComponentInChildren<FXStartColor>().ActiveTrail(GENERIC_TRAIL_ID.STRIKING_BACKLASH);

        StrikingBacklashCollider collider = playing_fx.GetComponent<StrikingBacklashCollider>();
        // Each dash's effect gets its own collider, initialised with the shared data and HitData.
        collider.Init(m_PowerData, m_HitData);

        PlayPowerFX(m_PowerData.m_FlashFX, mCaster.transform.position, Vector3.zero, 1f);

        mCaster.AddGlowEffect(true, GLOW_DRATION, Color.white);

        // Facing is set before the shock wave and the impulse, so both follow the new direction
        // toward the target.
        mCaster.transform.forward = target - mCaster.transform.position;

        PlayingFX shockWave = PlayPowerFX(m_PowerData.m_ShockWaveFX, chargePos, mCaster.transform.forward, 1f);
        shockWave.GetComponentInChildren<FXStartColor>().SetColor(m_PowerData.m_ShockWaveColors);

        // An impulse of DashSpeed magnitude along the new facing.
        m_Body.AddForce(mCaster.transform.forward * m_PowerData.m_DashSpeed, ForceMode.Impulse);

        // Counts this dash against the cap worked out in UnleashPower.
        m_MaxNbOfDash--;
    }

    private Vector3 GetTargetPos()
    {
        Vector3 pos = Vector3.zero;

        CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);
        if (closestEnemy == null)
        {
            pos = Vector3.zero;
        }
        if(closestEnemy != null)
        {
            pos = closestEnemy.transform.position;
        }

        // The height is flattened to zero, so the target lies on the ground plane.
        pos.y = 0;
        return pos;
    }

    private void SetInvulnerable(bool a_IsInvulnerable)
    {
        if (a_IsInvulnerable)
        {
            m_Effect = mCaster.AddStatusEffect<InvincibilityEffect>(mPowerData.PowerColor);
            if (m_Effect != null)
            {
                StatusEffectData lData = new StatusEffectData();
                // Lasts the whole power duration, but ManagePowerDone ends it early through
                // SetupDash(false).
                lData.m_Duration = GetDuration();
                lData.m_StatusClass = typeof(InvincibilityEffect);
                lData.m_PowerColor = m_PowerData.GenericData.PowerColor;
                lData.m_PowerElement = mPowerData.m_PowerElement;
                m_Effect.Init(lData);
            }
        }
        else
        {
            if (m_Effect != null)
                m_Effect.EndEffect();
        }
    }

    private void StopDash()
    {
        if (m_Body != null)
        {
            // Only a canceled power stops the caster's motion.
            m_Body.velocity = Vector3.zero;
            m_Body.angularVelocity = Vector3.zero;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        SetupDash(false);
        if (a_IsPowerCanceled)
        {
            StopDash();
        }
    }
}
