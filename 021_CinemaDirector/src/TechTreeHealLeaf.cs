using BelmeZa;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A pooled leaf that flies toward the knight and heals on contact.
/// </summary>
public class TechTreeHealLeaf : UnityBehaviour
{
	[HideInInspector]
	public Action<TechTreeHealLeaf> OnKnightReached;

	public CollisionSampler m_Sampler;
	private KnightController m_KnightRef;
	private float m_MoveSpeed;

	/// <summary>
	/// Activate the trigger to return to Knight
	/// </summary>
	/// <param name="aKnight"></param>
	/// <param name="aLeafMoveSpeed"></param>
	public void Init(KnightController aKnight, float aLeafMoveSpeed)
	{
		m_MoveSpeed = aLeafMoveSpeed;
		m_KnightRef = aKnight;

		// The handler is removed before it is added, so a leaf reused from the pool and initialised again
		// holds it only once.
		m_Sampler.OnCollisionStart -= OnReturnedToKnight;
		m_Sampler.OnCollisionStart += OnReturnedToKnight;
		// Started by name so that StopCoroutine with the same string can end it.
		StartCoroutine("MoveBackToKnight");
	}

	/// <summary>
	/// When collision with knight, invoke delegate then die
	/// </summary>
	/// <param name="aKnightObj"></param>
	private void OnReturnedToKnight(GameObject aKnightObj)
	{
		// Only the knight layer consumes the leaf; other contacts leave it flying.
		if (aKnightObj.layer == LayerConstants.KNIGHT)
		{
			StopCoroutine("MoveBackToKnight");
			if (OnKnightReached != null)
			{
				// Subscribers are notified before Kill returns the leaf to the pool.
				OnKnightReached(this);
			}
			Kill();
		}
	}

	/// <summary>
	/// Move back to knight it's original spawner
	/// </summary>
	/// <returns></returns>
	private IEnumerator MoveBackToKnight()
	{
		while (true)
		{
			// The target is read each frame so the leaf follows the knight as it moves.
			transform.position = Vector3.MoveTowards(transform.position, m_KnightRef.Position, m_MoveSpeed * Time.deltaTime);
			yield return null;
		}
	}

	/// <summary>
	/// Destroy logic and remove from pool when deallocating object instance
	/// </summary>
	public void Kill()
	{
		StopCoroutine("MoveBackToKnight");

		// Moves the leaf away before pooling so it cannot touch the knight again.
		transform.position = Vector3.zero;

		var fx = GetComponent<PlayingFX>();
		if (fx)
			fx.AddToPool();		
	}
}
