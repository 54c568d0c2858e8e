/*
 * Boss variant of the power activation. It skips the beam, the callout and the invincibility step,
 * and darkens the screen with a tinted fader instead. Its BulletTime is a 0.1 s wait, after which
 * it flags bullet time done and ends the activation if the hit is done.
 */
using UnityEngine;
using System;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class ForbiddenBossPowerActivation : GenericPowerActivation
{
	public override void Init(EPower aPower, CharacterController aCaster, Action aPowerHitCallback, Action aPowerActivatedCallback = null)
	{
		// Set before base.Init runs. DarkenScreen waits this long after starting the fade.
		m_DarkenScreenTime = 0.35f ;
		base.Init(aPower, aCaster, aPowerHitCallback, aPowerActivatedCallback) ;
	}

	protected override IEnumerator BulletTime()
	{
        yield return new WaitForSeconds(0.1f);

		mBulletTimeDone = true ;
		if(mPowerHitDone)
		{
			EndPowerActivation() ;
		}
	}

	protected override void RemoveInvincibilityOnKnight()
	{
	}
	
	protected override void PlaySoundCallout()
	{
	}

	protected override IEnumerator DarkenScreen()
	{
		Coroutine<UIScreen> screenLoader = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.GameFader) ;
		yield return screenLoader.coroutine ;
        // Skipped if the power was canceled while the fader screen was loading.
        if (!mPowerCanceled)
        {
            mFader = screenLoader.Value as ScreenFader;
            mFader.FadeScreen(0.45f, 0.25f);

            // The alpha starts at 0. The raycaster is then turned off so the overlay does not
            // catch UI input.
            mFader.m_Fader.color = new Color(29f / 255f, 0f, 32f / 255f, 0f);

            (mFader.gameObject.GetComponent<UnityEngine.UI.GraphicRaycaster>()).enabled = false;

            yield return new WaitForSeconds(m_DarkenScreenTime);
        }
	}

	protected override void PlayBeamFX()
	{
	}
}
