using UnityEngine;
using BelmeZa;

/// <summary>
/// Marks where this object's flight will meet the ground by placing a zone effect there and easing
/// it toward each new prediction.
/// </summary>
public class TrajectoryPrediction : MonoBehaviour {

	private PlayingFX mPositionFX;
	private Vector3 mGravity;

	private float mGroundY;
	private float mTimeLeft = 3.0f;
	private int mUpdateDelay = 2;

	public RData m_FXToPlay;
	public bool m_IsAlly = false;
	public bool m_ForceOnGround = false;

	/// <summary>
	/// Gravity is read from the Projectile if there is one, so the marker matches a projectile that
	/// uses its own gravity.
	/// </summary>
	public void  Init(string aGenericPoolOverride = "", bool aWantFX = true)
	{
		Projectile lProjectile = GetComponent<Projectile>();
		if (lProjectile != null)
		{
			mGravity = lProjectile.GetGravity();
		}
		else
		{
			mGravity = Physics.gravity;
		}

		// Reset on every Init so a reused object gets two instant snaps and a fresh three-second
		// prediction window.
		mUpdateDelay = 2;
		mTimeLeft = 3.0f;

		if (aWantFX == true)
		{
			Vector3 lSelfPosition = transform.position;
			// The marker is spawned just above the ground plane; PlotTrajectory moves it to the
			// landing point.
			lSelfPosition.y = 0.1f;

			// A custom effect wins; otherwise enemies show a danger zone and allies a shooting
			// zone.
			if(RData.IsNullOrEmpty(m_FXToPlay) == false)
			{
				mPositionFX = FXManager.Instance.PlayFX(m_FXToPlay, lSelfPosition, Vector3.forward, 0, "CombatSpecific", -1, false, false);
			}
			else if(m_IsAlly == false)
			{
				mPositionFX = FXManager.Instance.PlayFX(EFX.DANGER_ZONE, lSelfPosition, Vector3.forward, 0, aGenericPoolOverride != string.Empty ? aGenericPoolOverride : "CombatGeneric", -1, false, false);
			}
			else
			{
				mPositionFX = FXManager.Instance.PlayFX(EFX.SHOOTING_ZONE, lSelfPosition, Vector3.forward, 0, aGenericPoolOverride != string.Empty? aGenericPoolOverride : "CombatGeneric", -1, false, false);
			}
			mPositionFX.gameObject.SetActive(true);
			// The marker is activated again after 0.1 s so it stays visible once the first
			// predictions have placed it.
			StartCoroutine("DelayVisualPrediction");
		}

		// This first plot runs before mGroundY is read, so it uses the ground height left from the
		// previous Init, or zero.
		PlotTrajectory(0.01f, mTimeLeft);

		mGroundY = GetGroundY();
	}

	System.Collections.IEnumerator DelayVisualPrediction()
	{
		yield return new WaitForSeconds(0.1f);
		mPositionFX.gameObject.SetActive(true);
	}

	/// <summary>
	/// Launch velocity for an arc that peaks at aMaxHeight and lands at aTarget's ground distance,
	/// assuming equal start and end heights.
	/// </summary>
	public Vector3 BallisticVel(Vector3 aTarget, Vector3 aFrom, float aMaxHeight) 
	{
		Vector3 lToTargetPos = aTarget-aFrom;
		lToTargetPos.y = 0;

		float lDistance = lToTargetPos.magnitude;
		
		Vector3 lGravity;

		Projectile lProjectile = GetComponent<Projectile>();
		if (lProjectile != null)
		{
			lGravity = lProjectile.GetGravity();
		}
		else
		{
			lGravity = Physics.gravity;
		}

		//Compute the vertical velocity (y) in order to reach the height aMaxHeight 
		float lVerticalVelocity = Mathf.Sqrt(2 * lGravity.magnitude * aMaxHeight);
		
		//By applying equation d = 1/2 * a * t^2, we have t = sqrt(2*d/a)
		//d being here the double of the height aMaxHeight
		//(we need to add the distance to travel to reach the ground)
		float lTimeNeededToTravel = 2 * lVerticalVelocity / lGravity.magnitude;
		
		//Distance = Speed * Time => Speed = Distance / Time
		float lHorizontalSpeed = lDistance / lTimeNeededToTravel;
		
		//Compute the vector speed
		Vector3 lLaunchVelocity = lToTargetPos.normalized * lHorizontalSpeed;
		lLaunchVelocity.y = lVerticalVelocity;
		
		return lLaunchVelocity;
	}

