/*
 * Wobbles the object along its local x axis with a per-frame sine step.
 */
using UnityEngine;

public class DialogNextTriangle : MonoBehaviour
{
	private float mSinIncrement;

	private void Update()
	{
		mSinIncrement += 0.1f;
		transform.Translate(Mathf.Sin(mSinIncrement) * 0.001f, 0f, 0f, Space.Self);
	}
}
