/*
 * A bomb that Shoot launches on a ballistic arc rising 5 units, with its collider turned on after
 * 0.15 s. A fuse coroutine counts down from m_ExplosionDelay and blinks the material during its
 * last 45%. The first ground contact bounces it once with weaker speed. Any other contact, or the
 * end of the fuse, calls Explode. Explode hits every HitableObject within the radius on the
 * opposing layer, plays the explosion effect and returns the bomb to its pool. Kill pools it and
 * stops the fuse, and Bounce restarts the fuse coroutine without resetting the remaining time.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TailBomb : Projectile
{
	#region ATTRIBUTES

	public GameObject sphere;
	public float m_ExplosionDelay = 4f;
	public float m_ExplostionRadius = 3f;
	/// <summary>
	/// Overwritten with m_ExplosionDelay by each Shoot.
	/// </summary>
	private float mExplosionTimeLeft = 1f;

	private Color mInitialColor;
	private bool mIsRed;
	private float mNextBlink;

	private int mDamage;
	private CharacterController mThrower;
	private bool mHasBounced;
	private Vector3 mInitialBallistic;

	private FireScorpionData m_Data;

	const float BALISTIC_HEIGHT = 5f;

	#endregion

	#region MONOBEHAVIOUR

	public void Shoot(Vector3 aTarget, int aDamage, CharacterController aThrower, FireScorpionData aData)
	{
		GetComponent<TrajectoryPrediction>().Init(string.Empty, true);
		mThrower = aThrower;
		mDamage = aDamage;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		mHasBounced = false;
		m_Data = aData;

		// Launch velocity for the arc toward the aim point.
		mInitialBallistic = BallisticVelolcity(aTarget, transform.position, BALISTIC_HEIGHT);
		GetComponent<Rigidbody>().velocity = mInitialBallistic;
		mExplosionTimeLeft = m_ExplosionDelay;

		GetComponent<Rigidbody>().AddTorque(new Vector3(Random.Range(0f,100f), Random.Range(0f,100f), Random.Range(0f,100f)));

		// Layer management.
		if (aThrower != null) {
			// Layer setup depends on the thrower's side and is skipped without a thrower.
			InitLayerMask (aThrower.IsAlly());
		}

		// The coroutines are started by name so Kill and Bounce can stop WaitAndExplode by name.
		StartCoroutine("WaitAndActivateCollider");
		StartCoroutine("WaitAndExplode");
	}

	/// <summary>
	/// calculate initial velocity for a bolistic trajectory.
	/// </summary>
	/// <returns>velocity needed</returns>
	/// <param name="aTarget">A target.</param>
	/// <param name="aFrom">A from.</param>
	/// <param name="aMaxHeight">A max height.</param>
	private Vector3 BallisticVelolcity(Vector3 aTarget, Vector3 aFrom, float aMaxHeight)
	{
		// The arc assumes landing at the launch height. With gravity 9.81 and height 5: vertical
		// speed is sqrt(98.1) ≈ 9.90, flight time is 2.02 s, and a 7-unit horizontal distance
		// gives about 3.47 units/s.
		Vector3 lDirection = aTarget - aFrom; // get target direction
		lDirection.y = 0; // retieve y
		float lDistance = lDirection.magnitude;  // get xz distance to target.

		Vector3 lGravity = Physics.gravity; // get gravity 

		FakeGravity lFakeGravity = GetComponent<FakeGravity>(); 
		if (lFakeGravity != null){
			// A FakeGravity component changes the gravity used here, so the arc matches the
			// gravity it adds.
			lGravity.y += lFakeGravity.Strength;
		}

		float lSy = Mathf.Sqrt(2.0f * lGravity.magnitude * aMaxHeight); // calculate  initial Y speed with : Vy^2 = Vy0^2 + 2*a*d, where Vy = 0 (max height)

		float lTime = (2f * lSy) / lGravity.magnitude; // calculate flying time with : t = (Vfy - V0y)/a, where Vfy = 0 (max height) 

		float lSx = lDistance / lTime; // calculate xz speed with : Vx = Vx0 + a*t, where Vx0 = 0
		Vector3 lResult = lDirection.normalized * lSx; // create result with right direction and speed on xz.
		lResult.y = lSy; // apply Y speed

		return lResult; // return speed
	}

	private IEnumerator WaitAndActivateCollider()
	{
		yield return new WaitForSeconds(0.15f);
		GetComponent<Collider>().enabled = true;
	}

	private IEnumerator WaitAndExplode()
	{
		while (mExplosionTimeLeft > 0f) {
			mExplosionTimeLeft -= Time.deltaTime;
			// With the 4 s default, blinking starts once under 1.8 s remain. Each toggle waits 10%
			// of the time left, for example 0.18 s at 1.8 s, so the blinking speeds up toward the
			// explosion.
			if (mExplosionTimeLeft < m_ExplosionDelay * 0.45f) {
				mNextBlink -= Time.deltaTime;
				if (mNextBlink <= 0) {
					ToggleColor();
					mNextBlink = mExplosionTimeLeft * 0.1f;
				}
			}
			yield return null;
		}
		Explode();
	}

	private void Start()
	{
		mInitialColor = GetComponent<Renderer>().material.color;
	}

	private void Explode()
	{
		// An allied thrower's bomb hits the enemy layer; otherwise it hits the knight layer.
		Collider[] lColliders = Physics.OverlapSphere(transform.position, m_ExplostionRadius, mThrower.IsAlly() ? (int)LayerMaskConstants.ENEMY : (int)LayerMaskConstants.KNIGHT);
		HitData lHitData = new HitData(mDamage, mThrower, null);
		lHitData.HitStrength = EHitStrength.STRONG;

		for (int i = 0; i < lColliders.Length; ++i) {
			HitableObject lHitObject = lColliders[i].GetComponent<HitableObject>();
			if (lHitObject != null) {
				lHitObject.ReceiveHit(lHitData);
			}
		}
		FXManager.Instance.PlayFX(m_Data.m_TailBombExplosion, transform.position, Vector3.zero, 3f);
		// The bomb returns itself to the pool through its own PlayingFX component.
		PlayingFX lFX = GetComponent<PlayingFX>();
		if (lFX != null) {
			lFX.AddToPool();
			lFX = null;
		}
	}

	private void ToggleColor()
	{
		if (mIsRed) {
			GetComponent<Renderer>().material.color = mInitialColor;
		} else {
			Color lColor = mInitialColor;
			// The flash sets red, green and blue to 5 and keeps the original alpha.
			lColor.r = 5f;
			lColor.g = 5f;
			lColor.b = 5f;
			GetComponent<Renderer>().material.color = lColor;
		}
		mIsRed = !mIsRed;
	}

	#endregion

	#region PUBLIC

	public override void OnEnterPool()
	{
		// Resets the blink state, collider and colour so a reused bomb starts unlit and cannot
		// collide before its next Shoot.
		mIsRed = false;
		GetComponent<Collider>().enabled = false;
		GetComponent<Renderer>().material.color = mInitialColor;
		base.OnEnterPool();
	}

	public override void OnExitPool()
	{
		base.OnExitPool();
	}

	public override void Kill()
	{
		PlayingFX lFX = GetComponent<PlayingFX>();
		if (lFX != null) {
			lFX.AddToPool();
			lFX = null;
		}
		// Stopping the fuse keeps a killed bomb from exploding later.
		StopCoroutine("WaitAndExplode");
	}

	public override void Bounce(Vector3 aDirection)
	{
		base.Bounce(aDirection);
		GetComponent<TrajectoryPrediction>().enabled = false;
		// Restarting the coroutine keeps mExplosionTimeLeft, so the fuse continues from where it
		// was.
		StopCoroutine("WaitAndExplode");
		StartCoroutine("WaitAndExplode");
	}

	#endregion

	#region PROTECTED

	protected override void OnHit(Collider aOther)
	{
		// Only the first ground contact bounces; a second ground contact or any other collider
		// explodes the bomb.
		if (!mHasBounced && aOther.gameObject.layer == LayerConstants.GROUND) {
			mHasBounced = true;
			// The collider is off for 0.15 s so the bomb does not hit the ground again at once.
			GetComponent<Collider>().enabled = false;
			StartCoroutine("WaitAndActivateCollider");
			// Relaunches with the launch velocity divided by 1.6. Height scales with the square of
			// vertical speed, so a 5-unit arc rebounds to about 5 / 2.56 ≈ 1.95 units.
			mInitialBallistic /= 1.6f;
			GetComponent<Rigidbody>().velocity = mInitialBallistic;
			GetComponent<Rigidbody>().AddTorque(new Vector3(Random.Range(0f,100f), Random.Range(0f,100f), Random.Range(0f,100f)));

			FXManager.Instance.PlayFX(m_Data.m_TailBombSmallImpact, transform.position, Vector3.zero, 3f);
		} else {
			Explode();
		}
	}

	#endregion
}
