/*
 * Runs the ice cream power. UnleashPower reads the weapon level, prepares the freeze and
 * damage-taken debuff data, plays the cast effect and sounds, subscribes OnEnemyHit and swaps the
 * weapon visuals. Each enemy hit rolls the freeze chance. On success it adds a freeze and a debuff
 * if the enemy has none. Enemies newly frozen by this power go into m_FrozenEnemies for the freeze
 * duration, and later hits on them play the impact effect and sound. ManagePowerDone undoes all of
 * this. Lance's original collider values are captured when SwapWeapon(true) runs, so it must come
 * before SwapWeapon(false).
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

    public class IceCreamPower : Power
    {
        private const string APP = "Appear_SFX";
        private const string HIT = "Freeze_SFX";
        private const string LOOP = "Loop_SFX";

        private const float AXL_POS_OFFSET = -0.3f;

        private bool m_IsUsingLv6Weapon = false;

        private IceCreamData m_Data;
        private ReceivedDamageModifierEffectData m_DebuffData;
        private List<CharacterController> m_FrozenEnemies;
        private PlayingFX m_ConeFX;
        private ParalyzedEffectData m_FreezeData;
        private AudioObject m_LoopSFX;
        private WaitForSeconds m_FreezeDelay;

        private KnightVisualReference m_LanceRef;
        private Vector3 m_BaseHitColliderScale;
        private SphereCollider m_CanAttackCollider;
        private MeleeWeaponTrail m_LanceTrail;
        private float m_BaseCanAttackRadius;

        public override void Cast()
        {
            m_Data = mPowerData.SpecificData as IceCreamData;
            mCaster.CastPower(mPowerData.PowerID, UnleashPower);
        }

        public override void UnleashPower()
        {
            base.UnleashPower();

            // True when the weapon slot level is at least 30. It decides which weapon part
            // SwapWeapon hides.
            m_IsUsingLv6Weapon = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetKnightProgression(mCaster.GetKnightType()).ProgressionByEquipmentSlot[(int)EBlueprintEquipmentSlotType.Weapon].Level >= 30;
            // One WaitForSeconds is built per cast and shared by every RemoveFromFreezeList
            // coroutine.
            m_FreezeDelay = new WaitForSeconds(GetEffect(m_Data.m_FreezeDuration));
            m_FrozenEnemies = new List<CharacterController>();
            PlayingFX casterFX = PlayPowerFX(m_Data.m_CastingFX, mCaster.Position, Vector3.zero, GetDuration() + m_Data.m_WaitingTimeFadeParticules, GetDuration());
            // Parented to the caster so the casting effect follows them for the whole duration.
            casterFX.SetParent(mCaster.transform);
            casterFX.SetFxColor(m_Data.m_CastColours);
            m_FreezeData = new ParalyzedEffectData
            {
                m_Caster = mCaster,
                m_Duration = GetEffect(m_Data.m_FreezeDuration),
                m_StatusEffectFX = m_Data.m_FreezeFX,
                m_PoolName = "Power",
                m_Color = Color.blue,
                m_StatusClass = typeof(ParalyzedEffect),
                m_PowerColor = mPowerData.PowerColor,
                m_PowerElement = mPowerData.m_PowerElement
            };

            m_DebuffData = new ReceivedDamageModifierEffectData
            {
                m_Caster = mCaster,
                m_StatusClass = typeof(ReceivedDamageModifierEffect),
                m_Duration = GetEffect(m_Data.m_FreezeDuration),
                m_PowerColor = mPowerData.PowerColor,
                m_PowerElement = mPowerData.m_PowerElement,
                DamageReduction = m_Data.m_DamageIncreasePercent
            };

            mCaster.OnHitEnemy += OnEnemyHit;
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP, mCaster.Position);
            m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP, mCaster.transform);

            if (m_LoopSFX)
            {
                // Clearing the reference when playback ends means ManagePowerDone only stops a
                // sound that is still playing.
                m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => { m_LoopSFX = null; });
            }

            SwapWeapon(true);

        }

        private void OnEnemyHit(GameObject aHitObject, HitData ignored)
        {
            // Hits on objects outside the enemy layer are ignored.
            if (aHitObject.layer == LayerConstants.ENEMY)
            {
                CharacterController enemy = aHitObject.GetComponent<CharacterController>();
                if (enemy)
                {
                    float freezeChance = UnityEngine.Random.Range(0f, 1f);
                    // A chance of 0.3 freezes on a roll of 0.25 but not on a roll of 0.31.
                    if (freezeChance <= m_Data.m_FreezeChancePercent)
                    {
                        //frozen
                        ApplyEffects(enemy);
                    }
                    // This check runs after ApplyEffects, so the hit that first freezes an enemy
                    // also plays the impact effect.
                    if (m_FrozenEnemies.Contains(enemy))
                    {
                        PlayPowerFX(m_Data.m_FreezeImpactFX, enemy.Position, Vector3.up, 1f);
                        MonoSingleton<GameAudioManager>.Instance.Play3DSound(HIT, mCaster.Position);
                    }
                }
            }
        }

        private void ApplyEffects(CharacterController aToFreeze)
        {

            // An enemy that already has a ParalyzedEffect is neither refrozen nor added to the
            // list.
            ParalyzedEffect freeze = aToFreeze.GetComponent<ParalyzedEffect>();
            if (!freeze)
            {
                freeze = aToFreeze.AddStatusEffect<ParalyzedEffect>(mPowerData.PowerColor);

                if (freeze)
                {
                    freeze.Init(m_FreezeData);

                    if (!m_FrozenEnemies.Contains(aToFreeze))
                    {
                        m_FrozenEnemies.Add(aToFreeze);
                        // Started by name so that StopCoroutine("RemoveFromFreezeList") in
                        // ManagePowerDone can stop all of them together.
                        StartCoroutine("RemoveFromFreezeList", aToFreeze);
                    }
                }
            }

            // The debuff is added on its own check, even when the enemy was already frozen.
            ReceivedDamageModifierEffect debuff = aToFreeze.GetComponent<ReceivedDamageModifierEffect>();
            if (!debuff)
            {
                debuff = aToFreeze.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor);

                if (debuff)
                {
                    debuff.Init(m_DebuffData);
                }
            }
        }

        private void ThawEnemy(CharacterController toThaw)
        {
            ParalyzedEffect freeze = toThaw.GetComponent<ParalyzedEffect>();
            if (freeze)
            {
                // Ends the freeze early when the power finishes before the freeze runs out.
                freeze.EndEffect();
            }
        }

        private IEnumerator RemoveFromFreezeList(CharacterController aThawedEnemy)
        {
            yield return m_FreezeDelay;
            // Once the freeze duration has passed, hits on this enemy stop playing the impact
            // effect.
            m_FrozenEnemies.Remove(aThawedEnemy);
        }

        private void SwapWeapon(bool IsActivatingWeapon)
        {
            EKnightType knight = mCaster.GetKnightType();
            // Aaron gets a new projectile effect instead of a weapon swap. The other four knights
            // get the weapon cone effect, and Lance also gets resized colliders.
            if (knight == EKnightType.Aaron)
            {
                ChangeWeaponAaron(IsActivatingWeapon);
            }
            else if (knight == EKnightType.Axl || knight == EKnightType.Macy || knight == EKnightType.Clay || knight == EKnightType.Lance)
            {
                if (knight == EKnightType.Lance)
                {
                    SetupForLance(IsActivatingWeapon);
                }
                // The cone is only spawned on activation. It expires on its own after GetDuration.
                if (IsActivatingWeapon)
                {
                    ChangeWeapon(knight);
                }
            }
            if (knight != EKnightType.Aaron)
            {
                if (m_IsUsingLv6Weapon)
                {
                    // Hides the normal weapon part while the power is active and shows it again
                    // when the power ends.
                    mCaster.KnightVisualRef.m_WeaponPartLvl6.enabled = !IsActivatingWeapon;
                }
                else
                {
                    mCaster.KnightVisualRef.m_WeaponPart.enabled = !IsActivatingWeapon;
                }

            }
        }

        private void SetupForLance(bool isActivatingWeapon)
        {
            if (isActivatingWeapon)
            {
                m_LanceRef = mCaster.VisualReference as KnightVisualReference;
                m_CanAttackCollider = m_LanceRef.m_CanAttackCollision.GetComponent<SphereCollider>();
                m_LanceTrail = m_LanceRef.m_WeaponTrail.GetComponent<MeleeWeaponTrail>();
                // The original values are stored before being overwritten so that the deactivate
                // branch can restore them.
                m_BaseHitColliderScale = m_LanceRef.m_HitEnemiesCollision.transform.localScale;
                m_BaseCanAttackRadius = m_CanAttackCollider.radius;

                // Only the Y scale is replaced, lengthening the hit and charge colliders by
                // m_HitCollisionLength.
                Vector3 lanceScale = new Vector3(m_BaseHitColliderScale.x, m_Data.m_HitCollisionLength, m_BaseHitColliderScale.z);
                m_LanceRef.m_HitEnemiesCollision.transform.localScale = lanceScale;
                m_LanceRef.m_ChargeHitEnemiesCollision.transform.localScale = lanceScale;
                m_CanAttackCollider.radius = m_Data.m_CanAttackSphereRadius;
                m_LanceTrail.enabled = false;
            }
            else
            {
                // Relies on the references and values captured by the activate branch.
                m_LanceRef.m_HitEnemiesCollision.transform.localScale = m_BaseHitColliderScale;
                m_LanceRef.m_ChargeHitEnemiesCollision.transform.localScale = m_BaseHitColliderScale;
                m_CanAttackCollider.radius = m_BaseCanAttackRadius;
                m_LanceTrail.enabled = true;
            }
        }

        private void ChangeWeaponAaron(bool isActivatingWeapon)
        {
            if (isActivatingWeapon)
            {
                (mCaster.GetKnightController() as AaronCharacterController).ChangeAaronProjectileFX(m_Data.m_ProjectileFX, "Power");
            }
            else
            {
                (mCaster.GetKnightController() as AaronCharacterController).ResetAaronProjectileFX();
            }
        }

        private void ChangeWeapon(EKnightType knight)
        {
            // The cone is spawned at the weapon bone and pointed along its up axis, then parented
            // to it.
            m_ConeFX = PlayPowerFX(m_Data.m_WeaponFX, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, GetDuration());
            m_ConeFX.transform.SetParent(mCaster.GetWeaponBone());
            if (knight == EKnightType.Axl)
            {
                // Axl's cone is shifted 0.3 units back along local Z and rotated to fit that
                // weapon.
                m_ConeFX.gameObject.transform.localPosition = new Vector3(0, 0, AXL_POS_OFFSET);
                m_ConeFX.gameObject.transform.localRotation = Quaternion.Euler(90, 180, 0);
            }
            else
            {
                m_ConeFX.gameObject.transform.localPosition = Vector3.zero;
                m_ConeFX.gameObject.transform.localRotation = Quaternion.identity;
            }

        }

        protected override void ManagePowerDone(bool a_IsPowerCanceled)
        {
            StopCoroutine("RemoveFromFreezeList");
            if (m_LoopSFX)
            {
                // The fade argument is 0 when the power is cancelled and 1 on a normal finish.
                m_LoopSFX.Stop(a_IsPowerCanceled ? 0f : 1f);
            }
            if (mCaster != null)
            {
                mCaster.OnHitEnemy -= OnEnemyHit;
            }
            // Stays null if the power ends before UnleashPower ran.
            if (m_FrozenEnemies != null)
            {
                for (int i = 0; i < m_FrozenEnemies.Count; i++)
                {
                    ThawEnemy(m_FrozenEnemies[i]);
                }
            }
            if (mCaster != null)
            {
                // Restores the weapon visuals, and for Lance the saved collider sizes.
                SwapWeapon(false);
            }
        }
    }
