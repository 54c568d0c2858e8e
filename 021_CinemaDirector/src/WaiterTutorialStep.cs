/*
 * A tutorial step that completes itself after m_WaitTime seconds, via a coroutine on the shared
 * CoroutineManager.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class WaiterTutorialStep : AbstractTutorialStep
{
	public float m_WaitTime;

	public override void Begin( bool aReset = false )
	{
		// Always begins without reset, whatever aReset says.
		base.Begin( false );
		MonoSingleton<CoroutineManager>.Instance.StartCoroutine( WaitBeforeComplete() );
	}

	private IEnumerator WaitBeforeComplete()
	{
		yield return new WaitForSeconds( m_WaitTime );
		Complete();
	}

	protected override void OnDialogCompleted(){}
}
