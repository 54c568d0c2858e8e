/*
 * Raises OnCompleted when a collider on the ground layer enters its trigger, and Init does
 * nothing.
 */
using UnityEngine;

public class TakeOffWings : MonoBehaviour
{
	public System.Action OnCompleted;

	public void Init(TakeOffData aData, KnightController aKnight)
	{
	}

	void OnTriggerEnter(Collider aCollider)
	{
		if (aCollider.gameObject.layer == LayerConstants.GROUND)
		{
			if (OnCompleted != null)
			{
				OnCompleted();
			}
		}
	}
}
