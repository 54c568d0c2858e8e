/*
 * Runs one power activation for a caster. Init sets flags and callbacks, subscribes to pause and
 * resume, and sets up a focus camera that draws only layer 11 over the main camera. It then moves
 * the caster onto the focus layer and starts DarkenScreen, which fades the screen and fires
 * StartPower. OnPowerActivate, WaitAndHit, DoHit, FadeOut and BulletTime continue the chain
 * through coroutines and animator triggers. OnPowerHit and BulletTime each set a flag, and
 * whichever finishes second calls EndPowerActivation. EndPowerActivation undoes the subscriptions,
 * camera, layers and FX, sets mPowerCanceled so pending steps do nothing, and destroys this
 * component.
 */
using UnityEngine;
using System.Collections;
using System;


public class PowerActivation : MonoBehaviour {

	public float m_KnockbackForce = 20.0f;
	private PowerOutro mPowerOutro;

	private Action mPowerHitCallback;
	private Action mPowerActivatedCallback;
	private Animator mAnimator;
	private KnightController mCaster;
	private EPower mPower;
	private PlayingFX mPowerBeam;
	private PlayingFX mShieldPowerBeam;
	private Camera mPowerFocusCam;
	/// <summary>
	/// Set only in EndPowerActivation. Each coroutine step checks it after waiting, so nothing
	/// continues once the sequence has ended.
	/// </summary>
	private bool mPowerCanceled;
	/// <summary>
	/// The sequence ends only after both this flag and mBulletTimeDone are set. The one set last
	/// calls EndPowerActivation.
	/// </summary>
	private bool mPowerHitDone;
	private ScreenFader mFader;
	private bool mBulletTimeDone;

	public event System.Action OnPowerActivationDone;

	/// <summary>
	/// Must run before anything else. Clearing a pending PowerCanceled trigger keeps a stale cancel
	/// from reaching the animator at the start of this run.
	/// </summary>
	public void Init(EPower aPower, KnightController aCaster, System.Action aPowerHitCallback, System.Action aPowerActivatedCallback = null){
		mBulletTimeDone = false;
		mPowerHitDone = false;
		mPowerCanceled = false;
		mFader = null;
		mPower = aPower;
		mPowerOutro = PowerUtil.GetPowerData(aPower).SpecificData.Outro;
		mPowerHitCallback = aPowerHitCallback;
		mPowerActivatedCallback = aPowerActivatedCallback;
		mAnimator = GetComponent<Animator>();
		mAnimator.ResetTrigger("PowerCanceled");
		mCaster = aCaster;
		BelmeZa.MonoSingleton<CombatManager>.Instance.GamePaused += OnGamePaused;
		BelmeZa.MonoSingleton<CombatManager>.Instance.GameResumed += OnGameResumed;
		mPowerFocusCam = BelmeZa.MonoSingleton<CombatManager>.Instance.m_PowerFocusCam.GetComponent<Camera>();
		mPowerFocusCam.gameObject.SetActive(true);
		// After CopyFrom, the mask, clear flags and depth are overridden so this camera draws only
		// layer 11 on top of the main camera's image. The final depth is 15, which replaces the
		// earlier 0.
		mPowerFocusCam.CopyFrom(Camera.main);
		mPowerFocusCam.cullingMask = 1 << 11;
		mPowerFocusCam.depth = 0;
		// Parenting to the main camera makes the focus camera follow its movement.
		mPowerFocusCam.transform.parent = Camera.main.transform;
		mPowerFocusCam.clearFlags = CameraClearFlags.Depth;
		mPowerFocusCam.depth = 15;
		SetLayers(LayerConstants.COMBAT_FOCUS);
		StartCoroutine("DarkenScreen");
	}

	/// <summary>
	/// While paused, the caster drops to the knight layer (see SetLayers) and leaves the focus
	/// camera's view. Resume puts it back.
	/// </summary>
	void OnGamePaused(){
		SetLayers(LayerConstants.DEFAULT);
	}
	void OnGameResumed(){
		SetLayers(LayerConstants.COMBAT_FOCUS);
	}

