/*
 * Gives a KnightController a boar-charge buff. Init copies the WildBoarEffectData into fields, and
 * ActivateEffect adds speed plus, unless the knight's power color is immune, damage bonuses and
 * power elements. Each hit on the matching combo step plays a sound and launches one projectile
 * FX, which FixedUpdate pushes forward on every physics step. EffectDone kills any projectile and
 * reverses what Init changed, with the damage removal gated on m_BuffAdded.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

    public class WildBoarEffect : StatusEffect
    {
        public int m_FlatBaseDamage;
        public float m_SpeedMultiplier;
        public float m_AttackDamageMultiplier;
        public KnightController m_Knight;
        public RData m_LeftHitFX;
        public RData m_RightHitFX;
        public RData m_RightProjectiletFX;
        public RData m_LeftProjectiletFX;

        /// <summary>
        /// At most one projectile is alive at a time; a new hit kills the previous one first.
        /// </summary>
        private PlayingFX m_CurrentProjectile;
        private List<EElement> m_PowerElements;
        private int mHitRefNumber;
        /// <summary>
        /// Rigidbody of the current projectile, cached for FixedUpdate and KillProjectile.
        /// </summary>
        private Rigidbody m_RigidBody;
        private bool m_BuffAdded;
        public WildBoarEffect()
        {
        }

        public override void Init(StatusEffectData aStatusData)
        {
            WildBoarEffectData wildBoarData = aStatusData as WildBoarEffectData;

            m_FlatBaseDamage = wildBoarData.m_FlatBaseDamage;
            m_SpeedMultiplier = wildBoarData.m_SpeedMultiplier;
            m_AttackDamageMultiplier = wildBoarData.m_AttackDamageMultiplier;
            m_Knight = wildBoarData.m_Knight;
            m_LeftHitFX = wildBoarData.m_LeftHitFX;
            m_RightHitFX = wildBoarData.m_RightHitFX;
            m_LeftProjectiletFX = wildBoarData.m_LefttProjectiletFX;
            m_RightProjectiletFX = wildBoarData.m_RightProjectiletFX;
            m_PowerElements = wildBoarData.m_PowerElement;

            // Runs before base.Init, after every field has been copied.
            ActivateEffect();
            base.Init(aStatusData);
        }

        private void ActivateEffect()
        {
            if (m_Knight != null && !MonoSingleton<ChallengeManager>.Instance.IsColorInImmunityList(m_Knight.CurrentPower.PowerColor))
            {
                m_Knight.m_PowerElement = m_PowerElements;
                m_Knight.AddDealtDamageMultiplier(m_AttackDamageMultiplier);
                m_Knight.AddFlatDamage(m_FlatBaseDamage);
                m_BuffAdded = true;
            }

            // The subscription and speed change happen even for an immune color, so EffectDone
            // always reverses both.
            m_Knight.OnHitEnemy += Knight_OnHitEnemy;
            m_Knight.ChangeMoveSpeed(m_SpeedMultiplier, true);
        }

        private void Knight_OnHitEnemy(GameObject hitTarget, HitData aDamage)
        {
            // Only the combo step equal to mHitRefNumber launches a projectile.
            if (m_Knight.CurrentCombo == mHitRefNumber)
            {
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Power_WildBoar", m_Knight.transform, 1f, 0f);
                if (m_CurrentProjectile != null)
                {
                    KillProjectile();
                }

                // A target with a smaller x than the knight gets m_RightProjectiletFX, and any
                // other target gets the left one; both start at the knight, facing its visual
                // forward.
                if(hitTarget.transform.position.x < m_Knight.transform.position.x)
                {  
                    m_CurrentProjectile = MonoSingleton<FXManager>.Instance.PlayFX(m_RightProjectiletFX, m_Knight.transform.position, m_Knight.VisualTransform.transform.forward);
                }
                else
                {
                    m_CurrentProjectile = MonoSingleton<FXManager>.Instance.PlayFX(m_LeftProjectiletFX, m_Knight.transform.position, m_Knight.VisualTransform.transform.forward);
                }

                m_RigidBody =  m_CurrentProjectile.GetComponent<Rigidbody>(); 
            }
        }

        private void KillProjectile()
        {
            // Velocity is zeroed before the projectile goes back to the pool so it does not keep
            // its momentum.
            m_RigidBody.velocity = Vector3.zero;
            if (m_CurrentProjectile != null)
            {
                m_CurrentProjectile.AddToPool();
                m_CurrentProjectile = null;
            }
            m_CurrentProjectile = null;
        }
            
        void FixedUpdate()
        {
            if (m_CurrentProjectile == null)
            {
                return;
            }  
            // ForceMode.Force applies 80 units of force along the projectile's forward on each
            // physics step, so its speed builds up while it lives, scaled by its mass.
            m_RigidBody.AddForce(m_CurrentProjectile.transform.forward * 80f, ForceMode.Force);                    
        }

        protected override void EffectDone()
        {
            if (m_CurrentProjectile != null)
            {
                KillProjectile();
            }
            m_Knight.OnHitEnemy -= Knight_OnHitEnemy;
            // Subtracts the same values ActivateEffect added; the speed change below is undone in
            // every case, matching the unconditional call there.
            if (m_BuffAdded)
            {
                m_Knight.m_PowerElement = null;
                m_Knight.AddFlatDamage(-m_FlatBaseDamage);
                m_Knight.AddDealtDamageMultiplier(-m_AttackDamageMultiplier);
            }
            m_Knight.ChangeMoveSpeed(-m_SpeedMultiplier, true);
            base.EffectDone();
        }
    }
