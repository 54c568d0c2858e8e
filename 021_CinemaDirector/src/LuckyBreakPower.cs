/*
 * Makes enemies yield more memory bits while the power lasts, and adds visuals to the caster and
 * its weapon. Cast must run first, because it loads the typed data. UnleashPower plays the sounds,
 * attaches the icon, casting and knight-specific weapon FX, adds a melee-hit visual modifier and
 * hooks the caster's hit event. Two frames later it creates a TargetHelper, which Update then
 * ticks each frame; through its callbacks, each added enemy gets a LootMemoryBitModifier and is
 * tracked in m_EnemyList. ManagePowerDone unhooks everything, stops the loop sound and ends every
 * status effect this power added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class LuckyBreakPower : Power
{
    private LuckyBreakData m_TypedPowerData;
    private MeleeHitVisualModifier m_MeleeHitVisualModifier;
    
    private TargetHelper m_TargetHelper;
    /// <summary>
    /// Enemies that currently carry this power's loot modifier; ManagePowerDone ends the modifier
    /// on each.
    /// </summary>
    private List<CharacterController> m_EnemyList;
    
    private AudioObject m_LoopSfx;

    /// <summary>
    /// This is called by powerInterpreter when a caster cast this power
    /// </summary>
    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as LuckyBreakData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    /// <summary>
    /// This method will be called after the casting animation
    /// This will play the casting visual effect and should add damage effect to the weapon(s)
    /// </summary>
    public override void UnleashPower()
    {
        base.UnleashPower();
        m_EnemyList = new List<CharacterController>();

        /*Play Enchant SFX*/
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);
                
        AddIconFx();
        AddCastingFx();
        AddWeapon2x();
        MeleeHitVisualModifier();

        // Kept so that ManagePowerDone can stop it; the completion callback drops the reference
        // once the sound ends by itself.
        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LoopSfx);
        if (m_LoopSfx != null)
        {
            m_LoopSfx.SetPlayingCompleteCallback( /*Mark as played*/
                (IAudioObject aAudioObject) =>
                {
                    m_LoopSfx = null;
                });
        }

        mCaster.OnHitEnemy += OnHitEnemy;

        // Started by name, so ManagePowerDone can cancel it with StopCoroutine("WaitOneFrame")
        // before the helper exists.
        StartCoroutine("WaitOneFrame"); /*Because we don't recoltinue the marks in the same frame or in the next one*/
    }

    private void OnHitEnemy(GameObject a_Enemy, HitData a_HitData)
    {
        var c = a_Enemy.gameObject.GetComponent<CharacterController>();
        // The sound plays only when the hit left the enemy at zero HP or below.
        if (c.HP <= 0)
        {
            MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_HitSfx);
        }
    }

    private void Update()
    {
        // Nothing to update until WaitOneFrame has created the helper.
        if (m_TargetHelper == null) { return; }

        m_TargetHelper.UpdateTargets();
    }

    private IEnumerator WaitOneFrame()
    {
        YieldInstruction toReturn = new WaitForEndOfFrame();

        // Each WaitForEndOfFrame yield ends one frame, so the helper is created at the end of the
        // second frame after unleash.
        yield return toReturn; /*Waiting is not enough, we need to wait one more frame*/
        yield return toReturn;

        CreateTargetHelper();
    }

    private void CreateTargetHelper()
    {
        m_TargetHelper = new TargetHelper
        {
            OnCharacterAdded = OnCharacterAdded,
            OnCharacterRemoved = OnCharacterRemoved,
            RefreshTargetRule = RefreshTargetRule
        };
    }

    private void DeleteTargetHelper()
    {
        if (m_TargetHelper != null)
        {
            // The delegates are detached before ClearTargets, so any callback it might raise no
            // longer reaches this power.
            m_TargetHelper.OnCharacterAdded = null;
            m_TargetHelper.OnCharacterRemoved = null;
            m_TargetHelper.RefreshTargetRule = null;

            m_TargetHelper.ClearTargets(); 

            m_TargetHelper = null;
        }
    }

    private void OnCharacterAdded(CharacterController aCharacter)
    {
        // The death hook is what plays the death FX for enemies that die while tracked.
        aCharacter.DeathReached += OnEnemyDeath;

        AddLootMemoryBitModifier(aCharacter);

        m_EnemyList.Add(aCharacter);
    }

    private void OnCharacterRemoved(CharacterController aCharacter)
    {
        m_EnemyList.Remove(aCharacter);
        aCharacter.DeathReached -= OnEnemyDeath;
    }

    private void OnEnemyDeath(CharacterController aCharacter)
    {
        aCharacter.DeathReached -= OnEnemyDeath;

        // The death FX lasts 2 s and uses the impact color list.
        PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_DeathFX, aCharacter.Position, Vector3.zero, 2.0f);
        fx.SetFxColor(m_TypedPowerData.m_ImpactFxColorList);
    }

    private List<CharacterController> RefreshTargetRule()
    {
        // Every targetable enemy counts as a target for the helper.
        return CombatEnemyUtil.GetTargetableEnemyList();
    }

    private void AddIconFx()
    {
        PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_IconFx, mCaster.VisualTransform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        fx.SetParent(mCaster.VisualTransform);
    }

    private void AddCastingFx()
    {
        PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_CastingFx, mCaster.VisualTransform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        fx.SetParent(mCaster.VisualTransform);
        fx.SetFxColor(m_TypedPowerData.m_CastingFxColorList);
    }

    private void AddWeapon2x()
    {
        EKnightType knightType = mCaster.GetKnightType();

        // Scans for the first entry matching the caster's knight type; with no match, no weapon FX
        // is added.
        LuckyBreakData.FxByKnight[] fxByKnightArray = m_TypedPowerData.m_FxByKnightArray;
        for (int cpt = 0; cpt < fxByKnightArray.Length; ++cpt)
        {
            if (fxByKnightArray[cpt].m_KnightType == knightType)
            {
                Transform weapTransform = mCaster.KnightVisualRef.WeaponBone.transform;

                /*Creating Fx*/
                PlayingFX fx = PlayPowerFX(fxByKnightArray[cpt].m_Fx, weapTransform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
                
                // Writes into the trail's existing color array in place, overwriting its colors
                // with the configured ones.
                Color[] colorArray = fx.gameObject.GetComponent<FXReference>().ChildFx.GetComponent<MeleeWeaponTrail>()._colors;
                for (int cptInner = 0; cptInner < colorArray.Length; cptInner++)
                {
                    colorArray[cptInner] = fxByKnightArray[cpt].m_MeleeWeaponTrailColorArray[cptInner];
                }

                fx.SetParent(weapTransform);
                fx.SetFxColor(fxByKnightArray[cpt].m_FxColorList);
                // After parenting, the local position and rotation are reset so the FX sits
                // exactly on the weapon bone.
                fx.transform.localPosition = Vector3.zero;
                fx.transform.localRotation = Quaternion.identity;

                break; 
            }
        }
    }

    private void AddLootMemoryBitModifier(CharacterController a_Enemy)
    {
        /* Get the controller or remove the controller and create another one */
        LootMemoryBitModifier controller = a_Enemy.GetComponent<LootMemoryBitModifier>();
        // Any existing LootMemoryBitModifier is ended, whoever applied it, so only this power's
        // modifier remains.
        if (controller != null)
        {
            // remove old loot modifier effect
            controller.EndEffect();
        }

        /* Since we have removed any loot modifier controller we can just create a new one */
        controller = a_Enemy.AddStatusEffect<LootMemoryBitModifier>(mPowerData.PowerColor, true);
        if (controller != null)
        {
            LootMemoryBitModifierData lootMemoryBitModifierData = new LootMemoryBitModifierData
            {
                m_MemoryBitChanceModifier = m_TypedPowerData.m_MemoryBitChanceModifier,
				m_IsChanceSetDirectly = true,
                m_MemoryBitDropRateModifier = GetEffect(m_TypedPowerData.m_MemoryBitDropRateModifier),
                m_StatusEffectFX = m_TypedPowerData.m_TrailFx,
                m_PowerColor = mPowerData.PowerColor,
                m_PowerElement = mPowerData.m_PowerElement,
                m_Duration = GetDuration(),
                m_StatusClass = typeof(LootMemoryBitModifier)
            };

            if (controller != null)
            {
                controller.Init(lootMemoryBitModifierData);
            }
        }
    }

	private void MeleeHitVisualModifier()
	{
        MeleeHitVisualModifierEffectData meleeHitVisualModifierEffectData = new MeleeHitVisualModifierEffectData
        {
            m_Duration = GetDuration(),
            m_Caster = mCaster,
            VisualFX = m_TypedPowerData.m_ImpactFx,
			m_FXColorList = m_TypedPowerData.m_ImpactFxColorList,
            PoolName = "Power",
            m_StatusClass = typeof(MeleeHitVisualModifier)
        };

		// Applied to the caster, so the caster's melee hits show the impact FX in the impact
		// colors for the power's duration.
		m_MeleeHitVisualModifier = mCaster.AddStatusEffect<MeleeHitVisualModifier>(mPowerData.PowerColor, true);
		if (m_MeleeHitVisualModifier != null)
		{
			m_MeleeHitVisualModifier.Init(meleeHitVisualModifierEffectData);
		}
	}


	protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Prevents the helper from being created after the power has already ended.
        StopCoroutine("WaitOneFrame");

        if (mCaster != null)
        {
            mCaster.OnHitEnemy -= OnHitEnemy;
        }

        // A canceled power stops the loop at once; a normal end fades it out over
        // m_LoopSfxFadeOut.
        if (a_IsPowerCanceled)
		{
			if (m_LoopSfx != null)
			{
                m_LoopSfx.Stop();
			}
		}
		else
		{
			if (m_LoopSfx != null)
			{
                m_LoopSfx.Stop(m_TypedPowerData.m_LoopSfxFadeOut);
			}
		}
        
		if (m_EnemyList != null)
        {
            int cter, in_Count = m_EnemyList.Count;
            LootMemoryBitModifier controller;
            for (cter = 0; cter < in_Count; cter++)
            {
                // Ends the modifier on each tracked enemy; enemies no longer in the list are not
                // touched.
                controller = m_EnemyList[cter].GetComponent<LootMemoryBitModifier>();
                if (controller != null)
                {
                    controller.EndEffect();
                }
            }

            m_EnemyList.Clear();
        }
        
        DeleteTargetHelper();

		if (m_MeleeHitVisualModifier != null)
		{
			m_MeleeHitVisualModifier.EndEffect();
		}
	}
}
