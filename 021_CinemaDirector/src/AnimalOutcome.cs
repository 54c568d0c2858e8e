/*
 * Outcome phase of the animal combo power, which buffs the caster for the phase duration.
 * Initialisation only prepares two status templates, one for move speed and one for damage dealt,
 * from the outcome data. ActivateEffects plays the appear and looping sounds, attaches icon, mech
 * glow and weapon FX, then adds and initialises both status effects on the caster. ManagePhaseDone
 * undoes what ActivateEffects left running: the loop sound, the weapon FX and the two effects.
 */
using BelmeZa;
using UnityEngine;

public class AnimalOutcome : ComboPowerOutcome
{
    private AnimalOutcomeData mData;
    private ChangeMoveSpeedEffectData mSpeedModifier;
    private DamageDealtModifierEffectData mAPModifier;
    private ChangeMoveSpeedEffect mSpeedEffect;
    private DamageDealtModifier mAPIncreaseEffect;
    private AudioObject mLoopSoundFX = null;
    private PlayingFX mWeaponFX;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        mData = aPhaseData as AnimalOutcomeData;

        // Both templates take m_Duration from the phase, so the buffs are set to last as long as
        // this outcome.
        mSpeedModifier = new ChangeMoveSpeedEffectData()
        {
            m_Caster = m_Caster,
            m_Duration = m_Duration,
            m_PowerColor = aPowerData.PowerColor,
            m_PoolName = "Power",
            m_StatusClass = typeof(ChangeMoveSpeedEffect),
            m_PowerElement = aPowerData.m_PowerElement,
            SpeedMultiplier = mData.m_SPDUpPercent
        };

            
        mAPModifier = new DamageDealtModifierEffectData()
        {
            m_Caster = m_Caster,
            m_Duration = m_Duration,
            m_PowerColor = aPowerData.PowerColor,
            m_PoolName = "Power",
            m_StatusClass = typeof(DamageDealtModifier),
            m_PowerElement = aPowerData.m_PowerElement,
            DamageMultiplier = mData.m_APUpPercent
        };     
    }

    public override void ActivateEffects()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(mData.m_AppearSFX, 1, 0);
        mLoopSoundFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mData.m_LoopSFX, m_Caster.transform, 1, 0);

        // Clearing the field when the sound finishes keeps ManagePhaseDone from stopping a sound
        // that has already ended.
        mLoopSoundFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) => { mLoopSoundFX = null; });

        PlayingFX wolvesFX = PlayComboFX(mData.m_IconFX, m_Caster.Position, Vector3.zero, m_Duration, m_Duration - 1f);
        wolvesFX.transform.SetParent(m_Caster.transform);

        AddMechGlowFX();
        AddWeaponFXGlow();

        // The returned effects are kept so ManagePhaseDone can end them.
        mSpeedEffect = m_Caster.AddStatusEffect<ChangeMoveSpeedEffect>(mSpeedModifier.m_PowerColor, true);
        mSpeedEffect.Init(mSpeedModifier);

        mAPIncreaseEffect = m_Caster.AddStatusEffect<DamageDealtModifier>(mAPModifier.m_PowerColor, true);
        mAPIncreaseEffect.Init(mAPModifier);
    }

    private void AddMechGlowFX()
    {
        PlayingFX glowFX = FXManager.Instance.PlayFX(mData.m_MechGlowFX, m_Caster.Position, Vector3.zero, m_Duration, "Power", m_Duration - 1f);
        glowFX.SetFxColor(mData.m_WeaponFXColoursList);
        glowFX.transform.SetParent(m_Caster.MechVisualReference.SpineBone);
    }

	private void AddWeaponFXGlow()
	{
            // Maps the caster's knight type to a name fragment; an unlisted type leaves the
            // fragment empty.
            string mechName = string.Empty;
            switch( m_Caster.GetKnightType())
            {
                case EKnightType.AaronMech:
                {
                    mechName = "Aaron";
                    break;
                }
                case EKnightType.AxlMech:
                {
                    mechName = "Axl";
                    break;
                }
                case EKnightType.ClayMech:
                {
                    mechName = "Clay";
                    break;
                }
                case EKnightType.LanceMech:
                {
                    mechName = "Lance";
                    break;
                }
                case EKnightType.MacyMech:
                {
                    mechName = "Macy";
                    break;
                }
            }

            for ( int i = 0; i < mData.m_WeaponFXList.Count; ++i)
            {
                // The first weapon FX whose asset name contains the fragment is used; for example,
                // Clay matches any entry whose name contains Clay. With an empty fragment,
                // Contains is true for every name, so the first list entry is used.
                if ( mData.m_WeaponFXList[i].name.Contains( mechName))
                {
                    Transform weaponParent = m_Caster.KnightVisualRef.WeaponBone;

                    // The handle is kept so ManagePhaseDone can return it to the pool.
                    mWeaponFX = FXManager.Instance.PlayFX( mData.m_WeaponFXList[i], weaponParent.position, Vector3.zero, m_Duration, "Power", m_Duration - 1f);
                    FXStartColor colorScript = mWeaponFX.GetComponentInChildren<FXStartColor>();
                    colorScript.SetColor(mData.m_WeaponFXColoursList);
                    // Parenting keeps the world position, then zeroing the local rotation aligns
                    // the FX with the weapon bone.
                    mWeaponFX.transform.SetParent( weaponParent, true);
                    mWeaponFX.transform.localRotation = Quaternion.identity;
                    break;
                }
            }
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        if (mLoopSoundFX)
        {
            // A canceled phase stops the loop with 0, otherwise with 1.
            mLoopSoundFX.Stop(aIsPhaseCanceled == true ? 0 : 1);
            mLoopSoundFX = null;
        }

		if(mWeaponFX)
		{
			mWeaponFX.AddToPool();
			mWeaponFX = null;
		}

        if (mSpeedEffect)
        {
            mSpeedEffect.EndEffect();
        }
        if (mAPIncreaseEffect)
        {
            mAPIncreaseEffect.EndEffect();
        }
    }
}
