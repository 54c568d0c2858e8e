/*
 * Fires a boomerang projectile from in front of the caster toward the closest target and ends the
 * power once the projectile's object goes inactive. Cast resets the flags and hands the caster to
 * the power data. UnleashPower spawns and starts the projectile, and Update then polls it each
 * frame. ManagePowerDone stops this component's coroutines and, unless cancelled, plays a return
 * effect attached to the caster.
 */
using BelmeZa;
using System.Collections;

public class BoomerangPower : Power
{
	#region Constants
	private const float RETURN_TIME = 1f;
	private const float Y_OFFSET = 1;
	#endregion

	#region Members
	private BoomerangData m_TypedPowerData = null;
	private PlayingFX m_Boomerang = null;
	private bool m_BoomerangSpawn;
	/// <summary>
	/// Guards the forced finish so it fires once. It is also set when the return effect starts.
	/// </summary>
	private bool m_CoroutineStarted;
	#endregion
	
	#region Override Methods
	public override void Cast()
	{
		m_BoomerangSpawn = false;
		m_CoroutineStarted =false;
		
		m_TypedPowerData = mPowerData.SpecificData as BoomerangData;
		m_TypedPowerData.m_Caster = mCaster as CharacterController;
		
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	private void Update()
	{
		if(m_BoomerangSpawn)
		{
			// Polls each frame after spawning and treats an inactive boomerang object as the end
			// of its flight.
			if(!m_Boomerang.gameObject.activeInHierarchy)
			{
				if(!m_CoroutineStarted)
				{
					MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
					m_CoroutineStarted = true;
				}
			}
		}
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		
		SpawnBoomerang();
	}	
	/// <summary>
	/// Sets up and calculates the values for the boomerang
	/// prepare data for the boomerang and then plays and shoots to boomerang
	/// </summary>
	private void SpawnBoomerang()
	{
		PlayPowerFX(m_TypedPowerData.m_ActivateFX, mCaster.GetShieldTransform().position, UnityEngine.Vector3.zero,0.5f);
					
		//Spawn the boomerang
		m_Boomerang = PlayPowerFX(
				m_TypedPowerData.m_BoomerangFX,
				GetSpawnPosition(),
				UnityEngine.Vector3.right,
				0);
		
		BoomerangProjectile projectileComponent = m_Boomerang.GetComponent<BoomerangProjectile>();
		// The sphere collider's radius is taken from the power data before the projectile starts.
		m_Boomerang.GetComponent<UnityEngine.SphereCollider>().radius = m_TypedPowerData.m_BoomerangRadius;
		projectileComponent.Init(
			m_TypedPowerData,
			GetDirection(),
			GetSpawnPosition());		
		
		m_BoomerangSpawn = true;
	}
	/// <summary>
	/// calculate the direction to which the boomerang should fly in
	/// </summary>
	/// <returns>
	/// A <see cref="UnityEngine.Vector3"/>
	/// </returns>
	private UnityEngine.Vector3 GetDirection()
	{
		UnityEngine.Vector3 vec = CombatEnemyUtil.GetClosestTargetDirection(mCaster as CharacterController);
		
		return vec;
	}
	/// <summary>
	/// spawn the boomerang forwards from the caster
	/// </summary>
	/// <returns>
	/// A <see cref="UnityEngine.Vector3"/>
	/// </returns>
	private UnityEngine.Vector3 GetSpawnPosition()
	{
		UnityEngine.Vector3 direction = mCaster.transform.forward;
		// Spawn point is m_SpawnOffset units along the caster's forward plus one unit up. A caster
		// at the origin facing +z with an offset of 2 gives (0,1,2).
		UnityEngine.Vector3 vec = direction * m_TypedPowerData.m_SpawnOffset + mCaster.transform.position;
		vec.y += 1;
		
		return vec;
	}
	override protected void ManagePowerDone(
		bool a_IsPowerCanceled)
	{
		base.StopAllCoroutines();
		if(!a_IsPowerCanceled)
		{
			// Runs on the shared CoroutineManager, after this component's own coroutines are
			// stopped on the line above.
			MonoSingleton<CoroutineManager>.Instance.StartCoroutine(PlayReturnFX());			
		}		
	}	
	private IEnumerator PlayReturnFX()
	{
		if(m_TypedPowerData != null
		&& mCaster != null)
		{
			m_CoroutineStarted = true;
	
			PlayingFX returnFX = PlayPowerFX(
				m_TypedPowerData.m_ReturnFX,
				mCaster.transform.position,
				UnityEngine.Vector3.zero,
				RETURN_TIME);
			
			// Parents the return effect to the caster so it follows them for RETURN_TIME seconds.
			returnFX.transform.parent = mCaster.transform;
			yield return new UnityEngine.WaitForSeconds(RETURN_TIME);
		}
	}
	#endregion
}
