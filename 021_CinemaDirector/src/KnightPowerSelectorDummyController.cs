/*
 * Sits on the rigged character model and forwards its OnPowerActivate call to the knight
 * controller given through SetKnightController; the other handlers do nothing.
 */
using UnityEngine;
using BelmeZa;

public class KnightPowerSelectorDummyController : MonoBehaviour
{
	private KnightPowerSelectorController mKnightController;
	public void SetKnightController(KnightPowerSelectorController aKnightController) { mKnightController = aKnightController; }

	protected virtual void OnPowerActivate()
	{
		mKnightController.OnPowerActivate();
	}
	
	protected virtual void OnPowerHit()
	{
	}
	
	private void PlayFootStep() { }
}
