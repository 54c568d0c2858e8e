/*
 * Drives a knight model in a power-selection scene. Awake strips gameplay components from the
 * rigged model. The knight runs off screen by having its Rigidbody pushed every frame, and
 * Animator triggers play the flourish, sword-raise and start-power animations. A dummy component
 * added to the model in Awake forwards OnPowerActivate back here, which re-enters ActivatePower
 * with the stored CurrentPower. mIsRunning and mIsOutside are shared between the travel coroutine
 * and GoInWaitPowerState, which skips its flourish while the knight is running.
 */
using UnityEngine;
using System.Collections;

public class KnightPowerSelectorController : MonoBehaviour
{
	private bool mIsRunning;
	private bool mIsOutside = true;
	
	public Animator CharacterAnimator;
	public Transform ShieldRef;
	public GameObject ClayRigged;
	public Transform ShieldGeoRef;
	public Camera CurrentCamera;

	public Vector3 ExitPosition;
	public Vector3 KnightPosition4_3;
	public Vector3 KnightPosition16_9;
	
	public EPower CurrentPower { get; set;}

	private void Awake()
	{
		// Removes the gameplay controllers and physics body from the rigged model so that only
		// this controller and the dummy drive it.
		Destroy(ClayRigged.GetComponent<KnightController>());
		Destroy(ClayRigged.GetComponent<AIKnightController>());
		Destroy(ClayRigged.GetComponent<Rigidbody>());

		KnightPowerSelectorDummyController dummyController = ClayRigged.AddComponent<KnightPowerSelectorDummyController>();
		dummyController.SetKnightController(this);
	}
	
	
	public void GoInPosition()
	{
	}
	
	public void ExitScreen()
	{
		// Cancels any travel or power coroutine in progress. The new coroutine runs up to its
		// first yield inside StartCoroutine, so it still sees the old mIsOutside. mIsOutside
		// becomes true only afterwards, which also stops the arrival code from triggering the
		// wait-state flourish.
		StopAllCoroutines();
		StartCoroutine( TravelKnightToPosition(ExitPosition) );
		mIsOutside = true;
	}
	
	public void GoInWaitPowerState()
	{
		if(!mIsRunning)
			CharacterAnimator.SetTrigger("Flourish");
	}

	public void ActivatePower(EPower aPowerId)
	{
		if (aPowerId == EPower.NONE)
			return;

		// Picking the power already held continues into the outro: after half a second the shield
		// texture is swapped and a flourish plays. A different power is only stored and fires
		// StartPower.
		if (CurrentPower == aPowerId)
		{
			CurrentPower = aPowerId;
			
			Vector3 pos = ShieldRef.transform.position;
			pos.y += 20;
			
			StartCoroutine( ContinuePowerSequence( PowerUtil.GetPowerData(CurrentPower).SpecificData.Outro ) );
		}
		else
		{
			CurrentPower = aPowerId;
			GoInStartPower();
		}
	}
	
	protected IEnumerator ContinuePowerSequence(PowerOutro aPowerOutro)
	{
		yield return new WaitForSeconds(0.5f);
		
		ApplyShield(CurrentPower);
		CharacterAnimator.SetTrigger("Flourish");
	}

	public void GoInIdleState()
	{
		if (CurrentPower == EPower.NONE)
			CharacterAnimator.SetTrigger("PowerSwordRaise");
	}

	public virtual void OnPowerActivate()
	{
		if (CurrentPower != EPower.NONE)
			ActivatePower(CurrentPower);
	}
	private void GoInStartPower()
	{
		CharacterAnimator.SetTrigger("StartPower");
	}
	private IEnumerator TravelKnightToPosition(Vector3 aTargetPosition)
	{
		// QuitFlourish and its 0.2 s wait happen only when the knight is standing on screen and
		// not already running.
		if (!mIsRunning && !mIsOutside)
		{
			mIsRunning = true;

			CharacterAnimator.SetTrigger("QuitFlourish");

			yield return new WaitForSeconds(0.2f);
		}
		else
		{
			mIsRunning = true;
		}
		
		// Physics are enabled only for the trip and switched back to kinematic on arrival.
		GetComponent<Rigidbody>().isKinematic = false;

		CharacterAnimator.SetBool("IsRunning", true);

		if (aTargetPosition == ExitPosition)
			transform.LookAt(ExitPosition, Vector3.up);
		else
			transform.LookAt(-ExitPosition, Vector3.up);

		// Each frame the velocity is reset and replaced by a fixed-speed step toward the target.
		// With a 0.02 s fixed step, 300 × 0.02 gives 6 units per second. The loop stops within 0.5
		// units of the target.
		do
		{
			Vector3 dir = aTargetPosition - gameObject.transform.position;
			dir.Normalize();
			
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			Vector3 moveForce = dir * (300.0f * Time.fixedDeltaTime);
			GetComponent<Rigidbody>().AddForce(moveForce, ForceMode.VelocityChange);
			
			yield return null;
		}
		while (Vector3.Distance(transform.position, aTargetPosition) > 0.5f);
		
		GetComponent<Rigidbody>().isKinematic = true;
		
		// Turns the knight to face the negative z direction.
		transform.LookAt(new Vector3(transform.position.x, transform.position.y, transform.position.z - 10), Vector3.up);
		
		CharacterAnimator.SetBool("IsRunning", false);

		mIsRunning = false;

		if (CurrentPower == EPower.NONE && !mIsOutside)
			GoInWaitPowerState();
	}

	// Change the shield with power textures
	private void ApplyShield(EPower aPowerToShow)
	{
		Texture2D tex = PowerUtil.GetPowerData(aPowerToShow).PowerShieldTexture.target as Texture2D;
		ShieldGeoRef.GetComponent<Renderer>().materials[1].mainTexture = tex;
	}
}
