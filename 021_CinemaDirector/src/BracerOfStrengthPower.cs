/*
 * Runs a timed strength buff on the caster. Cast hands UnleashPower to the caster as a callback.
 * UnleashPower puts a damage-dealt modifier on the caster, starts the visual and sound coroutine,
 * and subscribes to the caster's enemy-hit event. From then on, every enemy hit can push the enemy
 * back and plays impact feedback. ManagePowerDone undoes the subscription and the weapon effect,
 * and stops the loop sound if it is still playing.
 */
using System;
using System.Collections;
using BelmeZa;
using UnityEngine;

public class BracerOfStrengthPower : Power
{
    private BracerOfStrengthData mData;
    private AudioObject mLoopSound;
    private float mEffectDuration;

    public override void Cast()
    {
        // The cast result is null when SpecificData is another type, and every later step reads
        // mData.
        mData = mPowerData.SpecificData as BracerOfStrengthData;
        // The caster decides when UnleashPower runs, so mData is set before any effect starts.
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // The result is cached because the modifier, the coroutine and the weapon effect all reuse
        // the same duration.
        mEffectDuration = GetDuration();
        DamageDealtModifierEffectData modifierData = new DamageDealtModifierEffectData();
        modifierData.DamageMultiplier = mData.m_APIncreasePercent;
        modifierData.m_Caster = mCaster;
        modifierData.m_Duration = mEffectDuration;
        modifierData.m_FlatDamage = mData.m_FlatBaseDamage;
        modifierData.m_PowerColor = mPowerData.PowerColor;
        modifierData.m_StatusClass = typeof(DamageDealtModifier);
        modifierData.m_PowerElement = mPowerData.m_PowerElement;
        mCaster.AddStatusEffect<DamageDealtModifier>(mPowerData.PowerColor, true).Init(modifierData);
        StartCoroutine("InitiateAllVFXs");
        // This subscription is removed in ManagePowerDone; without that, hits would keep causing
        // knockback after the power ends.
        mCaster.OnHitEnemy += OnHitEnemy;
    }

    void OnHitEnemy(GameObject aHitObj, HitData ignoreThis)
    {
        // The cast gives null for controllers that are not enemies, so those hits are ignored.
        EnemyController charController = aHitObj.GetComponent<CharacterController>() as EnemyController;
        if (charController)
        {
            // Bosses and elites still get the sound and the impact effect, but they are never
            // pushed.
            if (!charController.IsBoss && !charController.IsElite)
            {
                // The direction runs from the caster to the enemy, so the enemy is pushed away
                // from the caster.
                charController.KnockBack(charController.Position - mCaster.Position, mData.m_KnockbackStrength);
            }
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(mData.m_HitSFX, charController.Position, 0, 500);
            PlayingFX fx = PlayPowerFX(mData.m_ImpactFX, charController.Position, Vector3.zero, 2, -1, false);
            fx.SetFxColor(mData.mFXColours);
        }
    }

    private IEnumerator InitiateAllVFXs()
    {
        PlayingFX castFX = PlayPowerFX(mData.m_CastFX, mCaster.Position, Vector3.zero,
                                    mEffectDuration + mData.m_WaitingTimeFadeParticules, mEffectDuration, false);
        castFX.SetFxColor(mData.mFXColours);
        // Parenting to the caster's visual keeps the cast effect on the character while it moves.
        castFX.transform.SetParent(mCaster.VisualReference.m_VisualParent);
        // The appear sound, the bracer effect and the weapon effect start half a second after the
        // cast effect.
        yield return new WaitForSeconds(0.5f);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(mData.m_AppearSFX);
        PlayingFX bracersFX = PlayPowerFX(mData.m_BracerFX, mCaster.Position, Vector3.zero,
                                                mEffectDuration + mData.m_WaitingTimeFadeParticules, mEffectDuration, false);
        // This relies on the bracer prefab carrying a SimpleFollow component, which makes it track
        // the caster.
        bracersFX.GetComponent<SimpleFollow>().m_Target = mCaster.transform;
        mLoopSound = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mData.m_LoopSFX, mCaster.transform);
        if (mLoopSound)
        {
            // Clearing the field when the sound finishes keeps ManagePowerDone from stopping a
            // sound that has already ended.
            mLoopSound.SetPlayingCompleteCallback((audioObj) =>
            { mLoopSound = null; });
        }
        PlayingFX weaponFX = GetKnightWeaponFX();
        if (weaponFX)
        {
            mCaster.AddWeaponFX(weaponFX);
        }
    }

    PlayingFX GetKnightWeaponFX()
    {
        PlayingFX weaponFX = null;
        string knightWeapon = string.Empty;

        switch (mCaster.GetKnightType())
        {
            case EKnightType.Aaron:
                knightWeapon = "Aaron";
                break;
            case EKnightType.Axl:
                knightWeapon = "Axl";
                break;
            case EKnightType.Clay:
                knightWeapon = "Clay";
                break;
            case EKnightType.Lance:
                knightWeapon = "Lance";
                break;
            case EKnightType.Macy:
                knightWeapon = "Macy";
                break;
        }

        // The first weapon effect whose asset name contains the knight's name is used. If none
        // match, the method returns null and no weapon effect is added.
        for (int i = 0; i < mData.m_WeaponFX.Count; i++)
        {
            if (mData.m_WeaponFX[i].name.Contains(knightWeapon))
            {
                Transform weaponBone = mCaster.KnightVisualRef.WeaponBone;
                weaponFX = PlayPowerFX(mData.m_WeaponFX[i], weaponBone.position, 
                    Vector3.zero, mEffectDuration + mData.m_WaitingTimeFadeParticules, 
                    mEffectDuration, false);
                break;
            }
        }

        return weaponFX;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (mCaster != null)
        {
            mCaster.OnHitEnemy -= OnHitEnemy;
            mCaster.RemoveWeaponFX();
        }
        if (mLoopSound)
        {
            // Passes 0 when the power was canceled and 1 when it ended normally.
            mLoopSound.Stop(a_IsPowerCanceled ? 0 : 1);
        }
    }
}
