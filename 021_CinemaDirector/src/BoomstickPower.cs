/*
 * Turns the caster's weapon into a boomstick for the power's duration. Cast passes UnleashPower to
 * the caster as the cast callback. UnleashPower builds the buff and hit data, applies a damage
 * bonus and a melee hit-visual effect, starts the aura and sounds, swaps the weapon mesh for stick
 * FX, enlarges Lance's colliders and subscribes OnAttack to the caster's attack event. Each final
 * attack plays a text FX and hits every enemy in a cone. ManagePowerDone reverses these steps, and
 * m_IsUsingLv6Weapon, set at unleash, decides which mesh is hidden and later shown again.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class BoomstickPower : Power
{
    private const string APPEAR_SFX = "Boomstick_Appear";
    private const string LOOP_SFX = "Boomstick_Loop";
    private const string BOOM_SFX = "Boomstick_Boom";
    private const float AXL_POS_OFFSET = -0.3f;
    private const float AARON_POS_OFFSET = 0.04f;

	private bool m_IsUsingLv6Weapon;
    private BoomstickData m_PowerData;
    private PlayingFX m_BoomstckFX;
    private HitData m_HitData;
    private DamageDealtModifierEffectData m_BuffData;
    private MeleeHitVisualModifierEffectData m_HitFXData;
    private DamageDealtModifier m_BuffEffect;
    private MeleeHitVisualModifier m_HitFXEffect;
    private AudioObject m_LoopSFX;
    private KnightVisualReference m_LanceRef;
    private Vector3 m_BaseHitColldierScale;
    private SphereCollider m_CanAttackCollider;
    private MeleeWeaponTrail m_LanceTrail;
    private float m_BaseCanAttackRadius;

    public override void Cast()
    {
        this.m_PowerData = this.mPowerData.SpecificData as BoomstickData;
        this.mCaster.CastPower(this.mPowerData.PowerID, new System.Action(this.UnleashPower), null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // The weapon slot at level 30 or higher selects the lvl6 weapon mesh, which is the one
        // hidden and restored in SwitchWeapon.
        this.m_IsUsingLv6Weapon = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetKnightProgression(this.mCaster.GetKnightType()).ProgressionByEquipmentSlot[(int)EBlueprintEquipmentSlotType.Weapon].Level >= 30;
        // Must run before the status effects are added, because their Init calls read m_BuffData
        // and m_HitFXData.
        this.CreateDatas();
        // AddStatusEffect can return null. The effect is then skipped here, and the same null
        // check guards EndEffect in ManagePowerDone.
        this.m_BuffEffect = this.mCaster.AddStatusEffect<DamageDealtModifier>(this.mPowerData.PowerColor, true);
        if (this.m_BuffEffect != null)
            this.m_BuffEffect.Init(this.m_BuffData);
        this.m_HitFXEffect = this.mCaster.AddStatusEffect<MeleeHitVisualModifier>(this.mPowerData.PowerColor, true);
        if (this.m_HitFXEffect != null)
            this.m_HitFXEffect.Init(this.m_HitFXData);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(APPEAR_SFX, 1f, 0.0f);
        this.m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, this.mCaster.transform, 1f, 0.0f);
        if (this.m_LoopSFX != null)
            this.m_LoopSFX.SetPlayingCompleteCallback((aAudioObject => this.m_LoopSFX = null));
        // The aura gets GetDuration() plus the particle fade wait and is parented to the caster so
        // it follows them.
        PlayingFX playingFx = this.PlayPowerFX(this.m_PowerData.m_AuraFX, this.mCaster.Position, Vector3.zero, this.GetDuration() + this.m_PowerData.m_WaitingTimeFadeParticules, this.GetDuration(), false);
        playingFx.SetParent(this.mCaster.transform);
        playingFx.SetFxColor(this.m_PowerData.m_AuraColors);
        // Lance's colliders are resized before the weapon switch. SetLanceStuff(true) caches the
        // original sizes, which the end of the power restores.
        if (this.mCaster.GetKnightType() == EKnightType.Lance)
            this.SetLanceStuff(true);
        this.SwitchWeapon(true);
        // A new delegate over the same method and target compares equal, so the matching -= in
        // ManagePowerDone removes this subscription.
        this.mCaster.AttackEvent += new System.Action<bool>(this.OnAttack);
    }

    private void CreateDatas()
    {
        this.m_BuffData = new DamageDealtModifierEffectData()
        {
            m_Duration = this.GetDuration(),
            m_Caster = this.mCaster,
            m_PowerColor = this.mPowerData.PowerColor,
            m_PowerElement = this.mPowerData.m_PowerElement,
            m_FlatDamage = this.m_PowerData.m_FlatBonusDamage,
            m_StatusClass = typeof (DamageDealtModifier),
            DamageMultiplier = this.m_PowerData.m_BonusAttackPoer
        };
        this.m_HitFXData = new MeleeHitVisualModifierEffectData()
        {
            m_Duration = this.GetDuration(),
            m_Caster = this.mCaster,
            VisualFX = this.m_PowerData.m_HitFX,
            PoolName = "Power",
            m_StatusClass = typeof (MeleeHitVisualModifier)
        };
        this.m_HitData = new HitData(this.m_PowerData.m_FlatShotgunDamage, this.mCaster, this.mPowerData.m_PowerElement);
        this.m_HitData.AttackPowerPercent = this.m_PowerData.m_ShotgunAttackPower;
        this.m_HitData.PowerColor = this.mPowerData.PowerColor;
        this.m_HitData.HitFX = this.m_PowerData.m_HitFX;
        this.m_HitData.FxPoolName = "Power";
    }

    private void OnAttack(bool aIsFinalAttack)
    {
        // Only a call with aIsFinalAttack true makes the boom; any other attack returns here.
        if (!aIsFinalAttack)
            return;
        this.PlayPowerFX(this.m_PowerData.m_BOOMTextFX, this.mCaster.Position, Vector3.zero, 2f, -1f, false);
        // Aaron's blast starts at his weapon bone. For every other knight, the FX starts one unit
        // in front of the caster and the cone is measured from the caster's own transform.
        if (this.mCaster.GetKnightType() != EKnightType.Aaron)
        {
            this.MakeBoom(false);
        }
        else
        {
            this.MakeBoom(true);
        }
    }

    private void MakeBoom(bool aIsAaron)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(BOOM_SFX, this.mCaster.Position, 0.0f, 500f);
        if (aIsAaron)
        {
            this.PlayPowerFX(this.m_PowerData.m_ShotGunFX, this.mCaster.GetWeaponBone().transform.position, this.mCaster.transform.forward, 1f, -1f, false);
            this.HitEnemiesInCone(this.mCaster.GetWeaponBone().transform);
        }
        else
        {
            this.PlayPowerFX(this.m_PowerData.m_ShotGunFX, this.mCaster.Position + this.mCaster.transform.forward, this.mCaster.transform.forward, 1f, -1f, false);
            this.HitEnemiesInCone(this.mCaster.transform);
        }
    }

    private void HitEnemiesInCone(Transform aStart)
    {
        // Width and depth come from the data, 3 and 6 by default. Null entries in the returned
        // list are skipped, and every enemy hit receives the same shared m_HitData.
        List<CharacterController> enemiesInCone = CombatEnemyUtil.GetEnemiesInCone(aStart, this.m_PowerData.m_ConeWidth, this.m_PowerData.m_ConeDepth);
        for (int index = 0; index < enemiesInCone.Count; ++index)
        {
            CharacterController characterController = enemiesInCone[index];
            if (characterController != null)
                characterController.ReceiveHit(this.m_HitData);
        }
    }

    /// <summary>
    /// Called with true at unleash to spawn the stick FX and hide the weapon mesh. Called with
    /// false at the end only to show the mesh again; the stick FX is not removed here and was
    /// played for GetDuration().
    /// </summary>
    private void SwitchWeapon(bool aToStick)
    {
        if (aToStick)
        {
            RData stickFX = null;
            switch (this.mCaster.GetKnightType())
            {
                case EKnightType.Clay:
                    stickFX = this.m_PowerData.m_SticksFX[0];
                    break;
                case EKnightType.Aaron:
                    stickFX = this.m_PowerData.m_SticksFX[1];
                    break;
                case EKnightType.Axl:
                    stickFX = this.m_PowerData.m_SticksFX[2];
                    break;
                case EKnightType.Lance:
                    stickFX = this.m_PowerData.m_SticksFX[3];
                    break;
                case EKnightType.Macy:
                    stickFX = this.m_PowerData.m_SticksFX[0];
                    break;
            }
            // Parenting the stick FX to the weapon bone and zeroing its local transform makes it
            // sit exactly on the bone and move with it.
            this.m_BoomstckFX = this.PlayPowerFX(stickFX, this.mCaster.GetWeaponBone().position, this.mCaster.GetWeaponBone().up, this.GetDuration(), -1f, false);
            this.m_BoomstckFX.transform.SetParent(this.mCaster.GetWeaponBone());
            this.m_BoomstckFX.gameObject.transform.localPosition = Vector3.zero;
            this.m_BoomstckFX.gameObject.transform.localRotation = Quaternion.identity;
        }
		// Uses the flag cached at unleash, so hiding and showing again always touch the same mesh
		// part.
		if (m_IsUsingLv6Weapon) {
			this.mCaster.KnightVisualRef.m_WeaponPartLvl6.enabled = !aToStick;
		} else {
			this.mCaster.KnightVisualRef.m_WeaponPart.enabled = !aToStick;
		}
    }

    /// <summary>
    /// The start call caches the hit collider's local scale and the can-attack radius, then
    /// overrides them: the hit and charge-hit colliders get y = m_HitCollisionLength (2 by default)
    /// and the radius becomes 4.5. The end call writes the cached values back, so it must follow a
    /// start call.
    /// </summary>
    private void SetLanceStuff(bool aIsStart)
    {
        if (aIsStart)
        {
            this.m_LanceRef = this.mCaster.VisualReference as KnightVisualReference;
            this.m_CanAttackCollider = this.m_LanceRef.m_CanAttackCollision.GetComponent<SphereCollider>();
            this.m_LanceTrail = this.m_LanceRef.m_WeaponTrail.GetComponent<MeleeWeaponTrail>();
            this.m_BaseHitColldierScale = this.m_LanceRef.m_HitEnemiesCollision.transform.localScale;
            this.m_BaseCanAttackRadius = this.m_CanAttackCollider.radius;
            Vector3 hitCollisionScale = new Vector3(this.m_BaseHitColldierScale.x, this.m_PowerData.m_HitCollisionLength, this.m_BaseHitColldierScale.z);
            this.m_LanceRef.m_HitEnemiesCollision.transform.localScale = hitCollisionScale;
            this.m_LanceRef.m_ChargeHitEnemiesCollision.transform.localScale = hitCollisionScale;
            this.m_CanAttackCollider.radius = this.m_PowerData.m_CanAttackSphereRadius;
            this.m_LanceTrail.enabled = false;
        }
        else
        {
            this.m_LanceRef.m_HitEnemiesCollision.transform.localScale = this.m_BaseHitColldierScale;
            this.m_LanceRef.m_ChargeHitEnemiesCollision.transform.localScale = this.m_BaseHitColldierScale;
            this.m_CanAttackCollider.radius = this.m_BaseCanAttackRadius;
            this.m_LanceTrail.enabled = true;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (this.m_LoopSFX != null)
            this.m_LoopSFX.Stop(a_IsPowerCanceled ? 0.0f : 1f);
        if (this.m_BuffEffect != null)
            this.m_BuffEffect.EndEffect();
        if (this.m_HitFXEffect != null)
            this.m_HitFXEffect.EndEffect();
        if (this.mCaster != null)
        {
            // Unsubscribing stops later attacks from triggering booms after the power has ended.
            this.mCaster.AttackEvent -= new System.Action<bool>(this.OnAttack);
            if (this.mCaster.GetKnightType() == EKnightType.Lance && this.m_LanceRef != null)
                this.SetLanceStuff(false);
        }
        // SwitchWeapon reaches into the caster's visual parts, so it is skipped when there is no
        // caster.
        if (!(this.mCaster != null))
            return;
        this.SwitchWeapon(false);
    }
}
