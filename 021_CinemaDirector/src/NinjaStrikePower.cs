/*
 * Spins the caster in place, pins enemies, fires projectiles at random enemies and resolves hits
 * by ground-plane distance. UnleashPower builds the shared hit data and lists, then AddCastingFx
 * disables the caster and starts RotateLoop, which drives the whole power. That coroutine runs a
 * ramp-up spin, then a full-speed phase that shoots on a cooldown, pins new enemies and checks
 * collisions each frame, then a ramp-down, the out sequence and the end of the power. Pins and
 * projectiles report their own end through DestroyFx events, and the handlers pool the effect and
 * null its list slot. ManagePowerDone stops the coroutines and sounds, re-enables the caster and
 * pools any remaining pins and projectiles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class NinjaStrikePower : Power
{
    /*================================================================================================*/
    private const string CONFUSED_ID = "NinjaStrikeConfused";
    /// <summary>
    /// The yaw is wrapped to this value so the accumulated angle stays within 0..360.
    /// </summary>
    private const float MAX_EULER_ANGLE = 360f;
    /// <summary>
    /// Extra seconds waited past the out sequence before the power is forced done.
    /// </summary>
    private const float OUT_SEQUENCE_OFFSET = 0.1f;

    /// <summary>
    /// A single instance is reused for every end-of-frame yield in RotateLoop.
    /// </summary>
    private WaitForEndOfFrame m_WaitForEndOfFrame;

    private NinjaStrikeData m_TypedPowerData;

    private ParalyzedEffectData m_ParalyzedEffectData;

    /// <summary>
    /// Entries are set to null when their effect is destroyed, and stay null until
    /// RemoveNullFromList compacts the list.
    /// </summary>
    private List<NinjaStrikeTarget> m_TargetList;
    private List<NinjaStrikeProjectile> m_ProjectileList;
    private Coroutine m_RotateLoop = null;
    private List<FXColor> m_ImpactFxColorList;

    private HitData m_HitData;

    private AudioObject m_LoopSfx;
    private AudioObject m_SpinLoopSfx;

    private PlayingFX m_SpinFx;

    private NinjaStrikeSequence m_Sequence;

    private float m_InSequenceDuration;
    private float m_OutSequenceDuration;

    private float m_InvisDuration;

    /*================================================================================================*/
    public override void Cast() {
        m_TypedPowerData = mPowerData.SpecificData as NinjaStrikeData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    /*================================================================================================*/
    public override void UnleashPower() {
        base.UnleashPower();


        // This static height is shared by every projectile, and each unleash overwrites it before
        // any shot.
        NinjaStrikeProjectile.s_YOffset = m_TypedPowerData.m_ProjectileFxYOffset;
        m_WaitForEndOfFrame = new WaitForEndOfFrame();

        m_HitData = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement) {
            AttackPowerPercent = m_TypedPowerData.m_DamageRatio,
            PowerColor 	= mPowerData.PowerColor,
            HitSoundName = m_TypedPowerData.m_HitSfx
        };

        m_TargetList = new List<NinjaStrikeTarget>();
        m_ProjectileList = new List<NinjaStrikeProjectile>();

        m_ImpactFxColorList = new List<FXColor>();
        // The impact colours are copied into a list once, and every impact effect reuses that same
        // list.
        for (int i = 0; i < m_TypedPowerData.m_ImpactFxColorArray.Length; i++) {
            m_ImpactFxColorList.Add(m_TypedPowerData.m_ImpactFxColorArray[i]);
        }

        
        CreateParalyzedEffect();
        AddCastingFx();
    }

    /*================================================================================================*/
    void CreateParalyzedEffect() {
        m_ParalyzedEffectData = new ParalyzedEffectData() {
            m_StatusClass   = typeof(ParalyzedEffect), 
            m_Caster        = mCaster, 
            m_PowerColor    = mPowerData.PowerColor, 
            m_PowerElement  = mPowerData.m_PowerElement 
        };
    }
 
    /*================================================================================================*/
    private void CasterEnabled(bool a_IsEnabled) {
        if (mCaster != null) {
            // While disabled, the caster ignores input, has physics off and is invincible.
            // Enabling reverses all three.
            mCaster.IsListeningInput = a_IsEnabled;
            if (a_IsEnabled) {
                mCaster.EnablePhysics();
                mCaster.IsInvincible = false;
            }
            else {
                mCaster.DisablePhysics(true, true, true);

                mCaster.IsInvincible = true;
            }
        }
    }

    /*================================================================================================*/
    private void AddCastingFx()
    {
        GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);
        m_LoopSfx = GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_ActivateSfx);
        if (m_LoopSfx != null) {
            // The callback clears the handle when the sound finishes, so the later Stop calls skip
            // a sound that has already ended.
            m_LoopSfx.SetPlayingCompleteCallback((aAudioObject) => { m_LoopSfx = null; });
        }
        CasterEnabled(false);
        List<FXColor> colorList = new List<FXColor>();
        for (int i = 0; i < m_TypedPowerData.m_CastingFxColorArray.Length; ++i) {
            colorList.Add(m_TypedPowerData.m_CastingFxColorArray[i]);
        }
        PlayingFX castingFx = PlayPowerFX(m_TypedPowerData.m_CastingFx, mCaster.Position, Vector3.zero, m_TypedPowerData.m_ImpactFxDuration, m_TypedPowerData.m_ImpactFxFade);
        castingFx.GetComponent<FXStartColor>().SetColor(colorList);
        // The spin effect lives for the power's Duration and is faded explicitly when the spin
        // ramps down.
        m_SpinFx = PlayPowerFX(m_TypedPowerData.m_SpinFx, mCaster.VisualTransform.position, Vector3.zero, m_TypedPowerData.Duration);

        // Any earlier loop is stopped so that two spins never drive the caster's rotation at once.
        if (m_RotateLoop != null) {
            StopCoroutine(m_RotateLoop);
        }
        // The loop is started by name but kept as a handle, so ManagePowerDone can stop it by that
        // handle.
        m_RotateLoop = StartCoroutine("RotateLoop");
    }

    /*================================================================================================*/
    private IEnumerator RotateLoop() {
        // The yaw is accumulated in a local copy starting from the caster's current rotation and
        // written back each frame.
        Vector3 newEulerAngle = mCaster.transform.eulerAngles;
        yield return m_WaitForEndOfFrame;
        m_SpinLoopSfx = GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_ActivateSfx);
        if (m_SpinLoopSfx != null) {
            m_SpinLoopSfx.SetPlayingCompleteCallback((aAudioObject) => { m_SpinLoopSfx = null; });
        }

        TransformAllEnemy();
        PlayingFX transparentFx = PlayPowerFX(m_TypedPowerData.m_TransparentFx, mCaster.Position, Vector3.zero, MonoSingleton<PowerActivationManager>.Instance.RemainingTime);

        m_Sequence = transparentFx.GetComponent<NinjaStrikeSequence>();
        m_Sequence.Init(mCaster);

        m_InSequenceDuration = m_Sequence.GetInSequenceDurationWithDelay();
        m_OutSequenceDuration = m_Sequence.GetOutSequenceDurationWithDelay();
        // Both sequence durations include their delays, and they are read after Init on the
        // sequence component.
        m_InvisDuration = GetDuration() - m_InSequenceDuration - m_OutSequenceDuration;

        // With the example figures above, this coroutine waits 7.5 − 1 = 6.5 s before playing the
        // out sequence.
        StartCoroutine("WaitAndEnableKnight");

        float time = 0;
        float neededTime = m_TypedPowerData.m_RotationAcceleration;

        while (time < neededTime) {
            time += Time.deltaTime;
            // The per-frame step grows linearly from 0 to m_MaxRotation over
            // m_RotationAcceleration seconds. For example, with 90° and 1 s, the step is about 45°
            // per frame at the halfway point.
            newEulerAngle.y += Mathf.Lerp(0, m_TypedPowerData.m_MaxRotation, time / neededTime);

            mCaster.transform.eulerAngles = newEulerAngle;
            yield return m_WaitForEndOfFrame;
        }

        // If there is no enemy to shoot at, canShoot is false and the full-speed phase is skipped
        // entirely.
        bool canShoot = Shoot(mCaster.Position);
        DetectCollision();

        time = 0;
        neededTime = m_TypedPowerData.m_AttackCooldown;
        // The phase stops once the remaining time drops to the deceleration time, which leaves
        // room for the ramp-down. It also stops as soon as a shot finds no enemy.
        while (MonoSingleton<PowerActivationManager>.Instance.RemainingTime > m_TypedPowerData.m_RotationDeceleration && canShoot) {
            
            newEulerAngle.y += m_TypedPowerData.m_MaxRotation;
            // The angle is wrapped. For example, 300 + 90 = 390 becomes 30.
            newEulerAngle.y = newEulerAngle.y % MAX_EULER_ANGLE;

            mCaster.transform.eulerAngles = newEulerAngle;

            // The timer resets to zero on each shot, so any overshoot is dropped. With a 0.2 s
            // cooldown at 60 fps, a shot fires about every 12 frames.
            time += Time.deltaTime;

            if (time >= neededTime) {
                time = 0;
                canShoot = Shoot(mCaster.Position);
            }

            // canShoot stays true between shots, so enemies that appear mid-spin are pinned on the
            // next frame.
            if (canShoot) {
                TransformAllEnemy();
            }

            DetectCollision();

            yield return m_WaitForEndOfFrame;
        }

        time = 0;
        neededTime = m_TypedPowerData.m_RotationDeceleration;
        if (m_LoopSfx != null) {
            // The sounds and the spin effect all fade over the same ramp-down time as the
            // rotation.
            m_LoopSfx.Stop(neededTime);
        }
        if (m_SpinLoopSfx != null) {
            m_SpinLoopSfx.Stop(neededTime);
        }
        m_SpinFx.FadeAndAddToPool(neededTime);
        while (time < neededTime) {
            time += Time.deltaTime;
            // The step shrinks from m_MaxRotation back to 0 over m_RotationDeceleration seconds.
            newEulerAngle.y += Mathf.Lerp(m_TypedPowerData.m_MaxRotation, 0, time / neededTime);

            mCaster.transform.eulerAngles = newEulerAngle;
            yield return m_WaitForEndOfFrame;
        }
        m_Sequence.PlayOutSequence();

        yield return new WaitForSeconds(m_OutSequenceDuration + OUT_SEQUENCE_OFFSET);

        // If the power still has time left, it is ended explicitly, and then the caster is handed
        // back control.
        if (RemainingTime > 0) {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
        CasterEnabled(true);
    }

    /*================================================================================================*/
    private IEnumerator WaitAndEnableKnight() {
        yield return new WaitForSeconds(m_InvisDuration - m_OutSequenceDuration);

        m_Sequence.PlayOutSequence();

    }

    /*================================================================================================*/
    private void TransformAllEnemy() {


        // Enemies already pinned are skipped, so each enemy gets at most one pin for the whole
        // power.
        List<CharacterController> enemyList = CombatEnemyUtil.GetTargetableEnemyList();

        int numEnemy = enemyList.Count;
        for (int enemyIndex = 0; enemyIndex < numEnemy; enemyIndex++) {
            CharacterController enemy = enemyList[enemyIndex];
            if (enemy != null && !IsTargetListContaintTarget(enemy)) {
                TransformEnemy(enemy);

                // A pin is added for any enemy, but paralysis is applied only to enemies that are
                // not immune to status effects.
                if (!enemy.IsImmuneToStatusEffect) {
                    AddEffect(enemy);
                }
            }
        }
    }

    /*================================================================================================*/
    private bool Shoot(Vector3 a_Position) {
        CharacterController target = CombatEnemyUtil.GetRandomEnemy(null);

        if (target != null) {
            PlayingFX shootFx = PlayPowerFX(m_TypedPowerData.m_ProjectileFx, a_Position, Vector3.zero, m_TypedPowerData.m_ProjectileFxDuration);
            NinjaStrikeProjectile ninjaStrikeProjectile = shootFx.gameObject.GetComponent<NinjaStrikeProjectile>();
            // The direction is the unnormalised offset to the target's position. The projectile
            // normalises it, so only the speed sets how far it travels per second.
            ninjaStrikeProjectile.Shoot(shootFx, target.Position - a_Position, m_TypedPowerData.m_ProjectileFxSpeed);

            // The projectile raises this event when it leaves the arena, and the handler returns
            // it to the pool.
            ninjaStrikeProjectile.DestroyFx += DestroyProjectileFx;
            m_ProjectileList.Add(ninjaStrikeProjectile);

            return true;
        }

        return false;
    }

    /*================================================================================================*/
    private void DetectCollision() {

        // Slots nulled by destroy handlers are removed before the scan so the loops below see
        // fewer entries.
        RemoveNullFromList();

        if (m_ProjectileList.Count == 0 || m_TargetList.Count == 0) {
            return;
        }

        float dist;

        NinjaStrikeTarget target;
        Vector3 targetPos;

        NinjaStrikeProjectile shoot;
        Vector3 shootPos;

        
        // Each projectile hits at most one target per pass because of the break after the first
        // hit. Targets are tried in list order.
        for (int shootIndex = 0; shootIndex < m_ProjectileList.Count; ++shootIndex) {
            shoot = m_ProjectileList[shootIndex];

            for (int targetIndex = 0; targetIndex < m_TargetList.Count; ++targetIndex) {
                target = m_TargetList[targetIndex];
                if (target == null) {
                    continue;
                }

                if (shoot == null) {
                    continue;
                }

                shootPos = shoot.Position;
                // Heights are zeroed so only ground distance counts. For example, a projectile at
                // (3,2,0) and a target at (3.8,0,0.6) are exactly 1 apart, which hits with the
                // default distance of 1.
                shootPos.y = 0;

                targetPos = target.Position;
                targetPos.y = 0;


                dist = Vector3.Distance(shootPos, targetPos);

                if (dist <= m_TypedPowerData.m_AttackDistance) {
                    target.AttachedCharacter.KnockBack(shoot.Direction, m_TypedPowerData.m_AttackKnockBack);

                    target.AttachedCharacter.ReceiveHit(m_HitData);
                    target.PlayAnimation();

                    PlayImpactFx(shoot.Position, shoot.Direction);

                    // The destroy handler nulls the slot instead of removing it, so indices in
                    // these loops stay valid.
                    DestroyProjectileFx(shoot);
                    break;
                }
                
            }
        }
    }

    /*================================================================================================*/
    private void RemoveNullFromList() {
        // Iterating backwards keeps RemoveAt from shifting entries that have not been checked yet.
        for (int i = m_TargetList.Count-1; i > -1; --i) {
            if (m_TargetList[i] == null) {
                m_TargetList.RemoveAt(i);
            }
        }

        for (int i = m_ProjectileList.Count - 1; i > -1; --i) {
            if (m_ProjectileList[i] == null) {
                m_ProjectileList.RemoveAt(i);
            }
        }
    }

    /*================================================================================================*/
    private void PlayImpactFx(Vector3 a_Position, Vector3 a_Dir) {
        PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_ImpactFx, a_Position, Vector3.zero, m_TypedPowerData.m_ImpactFxDuration, m_TypedPowerData.m_ImpactFxFade);
        fx.GetComponent<FXStartColor>().SetColor(m_ImpactFxColorList);
        // The effect's up axis is pointed back along the projectile's travel direction.
        fx.transform.up = a_Dir * -1f;
    }
 
    /*================================================================================================*/
    private bool IsTargetListContaintTarget(CharacterController a_Enemy) {
        int numTarget = m_TargetList.Count;

        for (int i = 0; i < numTarget; ++i) {
            // Matching is by attached character, so the pin itself identifies which enemy is
            // already marked.
            if (m_TargetList[i] != null && m_TargetList[i].AttachedCharacter == a_Enemy)
            {
                return true;
            }
        }

        return false;
    }

    /*================================================================================================*/
    private void TransformEnemy(CharacterController a_Enemy) {
        // Immunity to either crowd control or status effects gives an empty pin with no impact or
        // smoke effect.
        bool isImmune = a_Enemy.IsImmuneToCrowdControl || a_Enemy.IsImmuneToStatusEffect;
        if (!isImmune) {
            PlayingFX impactFx = PlayPowerFX(m_TypedPowerData.m_ImpactFx, a_Enemy.Position, Vector3.zero, m_TypedPowerData.m_ImpactFxDuration, m_TypedPowerData.m_ImpactFxFade);
            impactFx.GetComponent<FXStartColor>().SetColor(m_ImpactFxColorList);

            PlayingFX smokeFx = PlayPowerFX(m_TypedPowerData.m_SmokeFx, a_Enemy.Position, Vector3.zero, m_TypedPowerData.m_SmokeFxDuration);
            FXReference smokeFxReference = smokeFx.GetComponent<FXReference>();
            smokeFxReference.ChildFx.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_SmokeFxColorArray);
        }

        Transform visualParent = a_Enemy.GetComponent<CharacterVisualReference>().m_VisualParent;
        // The pin lasts for the activation's remaining time and is parented to the enemy's visual
        // so it moves with them. Its local scale depends on enemy size.
        PlayingFX pinFx = PlayPowerFX(isImmune? m_TypedPowerData.m_EmptyPinFx :m_TypedPowerData.m_PinFx, a_Enemy.Position, Vector3.zero, MonoSingleton<PowerActivationManager>.Instance.RemainingTime);
        pinFx.transform.SetParent(visualParent);
        pinFx.transform.localScale = GetEnemyScale(a_Enemy);
        pinFx.transform.localEulerAngles = Vector3.zero;

        NinjaStrikeTarget ninjaStrikeTarget = pinFx.gameObject.GetComponent<NinjaStrikeTarget>();
        ninjaStrikeTarget.DestroyFx += DestroyTargetFx;
        // The handler is subscribed before Init, so a destroy raised during Init is still handled.
        ninjaStrikeTarget.Init(pinFx, a_Enemy);
        m_TargetList.Add(ninjaStrikeTarget);
    }

    /*================================================================================================*/
    private void AddEffect(CharacterController a_Enemy) {
        ParalyzedEffect paralyzedEffect = a_Enemy.AddStatusEffect<ParalyzedEffect>(mPowerData.PowerColor);

        if (paralyzedEffect != null) {
            // The paralysis lasts for whatever time remains when the pin is applied, so enemies
            // pinned later get shorter paralysis.
            m_ParalyzedEffectData.m_Duration = RemainingTime;
            paralyzedEffect.Init(m_ParalyzedEffectData);
        }
    }

    /*================================================================================================*/
    private void DestroyTargetFx(NinjaStrikeTarget a_Target) {
        GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_KilledSfx);

        PlayingFX explosionFx = PlayPowerFX(m_TypedPowerData.m_ExplosionFx, a_Target.Position, Vector3.zero, m_TypedPowerData.m_ExplosionFxDuration);
        explosionFx.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_ExplosionFxColorArray);

        a_Target.DestroyFx -= DestroyTargetFx;
        a_Target.PlayingFx.AddToPool();
        // The target must still be in the list, because IndexOf returns −1 for a missing item and
        // the indexer then throws.
        m_TargetList[m_TargetList.IndexOf(a_Target)] = null;
    }

    /*================================================================================================*/
    private void DestroyProjectileFx(NinjaStrikeProjectile a_Projectile) {
        a_Projectile.DestroyFx -= DestroyProjectileFx;
        a_Projectile.PlayingFx.AddToPool();
        // The same rule applies here. Nulling the slot instead of removing it keeps
        // DetectCollision's indices stable.
        m_ProjectileList[m_ProjectileList.IndexOf(a_Projectile)] = null;
    }

    /*================================================================================================*/
    private Vector3 GetEnemyScale(CharacterController a_Enemy) {
        switch (a_Enemy.GetEnemyData().m_EnemySize) {
            // Any size not listed falls through to NORMAL and gets the small scale.
            default:
            case EEnemySize.NORMAL:
                return Vector3.one * m_TypedPowerData.m_PinFxSmallScale;

            case EEnemySize.MEDIUM:
                return Vector3.one * m_TypedPowerData.m_PinFxMediumScale;

            case EEnemySize.BIG:
                return Vector3.one * m_TypedPowerData.m_PinFxBigScale;
        }

    }

    /*================================================================================================*/
    protected override void ManagePowerDone(bool a_IsPowerCanceled) {

        CasterEnabled(true);
        StopCoroutine("WaitAndEnableKnight");

        if (m_RotateLoop != null) {
            StopCoroutine(m_RotateLoop);
            m_RotateLoop = null;
        }

        if (m_LoopSfx != null) {
            m_LoopSfx.Stop();
            m_LoopSfx = null;
        }
        if (m_SpinLoopSfx != null) {
            m_SpinLoopSfx.Stop();
            m_SpinLoopSfx = null;
        }


        CasterEnabled(true);

        int numElement;

        if (m_TargetList != null) {
            numElement = m_TargetList.Count;
            for (int i = 0; i < numElement; i++) {
                // Pins are pooled directly, not through DestroyTargetFx, so ending the power plays
                // no explosion or killed sound.
                if (m_TargetList[i] != null) {
                    m_TargetList[i].DestroyFx -= DestroyTargetFx;
                    m_TargetList[i].PlayingFx.AddToPool();
                    m_TargetList[i] = null;
                }
            }

            m_TargetList.Clear();
            // Nulling both lists makes a repeated call skip these blocks.
            m_TargetList = null;
        }

        if (m_ProjectileList != null) {
            numElement = m_ProjectileList.Count;
            for (int i = 0; i < numElement; ++i) {
                if (m_ProjectileList[i] != null) {
                    // The count is captured before the loop. DestroyProjectileFx only nulls slots,
                    // so the loop bound stays correct.
                    DestroyProjectileFx(m_ProjectileList[i]);
                }
            }

            m_ProjectileList.Clear();
            m_ProjectileList = null;
        }
    }
    
}
