/*
 * Buffs the caster with a damage-dealt modifier for a set duration and plays a looping sound
 * parented to the caster. It also lights the weapon with a knight-specific glow FX and sends an
 * orbiting sword around the caster. The sword hits any targetable enemy it starts colliding with.
 * While the sword moves, a swirl FX is spawned and kept on the sword's position through
 * CoroutineUpdate, then faded when the sword stops. When the phase ends, the sword's callbacks are
 * detached. A cancel also stops the sound, pools the weapon FX and ends the buff. A normal end
 * only fades the sound.
 */
using UnityEngine;
using BelmeZa;

public class SwordOutcome : ComboPowerOutcome
{
    #region private attributes
    private const string LOOP_SFX = "SwordOutcome_Loop";
    private const float FADE_TIME = 1f;
    private const string TRAIL_NAME = "MR_FireTrail";
    private const string WEAPON_NAME = "LR_FireWeapon";
    private SwordOutcomeData m_TypedData = null;
    private DamageDealtModifier m_Effect = null;
    private PlayingFX m_WeaponFX = null;
    private AudioObject m_LoopSFX = null;
    private PlayingFX m_SwirlFx = null;
    private SwordOutcomeSword m_Sword = null;
    private HitData m_SwordHitData = null;
    #endregion

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as SwordOutcomeData;

        // AddStatusEffect can return null, in which case no buff is initialised and m_Effect stays
        // null for ManagePhaseDone.
        this.m_Effect = this.m_Caster.AddStatusEffect<DamageDealtModifier>(this.m_PowerData.PowerColor, true);
        if (this.m_Effect != null)
        {
            this.m_Effect.Init(new DamageDealtModifierEffectData()
            {
                m_Duration = this.m_TypedData.m_BuffDuration,
                m_PowerColor = this.m_PowerData.PowerColor,
                DamageMultiplier = this.m_TypedData.m_DamageMultiplier,
                m_StatusEffectFX = this.m_TypedData.m_AuraFX,
                m_FXColorList = this.m_TypedData.m_AuraColors,
                m_PoolName = EPool.Power,
                m_Caster = this.m_Caster,
                m_FadeTime = 3f,
                m_StatusClass = typeof(DamageDealtModifier),
                m_PowerElement = m_PowerData.m_PowerElement,
            });     
        }

