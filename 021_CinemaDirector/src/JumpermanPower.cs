/*
 * Runs a rocket-jump power. A bomb appears under the caster and explodes after a delay. The blast
 * hits nearby enemies and launches the caster upward. The caster is then moved over a reticle near
 * the closest enemy and dropped onto it for a second blast. Cast stores the typed data,
 * UnleashPower builds both hits and starts RocketJumpSequence, and that coroutine ends by starting
 * LetExplosionBeVisible. mBombFX stays the shared reference point for the first epicenter, the
 * later sounds and the reticle search, and ManagePowerDone undoes the ghost state the sequence
 * sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class JumpermanPower : Power
{
    #region Constants
    const string BOMB_APPEAR_SFX = "JumpermanAppear_SFX";
    const string EXPLODE_SFX = "JumpermanExplode_SFX";
    const string TARGET_AP_SFX = "JumpermanTargetAppear_SFX";
    const string KNIGHT_FALL_SFX = "JumpermanKnightFall_SFX";
    const string GROUND_HIT_SFX = "JumpermanKnightHit_SFX";
    const string ANIM_ATTACK = "ChargingAttack";

    private const float FX_DURATION = 2f;
    private const float END_DURATION = 1.5f;
    /// <summary>
    /// Height at which the fall counts as landed, also used as the reticle and second-blast height.
    /// </summary>
    const float Y_OFFSET = 0.4f;
    #endregion

    #region Data
    JumpermanData mData;
    HitData mInitialBlast;
    HitData mGroundSmash;

    PlayingFX mBombFX;
    PlayingFX mReticleFX;

    private CombatCamera m_Cam;

    #endregion


    #region Public
    public override void Cast()
    {
        // Cast must run before UnleashPower, which reads mData; the animation calls UnleashPower
        // back when the cast plays.
        mData = mPowerData.SpecificData as JumpermanData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Cached so ExplodeEnemies and ManagePowerDone can shake or stop the camera; both skip it
        // when null.
        this.m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;

        // Input stays off from here on; SetGhost(true) keeps it off, and only SetGhost(false) or
        // ManagePowerDone turns it back on.
        mCaster.IsListeningInput = false;

        // Two hits from separate settings: the bomb blast on takeoff and the ground smash on
        // landing.
        mInitialBlast = new HitData(mData.m_BombFlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = mData.m_BombAP,
            PowerColor = mPowerData.PowerColor
        };
        mGroundSmash = new HitData(mData.m_GrndFlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = mData.m_GrndAP,
            PowerColor = mPowerData.PowerColor
        };

        // Started by name so that ManagePowerDone can stop it with StopCoroutine by the same
        // string.
        StartCoroutine("RocketJumpSequence");
    }

    IEnumerator RocketJumpSequence()
    {
        float duration = GetDuration();

        mCaster.GetAnimator().SetBool(ANIM_ATTACK, true);

        mBombFX = PlayPowerFX(mData.m_BombFX, mCaster.Position, Vector3.zero, duration, -1f, false);
        // adjut pos to flush on the floor
        mBombFX.transform.position = new Vector3(mCaster.Position.x, mCaster.Position.y + 0.1f, mCaster.Position.z);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(BOMB_APPEAR_SFX, mBombFX.transform.position, 0f, 500f);

        yield return new WaitForSeconds(mData.m_BombExplosionDelay);

        // The bomb FX is fading out, but its transform position is still read later for sounds and
        // the reticle search.
        mBombFX.FadeAndAddToPool(duration);
        mCaster.GetAnimator().SetBool(ANIM_ATTACK, false);

        // Set before the blast so the caster is invincible and passes through enemies and
        // projectiles for the rest of the jump.
        SetGhost(true);

        PlayPowerFX(mData.m_FirstBoomFX, mBombFX.transform.position, Vector3.zero, FX_DURATION);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(EXPLODE_SFX, mBombFX.transform.position, 0f, 500f);
        ExplodeEnemies(mInitialBlast, true);
        mCaster.KnockBack(Vector3.up, mData.m_KnightFlyUpSpeed);

        PlayingFX trailFX = PlayPowerFX(mData.m_PixelTrailFX, mCaster.Position, Vector3.zero, duration);
        trailFX.SetFxColor(mData.m_Colours);
        trailFX.transform.SetParent(mCaster.transform);

        yield return new WaitForSeconds(1f);

        mCaster.DisablePhysics(false);
        Vector3 reticlePos = GetReticlePosition();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(TARGET_AP_SFX);
        mReticleFX = PlayPowerFX(mData.m_ReticleFX, reticlePos, Vector3.zero, duration, -1f, false);
        // Only x and z move, so the caster hangs above the reticle at the height it reached.
        mCaster.transform.position = new Vector3(mReticleFX.transform.position.x, mCaster.Position.y, mReticleFX.transform.position.z);
        yield return new WaitForSeconds(mData.m_DropDelay);

        // Start height of the fall, used as the denominator of the reticle scale.
        float inidistance = mCaster.Position.y;
        float resDistance = inidistance;

        mCaster.EnablePhysics();
        mCaster.KnockBack(Vector3.down, mData.m_KnightFlyUpSpeed);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(KNIGHT_FALL_SFX, mBombFX.transform.position, 0f, 500f);

        // The fall ends once the caster's height drops to Y_OFFSET. The reticle shrinks with the
        // caster's height, e.g. at half the start height it is at half its size.
        Vector3 reticleScale = mReticleFX.transform.localScale;
        // Example: falling from 4, the scale is 0.5 at height 2, and the loop stops at 0.4, so the
        // last scale set is above 0.1. If the caster already sits at or below 0.4, the loop never
        // runs.
        while (mCaster.Position.y > Y_OFFSET)
        {
            resDistance = mCaster.Position.y;
            float residualScale = resDistance / inidistance;
            mReticleFX.transform.localScale = reticleScale * residualScale;
            yield return new WaitForEndOfFrame();
        }

        trailFX.AddToPool();
        trailFX = null;

        Vector3 groundPos = new Vector3(mCaster.Position.x, Y_OFFSET, mCaster.Position.z);
        PlayPowerFX(mData.m_SecondBoomFX, groundPos, Vector3.zero, FX_DURATION);
        ExplodeEnemies(mGroundSmash, false);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(GROUND_HIT_SFX, mBombFX.transform.position, 0f, 500f);

        // The power ends 1.5 s later through ForcePowerDone, leaving the second explosion on
        // screen until then.
        StartCoroutine("LetExplosionBeVisible");
    }

    /// <summary>
    /// True makes the caster untouchable and deaf to input; false restores both and re-enables the
    /// layer collisions.
    /// </summary>
    void SetGhost(bool aIsStart)
    {
        if (mCaster != null)
        {
            mCaster.IsListeningInput = !aIsStart;
            mCaster.IsInvincible = aIsStart;
        }

        Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, aIsStart);
        Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE, aIsStart);
    }

    IEnumerator LetExplosionBeVisible()
    {
        yield return new WaitForSeconds(END_DURATION);
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }
    #endregion

    #region Private
    /// <summary>
    /// Aims at the closest enemy, pulled in to stay inside the arena. If anything in the try
    /// throws, it falls back to a random point around the bomb.
    /// </summary>
    Vector3 GetReticlePosition()
    {
        Vector3 position = Vector3.zero;
        Vector3 positionToPutReticle = Vector3.zero;
        try
        {
            positionToPutReticle = new Vector3(CombatEnemyUtil.GetClosestEnemy(mBombFX.transform.position).Position.x,
                CombatEnemyUtil.GetClosestEnemy(mBombFX.transform.position).Position.y + Y_OFFSET,
                CombatEnemyUtil.GetClosestEnemy(mBombFX.transform.position).Position.z);
            position = GetPositionInArena(positionToPutReticle);
        }
        catch
        {
            position = CombatEnemyUtil.GetRandomPositionAround(mBombFX.transform, 5f, 0f, Y_OFFSET);
        }
        return position;
    }

    /// <summary>
    /// Casts a ray from this object toward the target, and the mask keeps only layer index 20. When
    /// something on that layer is hit first, the point is shortened to the hit distance; otherwise
    /// the target itself is returned.
    /// </summary>
    Vector3 GetPositionInArena(Vector3 aOriginalPosition)
    {
        float distance = (aOriginalPosition - transform.position).magnitude;
        Vector3 direction = (aOriginalPosition - transform.position).normalized;
        RaycastHit raycastHit;
        int mask = 1 << 20;
        if (Physics.Raycast(transform.position, direction, out raycastHit, distance, mask))
        {
            distance = raycastHit.distance;
        }
        return transform.position + direction * distance;
    }

    void ExplodeEnemies(HitData aHitData, bool isFirstImpact /*otherwise second*/)
    {
        if (this.m_Cam != null)
        {
            this.m_Cam.AddCameraShake(isFirstImpact ? this.mData.m_CamShakeBomb : this.mData.m_CamShakeLand);
        }

        // First impact centers on the bomb with explosion range, second on the landed caster with
        // impact range.
        Vector3 epicenter = isFirstImpact ? mBombFX.transform.position : mCaster.Position;
        float range = isFirstImpact ? mData.m_ExplosionRange : mData.m_ImpactRange;
        float knockBackStrength = isFirstImpact ? mData.m_FirstKnockbackStr : mData.m_SecondKnockbackStrength;

        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(epicenter, range);

        for (int i = 0, iMax = enemies.Count; i < iMax; i++)
        {
            CharacterController enemy = enemies[i];
            enemy.ReceiveHit(aHitData);
            // Knockback points from the epicenter to each enemy; an enemy exactly at the epicenter
            // gets a zero direction.
            enemy.KnockBack(enemies[i].Position - epicenter, knockBackStrength);
        }
    }
    #endregion

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (a_IsPowerCanceled)
        {
            if (this.m_Cam != null)
            {
                this.m_Cam.StopCamShake();
            }
        }

        SetGhost(false);
        // Stops the jump if it is still running, then snaps the caster to height 0.2 and restores
        // input and invincibility.
        StopCoroutine("RocketJumpSequence");
        if (mCaster != null)
        {
            mCaster.transform.position = new Vector3(mCaster.transform.position.x, .2f, mCaster.transform.position.z);
            mCaster.IsListeningInput = true;
            mCaster.IsInvincible = false;
        }
    }
}
