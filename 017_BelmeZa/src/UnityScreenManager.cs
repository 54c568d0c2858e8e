/*
 * Extends the base input toggle for Unity screens. It re-queries the screen's raycasters, enables
 * or disables each one, then notifies the screen of the new state.
 */
using UnityEngine;

namespace BelmeZa
{
	using CommonInterface;

	public class UnityScreenManager : ScreenManager
	{
		protected override void ChangeScreenInput(ScreenInfos aScreen, bool aAllowInput)
		{
			base.ChangeScreenInput(aScreen, aAllowInput);

			// The refreshed list picks up raycasters added since the last query.
			foreach (MonoBehaviour l_Mono in aScreen.m_UIScreen.BaseRaycastersRefresh)
			{
				l_Mono.enabled = aAllowInput;
			}
			((BelmeZa.CommonInterface.ScreenService.IInputEnabledNotifier)aScreen.m_UIScreen).NotifyInputEnabledChanged(aAllowInput);
		}
	}
}
