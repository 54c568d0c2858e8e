/*
 * Drives a saber weapon's look through the weapon state callbacks. It plays sounds on appear and
 * disappear, plays idle between attacks, and plays the attack clip scaled to the attack duration.
 * It also keeps the blade turned toward the target during the attack. Init expects SaberSlashData,
 * since the typed data read by the sound and speed calls comes from there.
 */
using UnityEngine;
using BelmeZa;

public class SaberSlashAnimation : AbstractWeapon {
	private const string SABER_IDLE_ANIMATION = "SaberIdle";
	private const string SABER_ATTACK_ANIMATION = "SaberAttack";

	public Animation m_Anim;
	public GameObject m_Saber;
	public GameObject m_WeaponTrail;

	private SaberSlashData m_TypedData;

	/*************************
	 *	PUBLIC FUNCTIONS
	 *************************/ 

	// Overriden from AbstractWeapon
	public override void Init(AbstractWeaponData aWeaponData, GameObject aFollowingTarget) {
		// The saber and trail stay hidden while the base class initializes, and are shown
		// afterwards.
		m_Saber.SetActive(false);
		m_WeaponTrail.SetActive(false);
		
		m_TypedData = aWeaponData as SaberSlashData;
		
		base.Init (aWeaponData, aFollowingTarget);
		
		m_Saber.SetActive(true);
		m_WeaponTrail.SetActive(true);
	}

	// Overriden from AbstractWeapon
	public override void ManagePowerDone (bool aIsPowerCanceled) {
		base.ManagePowerDone (aIsPowerCanceled);
	}
				
	/*************************
	 *	WEAPON STATE CHANGE
	 *************************/ 
	// From AbstractWeapon
	protected override void OnEnterWeaponAppear() {
		base.OnEnterWeaponAppear ();

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_AppearSFXLinkage, gameObject.transform.position);
	}
	
	protected override void OnExitWeaponAppear() {
		m_Anim.Play(SABER_IDLE_ANIMATION);
	}
	
	protected override void OnEnterWeaponRotation() {
		base.OnEnterWeaponRotation ();
		
		transform.eulerAngles = Vector3.zero;
	}
	
	// From AbstractWeapon
	protected override void OnEnterWeaponAttack() {
		base.OnEnterWeaponAttack ();
		
		// Speed is the inverse of the duration, so a one-second clip spans the attack. For
		// example, 0.5 seconds gives a speed of 2.
		m_Anim[SABER_ATTACK_ANIMATION].speed = 1.0f / m_TypedData.m_AttackDuration;
		m_Anim.Play(SABER_ATTACK_ANIMATION);
	}
	
	protected override void OnUpdateWeaponAttack() {
		base.OnUpdateWeaponAttack();
		
		// Fraction of the attack elapsed, capped at 1.
		float animationFactor = m_AttackTime / m_WeaponData.m_AttackDuration;
		animationFactor = (animationFactor>1.0f) ? 1.0f : animationFactor;
		
		// Point saber towards target unless the animation has nearly ended
		if ( animationFactor < 1.0f ) {
			// Uses the target's X and Z with the saber's own height, so LookAt turns it only
			// around the vertical axis.
			Vector3 targetPos = new Vector3(m_AttackTarget.transform.position.x, transform.position.y, m_AttackTarget.transform.position.z);
			transform.LookAt( targetPos, Vector3.up );
		}
	}
	
	protected override void OnExitWeaponAttack() {
		// The rotation is reset so the next state starts unrotated.
		transform.eulerAngles = Vector3.zero;
		m_Anim.Play(SABER_IDLE_ANIMATION);
	}
	
	protected override void OnEnterWeaponDisappear() {
		base.OnEnterWeaponDisappear ();
		m_WeaponTrail.SetActive(false);

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_DisappearSFXLinkage, gameObject.transform.position);
	}
}