	/// <summary>
	/// Launch velocity that reaches target in exactly timeToTarget seconds; a zero time divides by
	/// zero.
	/// </summary>
	public Vector3 CalculateBestThrowSpeed(Vector3 origin, Vector3 target, float timeToTarget)
	{
		// calculate vectors
		Vector3 toTarget = target - origin;
		Vector3 toTargetXZ = toTarget;
		toTargetXZ.y = 0;

		// calculate xz and y
		float y = toTarget.y;
		float xz = toTargetXZ.magnitude;

		// calculate starting speeds for xz and y. Physics forumulase deltaX = v0 * t + 1/2 * a * t * t
		// where a is "-gravity" but only on the y plane, and a is 0 in xz plane.
		// so xz = v0xz * t => v0xz = xz / t
		// and y = v0y * t - 1/2 * gravity * t * t => v0y * t = y + 1/2 * gravity * t * t => v0y = y / t + 1/2 * gravity * t
		float t = timeToTarget;
		// This uses Physics.gravity, not the Projectile's gravity, so it can miss when the two
		// differ.
		float v0y = y / t + 0.5f * Physics.gravity.magnitude * t;
		float v0xz = xz / t;

		// create result vector for calculated starting speeds
		Vector3 result = toTargetXZ.normalized;        // get direction of xz but with magnitude 1
		result *= v0xz;                                // set magnitude of xz to v0xz (starting speed in xz plane)
		result.y = v0y;                                // set y to v0y (starting speed of y plane)
		
		return result;
	}

	/// <summary>
	/// Hands the marker back to the pool once, and only while the FX manager still exists.
	/// </summary>
	public void OnDisable()
	{
		StopCoroutine("DelayVisualPrediction");

		if(FXManager.IsInstantiated == true && mPositionFX != null)
		{
			mPositionFX.gameObject.SetActive(true);
			mPositionFX.AddToPool();
			mPositionFX = null;
		}
	}

	/// <summary>
	/// Steps along the flight in timestep increments and keeps the last sample above the ground.
	/// </summary>
	public void PlotTrajectory(float timestep, float maxTime)
	{
		Vector3 start = transform.position; 
		Vector3 velocity = GetComponent<Rigidbody>().velocity; //Initial velocity

		//Initialize the data
		Vector3 finalPos = start;
		
		// The loop ends when t passes maxTime or a sample reaches the ground; finalPos stays at
		// the start if the first sample is already below.
		for (int i = 1; ; i++)
		{
			//Compute the position at time t = i * timestep
			float t = timestep * i;
			if(t > maxTime)
				break;
			
			Vector3 pos = PlotTrajectoryAtTime(start, velocity, t);
			
			//Exit this loop if we are at the ground level
			if (pos.y <= mGroundY)
				break;
			
			finalPos = pos;
		}

		if(m_ForceOnGround == true)
		{
			finalPos = new Vector3(finalPos.x, mGroundY + 0.01f, finalPos.z);
		}

		if(mPositionFX != null)
		{
			mPositionFX.transform.position = Vector3.Lerp(mPositionFX.transform.position, finalPos, 1.0f);
		}

		// The first mUpdateDelay calls snap the marker, and later calls move it 10% of the way
		// toward the new point, which smooths jitter.
		if(mUpdateDelay > 0)
		{
			if(mPositionFX != null)
			{
				mPositionFX.transform.position = Vector3.Lerp(mPositionFX.transform.position, finalPos, 1.0f);
			}
			mUpdateDelay--;
		}
		else
		{
			if(mPositionFX != null)
			{
				mPositionFX.transform.position = Vector3.Lerp(mPositionFX.transform.position, finalPos, 0.1f);
			}
		}
	}

	void FixedUpdate()
	{
		// The prediction window shrinks each step, so later plots look less far ahead.
		PlotTrajectory(0.01f, mTimeLeft);
		mTimeLeft -= Time.deltaTime;
	}
	
	Vector3 PlotTrajectoryAtTime(Vector3 start, Vector3 startVelocity, float time)
	{
		return start + startVelocity * time + mGravity * time * time * 0.5f;
	}

	float GetGroundY()
	{
		Vector3 lPosition = transform.position;
		// The ray starts 10 m above so it still finds ground when the object is slightly below it.
		lPosition.y += 10.0f;
		
		RaycastHit lHitInfo;
		// Only layer 10 counts as ground; with no hit, ground is taken as y = 0.
		if(Physics.Raycast(lPosition, -Vector3.up, out lHitInfo, Mathf.Infinity, 1<<10))
		{			
			return lHitInfo.point.y;
		}
		return 0.0f;
	}
}
