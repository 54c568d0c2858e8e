using UnityEngine;

/// <summary>
/// Keeps the object turned towards its target (the combat camera for power FX).
/// </summary>
public class SimpleLookat : MonoBehaviour
{
	public GameObject target;

	private void LateUpdate()
	{
		if (target != null)
		{
			transform.LookAt(target.transform);
		}
	}
}
