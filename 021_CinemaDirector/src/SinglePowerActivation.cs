/*
 * Knight-specific activation. It listens for cancels from PowerActivationManager and darkens the
 * screen through the fader screen. DoHit fires the animator trigger that matches the power's
 * outro. The run ends when both the hit and a 0.1 s bullet time are done.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class SinglePowerActivation : GenericPowerActivation 
{
	protected PowerOutro mPowerOutro;

    public override void Init(EPower aPower, CharacterController aCaster, System.Action aPowerHitCallback, System.Action aPowerActivatedCallback = null)
	{
		base.Init(aPower, aCaster, aPowerHitCallback, aPowerActivatedCallback);

		// A cancel from the manager sets mPowerCanceled, hides the fader and tears down the focus
		// camera, but does not call EndPowerActivation.
		MonoSingleton<PowerActivationManager>.Instance.PowerCanceled += OnPowerCanceled;
		// Clears any pending PowerCanceled trigger, which EndPowerActivation sets, before the new
		// run starts.
		mAnimator.ResetTrigger("PowerCanceled");

		mPowerOutro = PowerUtil.GetPowerData(aPower).SpecificData.Outro;
	}

	private void OnPowerCanceled(EPower aPower)
	{
		MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
		mPowerCanceled = true;

		UIScreen screen = MonoSingleton<UnityScreenManagerGame>.Instance.GetScreen(EScreen.GameFader);
		if( screen != null )
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.GameFader);
		}

        DisablePowerFocusCam();
	}

	protected override IEnumerator BulletTime()
	{
		yield return new WaitForSeconds(0.1f);
		// Pairs with OnPowerHit: whichever of the two finishes last calls EndPowerActivation.
		mBulletTimeDone = true;
		if(mPowerHitDone)
		{
			EndPowerActivation();
		}
	}

	protected override void RemoveInvincibilityOnKnight()
	{
		m_Caster.IsInvincible = false;
		m_Caster.IsImmuneToStatusEffect = false;
		m_Caster.IsImmuneToCrowdControl = false;
	}

	public override void EndPowerActivation()
	{
		// Every start and outro trigger is reset before PowerCanceled fires, so none of them can
		// still fire after the power ends.
		mAnimator.ResetTrigger("StartPower");
		mAnimator.ResetTrigger("PowerShieldShoot");
		mAnimator.ResetTrigger("PowerSwordRaise");
		mAnimator.ResetTrigger("PowerGroundPound");
		mAnimator.ResetTrigger("PowerDragonStrike");

		mAnimator.SetTrigger("PowerCanceled");
		base.EndPowerActivation();
	}

    protected override void DoHit()
	{
		base.DoHit();
		(m_Caster as KnightController).ShowPowerOnShield(mPower);

		// An outro value with no matching case fires no trigger.
		if (mPowerOutro == PowerOutro.GROUND_STRIKE)
		{
			mAnimator.SetTrigger("PowerGroundPound");
		}
		else if (mPowerOutro == PowerOutro.WEAPON_UPWARD)
		{
			mAnimator.SetTrigger("PowerSwordRaise");
		}
		else if (mPowerOutro == PowerOutro.SHIELD_SHOOT)
		{
			mAnimator.SetTrigger("PowerShieldShoot");
		}
		else if (mPowerOutro == PowerOutro.DRAGON_STRIKE)
		{
			mAnimator.SetTrigger("PowerDragonStrike");
		}
	}

	protected override IEnumerator DarkenScreen()
	{
		// Waits for the fader screen to load; a cancel during loading leaves mFader null, so
		// FadeOut and EndPowerActivation skip it.
		var screenLoader = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.GameFader);
		yield return screenLoader.coroutine;
		
		if(!mPowerCanceled)
		{
			mFader = screenLoader.Value as ScreenFader;
			mFader.FadeScreen(0.85f, 0.25f);
			yield return new WaitForSeconds( m_DarkenScreenTime );
			if(!mPowerCanceled)
			{
				mAnimator.SetTrigger("StartPower");
			}
		}
	}

	protected override void PlayBeamFX()
	{
		Vector3 shieldBonePos = (m_Caster as KnightController).GetShieldBone().position;
		// The beam starts 20 units above the caster's feet, over the shield bone, and plays
		// downward.
		shieldBonePos.y = m_Caster.transform.position.y + 20f;
		mPowerBeam = MonoSingleton<FXManager>.Instance.PlayFX(EFX.POWER_ACTIVATE_BEAM, shieldBonePos, Vector3.down, 5f, "CombatGeneric", -1, false, false );
	}

	protected override void PlaySoundCallout()
	{
		MonoSingleton<GameAudioManager>.Instance.PlayPowerCalloutSound(mPower);
	}

	private void OnDestroy()
	{
		MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
	}
}
