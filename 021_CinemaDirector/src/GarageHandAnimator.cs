/*
 * Turns calls to HandInFinished and HandOutFinished into events, doing nothing when no subscriber
 * is attached.
 */
using UnityEngine;

public class GarageHandAnimator : MonoBehaviour
{
	public event System.Action OnHandInFinished;
	public event System.Action OnHandOutFinished;

	private void Start()
	{
	}

	public void HandInFinished()
	{
		if(OnHandInFinished != null)
		{
			OnHandInFinished();
		}
	}

	public void HandOutFinished()
	{
		if(OnHandOutFinished != null)
		{
			OnHandOutFinished();
		}
	}
}
