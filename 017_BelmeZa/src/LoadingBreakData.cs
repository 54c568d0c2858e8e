/*
 * Bundles a request to view a screen: the screen reference, an argument object and a callback
 * receiving the UIScreen.
 */
namespace BelmeZa
{
	using System;

	// utility container to view a screen
	internal class LoadingBreakData
	{
		public RData m_Screen;
		public object m_Args;
		public Action<UIScreen> m_Callback;

		public LoadingBreakData(RData aScreen, object aArgs, Action<UIScreen> aCallback)
		{ 
			this.m_Screen = aScreen; 
			this.m_Args = aArgs; 
			this.m_Callback = aCallback;
		}
	}
}