	//Given the game object we want to change the layer and the index of the layer we want to set it to will set it to that layer for this GameObject and all of its children.
	//go - GameObject - Parent of the object, the layer and all of its children will become this layer. 
	//layerNumber - Int - The index of the layer to set it to.
	void SetLayerRecursively(GameObject go, int layerNumber) {
	        // Passing true includes inactive children, and the root's own Transform is in the
	        // results too.
	        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true)) {
			trans.gameObject.layer = layerNumber;
	        }
	}

	IEnumerator DarkenScreen(){
		var screenLoader = BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.GameFader);
		yield return screenLoader.coroutine;
		if( !mPowerCanceled ){
			mFader = screenLoader.Value as ScreenFader;
			// The 0.25 s wait matches FadeScreen's second argument, so StartPower fires only after
			// that time has passed and if the power was not cancelled meanwhile.
			mFader.FadeScreen(0.85f, 0.25f);
			yield return new WaitForSeconds(0.25f);
			if( !mPowerCanceled ){
				mAnimator.SetTrigger("StartPower");
			}
		}
	}
	
	protected virtual IEnumerator OnPowerActivate(){
			if (mPowerCanceled) {
				yield break;
			}
			//shield effect
			Transform shieldTransform = mCaster.GetShieldBone();
			mShieldPowerBeam = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(EFX.SHIELD_RAISED_IDLE, shieldTransform.position, Vector3.forward, 0, "CombatGeneric");
			SetLayerRecursively(mShieldPowerBeam.gameObject, LayerConstants.COMBAT_FOCUS);

			BelmeZa.MonoSingleton<GameAudioManager>.Instance.PlayPowerCalloutSound(mPower);
	
			// Holds here, checking once per frame, while the combat manager reports a pause.
			while (BelmeZa.MonoSingleton<CombatManager>.Instance.IsGamePaused())
			{
				yield return null;
			}
			BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(mCaster.GetKnightType().ToString()+"_PowerActivation_SFX", this.transform);
			Vector3 fxPos = mCaster.GetShieldBone().position;
			// The beam spawns 20 units above the shield bone and points downward.
			fxPos.y += 20;
			mPowerBeam = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(EFX.POWER_ACTIVATE_BEAM, fxPos, -Vector3.up, 5, "CombatGeneric");
			SetLayers(LayerConstants.COMBAT_FOCUS);
			StartCoroutine("WaitAndHit");
	}

	/// <summary>
	/// Waits one frame plus 0.25 s. Unless cancelled, it then runs the optional activated callback
	/// and DoHit.
	/// </summary>
	protected virtual IEnumerator WaitAndHit(){
		yield return null;
		yield return new WaitForSeconds(.25f);
		if ( !mPowerCanceled){ 
			if( mPowerActivatedCallback != null)
				mPowerActivatedCallback();
			DoHit();
		}
	}
	
	/// <summary>
	/// Lets outside code run DoHit directly. It does nothing after cancellation.
	/// </summary>
	public virtual void ContinuePowerSequence(){
		if (mPowerCanceled) {
			return;
		}
		DoHit();
	}
	/// <summary>
	/// Starts FadeOut, shows the power on the shield and picks an animator trigger from the outro.
	/// An outro other than these four sets no trigger.
	/// </summary>
	protected virtual void DoHit(){
		StartCoroutine("FadeOut");
		mCaster.ShowPowerOnShield(mPower);
		if (mPowerOutro == PowerOutro.GROUND_STRIKE) {
			mAnimator.SetTrigger("PowerGroundPound");
		} else if (mPowerOutro == PowerOutro.WEAPON_UPWARD) {
			mAnimator.SetTrigger("PowerSwordRaise");
		} else if (mPowerOutro == PowerOutro.SHIELD_SHOOT) {
			mAnimator.SetTrigger("PowerShieldShoot");
		} else if (mPowerOutro == PowerOutro.DRAGON_STRIKE) {
			mAnimator.SetTrigger("PowerDragonStrike");
		}
	}

	/// <summary>
	/// 0.1 s after the hit, starts BulletTime and fades the screen back to 0 over 0.5 s.
	/// </summary>
	IEnumerator FadeOut(){
		yield return new WaitForSeconds(.1f);
        if (!mPowerCanceled) {
			StartCoroutine("BulletTime");
			mFader.FadeScreen(0, .5f);
		}
	}

	/// <summary>
	/// Another 0.1 s later, marks bullet time done. If OnPowerHit has already run, ends the
	/// activation here; otherwise OnPowerHit will.
	/// </summary>
	IEnumerator  BulletTime(){
		yield return new WaitForSeconds(.1f);
		mBulletTimeDone = true;
		if( mPowerHitDone ){
			EndPowerActivation();
		}
	}

	/// <summary>
	/// The power beam takes the layer as given. The knight's five parts take it too, except that
	/// DEFAULT becomes KNIGHT. The shield FX is layered separately in OnPowerActivate.
	/// </summary>
	void SetLayers(int aLayer){
		if (mPowerBeam != null) {
			SetLayerRecursively(mPowerBeam.gameObject, aLayer);
		}
        if (aLayer == LayerConstants.DEFAULT) {
	           aLayer = LayerConstants.KNIGHT;
	    }
		if (mCaster == null) {
	           return;
	    }
		KnightVisualReference knightRef = mCaster.KnightVisualRef;
		if (knightRef != null) {
			knightRef.m_BasePart.gameObject.layer = aLayer;
			knightRef.m_HelmetPart.gameObject.layer = aLayer;
	        knightRef.m_ChestPart.gameObject.layer = aLayer;
	        knightRef.m_WeaponPart.gameObject.layer = aLayer;
	        knightRef.m_ShieldPart.gameObject.layer = aLayer;
		}
	}

	/// <summary>
	/// mPowerHitCallback must not be null here. Clears the caster's invincibility and immunity,
	/// then reports success to PowerActivationManager.
	/// </summary>
	protected virtual void OnPowerHit(){
		if( !mPowerCanceled ){
			mPowerHitDone = true; 
			mCaster.IsInvincible = false;
			mCaster.IsImmuneToStatusEffect = false;
			mCaster.IsImmuneToCrowdControl = false;
			mPowerHitCallback();
			BelmeZa.MonoSingleton<PowerActivationManager>.Instance.ActivationPowerDone(mPower, true);
			if( mBulletTimeDone ){
				EndPowerActivation();
			}
		}
	}

	/// <summary>
	/// Also usable as an external cancel. Setting the flag and stopping coroutines first keeps
	/// pending steps from running. If no hit landed, it reports failure and ends the power. Only
	/// this component is destroyed, not its GameObject.
	/// </summary>
	public void EndPowerActivation(){
		BelmeZa.MonoSingleton<CombatManager>.Instance.GamePaused -= OnGamePaused;
		BelmeZa.MonoSingleton<CombatManager>.Instance.GameResumed -= OnGameResumed;
		mPowerCanceled = true;
		StopAllCoroutines();
		mAnimator.ResetTrigger("StartPower");
		mAnimator.ResetTrigger("PowerShieldShoot");
		mAnimator.ResetTrigger("PowerSwordRaise");
		mAnimator.ResetTrigger("PowerGroundPound");
		mAnimator.SetTrigger("PowerCanceled");
		if( !mPowerHitDone ){
			BelmeZa.MonoSingleton<PowerActivationManager>.Instance.ActivationPowerDone(mPower, false);
			BelmeZa.MonoSingleton<PowerActivationManager>.Instance.EndPower();
		}
		if( OnPowerActivationDone != null ){
			OnPowerActivationDone();
		}
		if( mFader != null ){
			BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.GameFader);
			mFader = null;
		}
		// Returns the focus camera under CombatManager before deactivating it, so it is no longer
		// tied to the main camera.
		mPowerFocusCam.transform.SetParent( BelmeZa.MonoSingleton<CombatManager>.Instance.transform );
		mPowerFocusCam.gameObject.SetActive(false);
		SetLayers(LayerConstants.DEFAULT);
		mPowerBeam = null;
		if( mShieldPowerBeam != null ){
			mShieldPowerBeam.AddToPool();
			mShieldPowerBeam = null;
		}
		Destroy(this);
	}

	/// <summary>
	/// Re-parents the camera again here, for the case where this component is destroyed without
	/// EndPowerActivation.
	/// </summary>
	void OnDestroy(){
		mPowerFocusCam.transform.SetParent( BelmeZa.MonoSingleton<CombatManager>.Instance.transform );
	}
}
