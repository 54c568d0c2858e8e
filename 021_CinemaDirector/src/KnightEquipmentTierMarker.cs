/*
 * Tier marker that starts hidden on Awake and is shown or hidden by toggling its OnVisual object.
 */
using UnityEngine;

public class KnightEquipmentTierMarker : MonoBehaviour
{
	public GameObject OnVisual;
	
	private void Awake()
	{
		Deactivate();
	}
	
	public void Activate()
	{
		OnVisual.SetActive(true);
	}
	
	public void Deactivate()
	{
	    OnVisual.SetActive(false);
	}
}
