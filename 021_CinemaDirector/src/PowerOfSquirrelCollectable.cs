/*
 * A lootable pickup that reports landing, looting and magnet start to listeners through its action
 * fields. It spawns with physics on; touching the ground layer turns the collider off and makes
 * the rigidbody kinematic, and SpawnAt turns physics back on for the next spawn.
 */
using UnityEngine;

public class PowerOfSquirrelCollectable : LootableObject
{
	#region Callbacks.

	public System.Action<PowerOfSquirrelCollectable> OnObjectGrounded;
	public System.Action<PowerOfSquirrelCollectable> OnObjectLooted;
	public System.Action<PowerOfSquirrelCollectable> OnMagnetStarted;

	#endregion

	#region Tweaks Members.
	
	public Collider m_PhysicCollider;
	public Rigidbody m_Rigidbody;
	
	[HideInInspector]
	public PlayingFX m_IdleFx;

	#endregion

	#region MonoBehaviours Callbacks.

	protected override void OnEnable()
	{
		base.OnEnable();

		// Cleared on every enable so a reused object does not keep an earlier idle FX.
		m_IdleFx = null;
	}

	#endregion

	#region Pool Object Callbacks.

	public override void OnEnterPool()
	{
		base.OnEnterPool();
	}

	public override void OnExitPool()
	{
		base.OnExitPool();
	}

	#endregion

	public override void SpawnAt(Vector3 aStartPos, bool aExplode = false, float aExplosionForce = 0)
	{
		// Physics is restored before the base spawn because a grounded collectable was left
		// kinematic with its collider off.
		EnablePhysic(true);
		base.SpawnAt(aStartPos, aExplode, aExplosionForce);
	}

	#region LootableObject Callbacks.
	protected override void OnMagnetStart()
	{
		base.OnMagnetStart();

		if (OnMagnetStarted != null)
		{
			OnMagnetStarted(this);
		}
	}

	protected override void OnLooted(CharacterController aLootedBy, ESFX aLootSound)
	{
		base.OnLooted(aLootedBy, aLootSound);
		if (OnObjectLooted != null)
		{
			OnObjectLooted(this);
		}
	}
	
	protected override void OnCollisionEnter(Collision aOther)
	{
		base.OnCollisionEnter(aOther);
		if (aOther.gameObject.layer == LayerConstants.GROUND)
		{
			// Stops further physics once landed, before listeners are told.
			EnablePhysic(false);

			if (OnObjectGrounded != null)
			{
				OnObjectGrounded(this);
			}
		}
	}
	#endregion
	
	private void EnablePhysic(bool a_IsEnabled)
	{
		m_PhysicCollider.enabled = a_IsEnabled;
		m_Rigidbody.useGravity = a_IsEnabled;
		m_Rigidbody.isKinematic = !a_IsEnabled;
	}
}
