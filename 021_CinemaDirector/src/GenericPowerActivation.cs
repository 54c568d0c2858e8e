/*
 * Runs a staged power activation for a caster. Init hooks pause and resume, sets up the focus
 * camera, moves the caster's visuals to the focus layer and starts DarkenScreen. OnPowerActivate
 * waits for unpause, then plays the callout and beam. WaitAndHit then calls the activated callback
 * and DoHit, whose FadeOut starts BulletTime. OnPowerHit ends the run if bullet time is already
 * done. EndPowerActivation sets mPowerCanceled, which every stage checks, restores camera and
 * layers, and destroys the component one second later.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public abstract class GenericPowerActivation : MonoBehaviour
{
	public float m_KnockbackForce = 20.0f;

	/// <summary>
	/// Seconds WaitAndHit waits, after one frame, before the activated callback and DoHit.
	/// </summary>
	protected float m_DarkenScreenTime = 0.25f;

	private System.Action mPowerHitCallback = null;

	private System.Action mPowerActivatedCallback = null;

	protected PlayingFX mShieldPowerBeam = null;

	public event System.Action OnPowerActivationDone;

	private Camera mPowerFocusCam = null;
	protected ScreenFader mFader = null;

	protected bool mPowerCanceled = false;
	protected EPower mPower;
	protected PlayingFX mPowerBeam;
	/// <summary>
	/// Along with mBulletTimeDone, decides when OnPowerHit ends the activation; EndPowerActivation
	/// reports failure only while this is false.
	/// </summary>
	protected bool mPowerHitDone = false;
	protected bool mBulletTimeDone = false;
	protected CharacterController m_Caster;
	protected Animator mAnimator = null;

	public virtual void Init( EPower aPower, CharacterController aCaster, System.Action aPowerHitCallback, System.Action aPowerActivatedCallback = null )
	{
		// Flags are cleared first so the run starts uncanceled, with neither hit nor bullet time
		// done.
		mBulletTimeDone = false;
		mPowerHitDone = false;
		mPowerCanceled = false;
		mFader = null;

		mPower = aPower;
		mPowerHitCallback = aPowerHitCallback;
		mPowerActivatedCallback = aPowerActivatedCallback;
		MonoSingleton<CombatManager>.Instance.GamePaused += OnGamePaused;
		MonoSingleton<CombatManager>.Instance.GameResumed += OnGameResumed;
		m_Caster = aCaster;
		mAnimator = GetComponent<Animator>();

		// The focus camera copies the main camera, follows it as a child, clears only depth and
		// draws at depth 15, so its culling mask renders on top of the main view.
		mPowerFocusCam = MonoSingleton<CombatManager>.Instance.m_PowerFocusCam.GetComponent<Camera>();
		mPowerFocusCam.gameObject.SetActive(true);
		mPowerFocusCam.CopyFrom(Camera.main);
		mPowerFocusCam.cullingMask = 2048;
		mPowerFocusCam.depth = 0;
		mPowerFocusCam.transform.parent = Camera.main.transform;
		mPowerFocusCam.clearFlags = CameraClearFlags.Depth;
		mPowerFocusCam.depth = 15;

		SetLayers( LayerConstants.COMBAT_FOCUS );
		StartCoroutine("DarkenScreen");

		mAnimator.SetTrigger("StartPower");
	}

	/// <summary>
	/// While paused, the caster's visuals go back to their normal layer; on resume they return to
	/// the focus layer.
	/// </summary>
	private void OnGamePaused()
	{
		SetLayers(LayerConstants.DEFAULT);
	}

	private void OnGameResumed()
	{
		SetLayers(LayerConstants.COMBAT_FOCUS);
	}

	public void SetLayerRecursively(GameObject go, int layerNumber)
	{
		foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
		{
			trans.gameObject.layer = layerNumber;
		}
	}
	
	protected abstract IEnumerator DarkenScreen();

	protected virtual IEnumerator OnPowerActivate()
	{
		if(mPowerCanceled)
			yield break;

		if( m_Caster.IsKnight() )
		{
			Transform shieldBone = ( m_Caster as KnightController ).GetShieldBone();
			mShieldPowerBeam = MonoSingleton<FXManager>.Instance.PlayFX(EFX.SHIELD_RAISED_IDLE, shieldBone.position, Vector3.forward, 0, "CombatGeneric", -1, false, false );
			mShieldPowerBeam.transform.parent = shieldBone;
		}

		PlaySoundCallout();

		// Waits for unpause, so the activation sound, beam and layer switch happen only while the
		// game runs.
		while( MonoSingleton<CombatManager>.Instance.IsGamePaused() )
		{
			yield return null;
		}
		if(m_Caster.IsKnight())
		{
			MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound((m_Caster as KnightController).GetKnightType().ToString() + "_PowerActivation_SFX", transform);
		}
		PlayBeamFX();
		SetLayers( LayerConstants.COMBAT_FOCUS );

		StartCoroutine("WaitAndHit");
	}

	protected virtual IEnumerator WaitAndHit()
	{
		yield return null;
		yield return new WaitForSeconds( m_DarkenScreenTime );
		if(!mPowerCanceled)
		{
			if (mPowerActivatedCallback != null)
			{
				mPowerActivatedCallback();
			}

			DoHit();
		}
	}

	public virtual void ContinuePowerSequence()
	{
		if(mPowerCanceled)
			return;

		DoHit();
	}

	protected virtual void DoHit()
	{
		StartCoroutine("FadeOut");
	}

	private IEnumerator FadeOut()
	{
		// After 0.1 s, bullet time starts and the fader, if DarkenScreen created one, fades back.
		yield return new WaitForSeconds(0.1f);
		if(!mPowerCanceled)
		{
			StartCoroutine("BulletTime");
			if( mFader != null )
			{
				mFader.FadeScreen(0, 0.5f); 
			}
		}
	}

	protected abstract void PlayBeamFX();
	protected virtual void SetLayers(int aLayer)
	{
		if (mPowerBeam != null)
		{
			SetLayerRecursively(mPowerBeam.gameObject, aLayer);
		}

		// DEFAULT is mapped to KNIGHT or ENEMY by caster type; the beam was relayered before this
		// mapping, so it gets DEFAULT itself.
		if (aLayer == LayerConstants.DEFAULT)
		{
			aLayer = (m_Caster != null && m_Caster.IsKnight()) ? LayerConstants.KNIGHT : LayerConstants.ENEMY; 
		}

		if(m_Caster == null)
			return;
		
		System.Collections.Generic.List<Renderer> renders = m_Caster.GetComponent<CharacterVisualReference>().RendererList;
		for (int i = 0; i < renders.Count; i++)
		{
			renders[i].gameObject.layer = aLayer;
		}

		KnightVisualController visualController = m_Caster.GetComponent<KnightVisualController>();
		if(visualController)
			visualController.ChangeGemLayer(aLayer);

	}

	protected virtual void OnPowerHit()
	{
		// On success, reports the power done and ends at once only if bullet time already
		// finished; once canceled, it forces the power done instead.
		if (!mPowerCanceled)
		{
			mPowerHitDone = true;
			if (mPowerHitCallback != null)
			{
				mPowerHitCallback();
			}
			MonoSingleton<PowerActivationManager>.Instance.ActivationPowerDone(mPower, true);
			if(mBulletTimeDone)
			{
				EndPowerActivation();
			}
		}
		else
		{
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPower);
		}
	}
	
	public virtual void EndPowerActivation()
	{
		MonoSingleton<CombatManager>.Instance.GamePaused -= OnGamePaused;
		MonoSingleton<CombatManager>.Instance.GameResumed -= OnGameResumed;
		// Setting mPowerCanceled keeps later OnPowerHit or ContinuePowerSequence calls from
		// advancing the sequence.
		mPowerCanceled = true;
		StopAllCoroutines();

		if(!mPowerHitDone)
		{
			MonoSingleton<PowerActivationManager>.Instance.ActivationPowerDone(mPower, false);
			MonoSingleton<PowerActivationManager>.Instance.EndPower();
		}

		if(OnPowerActivationDone != null)
			OnPowerActivationDone();

		if( mFader != null )
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.GameFader);
			mFader = null;
		}

		mPowerFocusCam.transform.SetParent(MonoSingleton<CombatManager>.Instance.transform);
		mPowerFocusCam.gameObject.SetActive(false);

		SetLayers ( LayerConstants.DEFAULT );
		
		mPowerBeam = null;
		if(mShieldPowerBeam != null)
		{
			mShieldPowerBeam.AddToPool();
			mShieldPowerBeam = null;
		}
		// Started after StopAllCoroutines, so it still runs; one second later it removes
		// invincibility and destroys this component.
		StartCoroutine("WaitAndDestroy");
	}
	protected abstract void PlaySoundCallout();
	protected void DisablePowerFocusCam()
	{
		mPowerFocusCam.transform.SetParent(MonoSingleton<CombatManager>.Instance.transform);
		mPowerFocusCam.gameObject.SetActive(false);

		SetLayers(LayerConstants.DEFAULT);
	}

	private IEnumerator WaitAndDestroy()
	{
		yield return new WaitForSeconds(1);
		RemoveInvincibilityOnKnight();
		Destroy(this);
	}

	protected abstract IEnumerator BulletTime();

	protected abstract void RemoveInvincibilityOnKnight();
	

	private void OnDestroy()
	{
		StopAllCoroutines();
		// Returns the focus camera to CombatManager if the component is destroyed while the camera
		// is still parented to the main camera.
		mPowerFocusCam.transform.SetParent(MonoSingleton<CombatManager>.Instance.transform);
	}
}
