/*
 * Asks the world map manager to load m_ZoneToLoad, passing this transform, whenever the sibling
 * CollisionSampler reports a collision start; without that component nothing happens.
 */
using UnityEngine;
using BelmeZa;

public class SceneLoadingTrigger : MonoBehaviour
{

	public EZone m_ZoneToLoad;

	// Use this for initialization
	void Start ()
	{
		CollisionSampler lCollisionSampler = this.gameObject.GetComponent<CollisionSampler> ();
		if (lCollisionSampler != null)
		{
			lCollisionSampler.OnCollisionStart += OnFortrexTrigger;
		}
	}

	void OnFortrexTrigger (GameObject aOther)
	{
		MonoSingleton<WorldMapManager>.Instance.LoadZone (m_ZoneToLoad, this.transform);
	}
}