        m_LoopSFX = GameAudioManager.Instance.Play3DSoundWithParent(LOOP_SFX, m_Caster.transform, 1f);
        if (m_LoopSFX != null)
        {
            m_LoopSFX.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject) 
            { 
                m_LoopSFX = null; 
            });
        }

        // The sword's hit uses the outcome's flat and percent damage. It is marked critical below
        // and given its own hit FX.
        m_SwordHitData = this.CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, Color.yellow, this.m_PowerData.PowerColor
            );

        m_SwordHitData.HitFX = m_TypedData.m_HitFx;
        m_SwordHitData.FxPoolName = EPool.Power;
        m_SwordHitData.IsCrit = true;

        // Keeps CoroutineUpdate idle until OnSwordMovingBegin creates the swirl.
        m_SwirlFx = null;

        SetWeaponGlow();
        AddSwordFx();
    }

    protected override void CoroutineUpdate()
    {
        if (m_SwirlFx != null)
        {
            // Snaps the swirl to the sword every update, because the swirl is spawned separately
            // and not parented.
            m_SwirlFx.transform.position = m_Sword.transform.position;
        }
    }

    public override void ActivateEffects()
    {
    }

    #region sword
    private void AddSwordFx()
    {
        // The FX lives for the remaining phase time. The orbit runs for that time minus
        // m_SwordFxDurationOffset, for example 10 − 1 = 9 s.
        PlayingFX lFx = PlayComboFX(m_TypedData.m_SwordFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime, -1);

        m_Sword = lFx.gameObject.GetComponent<SwordOutcomeSword>();
        m_Sword.Init(m_RemainingTime - m_TypedData.m_SwordFxDurationOffset,
            m_TypedData.m_SwordFxRevolutionSpeed,
            m_TypedData.m_SwordFxMovingAwayDuration,
            m_TypedData.m_SwordFxMaxDistance,
            Random.value * 360, m_Caster.transform);

        // Hits are driven by collision starts, so an enemy is hit once each time it starts
        // touching the sword.
        m_Sword.m_CollisionSampler.OnCollisionStart += OnCollisionStart;

        m_Sword.OnMovingBegin += OnSwordMovingBegin;
        m_Sword.OnMovingEnd += OnSwordMovingEnd;        
    }

    private void OnCollisionStart(GameObject a_EnemyGO)
    {
        CharacterController lEnemy = a_EnemyGO.GetComponent<CharacterController>();
        if (lEnemy != null && lEnemy.IsTargetable())
        {
            lEnemy.ReceiveHit(m_SwordHitData);
        }
    }

    private void OnSwordMovingBegin()
    {
        m_SwirlFx = PlayComboFX(m_TypedData.m_SwirlFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime, -1);
    }

    private void OnSwordMovingEnd()
    {
        // Fades over 3 s and then returns the swirl to the pool.
        m_SwirlFx.FadeAndAddToPool(3f);
    }
    #endregion

    #region extra
    private void SetWeaponGlow()
    {
        string lKnightColor = string.Empty;
        // Maps the knight type to a name fragment used to pick the matching weapon FX below.
        switch (m_Caster.GetKnightType())
        {
            case (EKnightType.AaronMech): { lKnightColor = "Aaron"; break; }
            case (EKnightType.AxlMech): { lKnightColor = "Axl"; break; }
            case (EKnightType.ClayMech): { lKnightColor = "Clay"; break; }
            case (EKnightType.LanceMech): { lKnightColor = "Lance"; break; }
            case (EKnightType.MacyMech): { lKnightColor = "Macy"; break; }
        }

        for (int i = 0; i < m_TypedData.m_WeaponsFX.Count; ++i)
        {
            // The first weapon FX whose asset name contains the fragment is played, and the break
            // keeps it to one.
            if (m_TypedData.m_WeaponsFX[i].name.Contains(lKnightColor))
            {
                Transform lWeaponBone = this.m_Caster.KnightVisualRef.WeaponBone;

                m_WeaponFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedData.m_WeaponsFX[i],
                    lWeaponBone.position, Vector3.zero, m_TypedData.m_BuffDuration + 1f, EPool.Power, m_TypedData.m_BuffDuration);

                FXStartColor lColors = m_WeaponFX.GetComponentInChildren<FXStartColor>();
                lColors.SetColor(m_TypedData.m_WeaponColors);

                // Keeps its world position when parented, then its rotation is aligned with the
                // weapon bone.
                m_WeaponFX.transform.SetParent(lWeaponBone, true);
                m_WeaponFX.transform.localRotation = Quaternion.identity;
                break;
            }
        }
    }

    private void DeleteSword()
    {
        if (m_Sword != null)
        {
            // Unsubscribes so the sword can no longer call back into this outcome after the phase
            // ends.
            m_Sword.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
            m_Sword.OnMovingBegin -= OnSwordMovingBegin;
            m_Sword.OnMovingEnd -= OnSwordMovingEnd;
            m_Sword = null;
        }
    }
    #endregion

    #region success / fail
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        DeleteSword();
        if (aIsPhaseCanceled)
        {
            if (m_LoopSFX != null)
            {
                m_LoopSFX.Stop();
            }

            if (m_WeaponFX != null)
            {
                // On cancel only: the glow is returned to the pool immediately and the buff is
                // ended. After a normal end both run out on their own timers.
                m_WeaponFX.AddToPool();
                m_WeaponFX = null;
            }

            if (m_Effect != null)
            {
                m_Effect.EndEffect();
            }
        }
        else
        {
            if (m_LoopSFX != null)
            {
                m_LoopSFX.FadeOut(FADE_TIME);
            }
        }
    }
    #endregion
}
