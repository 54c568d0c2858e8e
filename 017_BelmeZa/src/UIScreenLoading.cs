/*
 * Screen shown while another screen loads. InitInfos receives the ready callback, the load
 * callback and both screen references. When the intro finishes, the ready callback fires once.
 * Unless m_WaitForLoadingAnswer is set, EndLoading runs by itself after m_DefaultLoadingTime.
 * EndLoading and BreakAndGoTo each clear the load callback before calling it, so it runs at most
 * once.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using BelmeZa.Logging;
using Debug = BelmeZa.Logging.Debug;

namespace BelmeZa
{
	public class UIScreenLoading : UIScreen
	{
		/// <summary>
		/// Invoked with the target screen, its infos and a callback. A null target comes from
		/// EndLoading.
		/// </summary>
		private System.Action<RData, object, System.Action<UIScreen>>	m_OnScreenLoaded;
		private System.Action<UIScreenLoading> 	m_OnReady;

		/// <summary>
		/// When false, loading ends by itself after m_DefaultLoadingTime seconds instead of waiting
		/// for an outside call.
		/// </summary>
		public bool m_WaitForLoadingAnswer 		= true;
		public float m_DefaultLoadingTime 		= 2.0f;

		public RData 	m_PreviousScreen;
		public RData 	m_NextScreen;

		public override void InitInfos(object aInfos)
		{
			base.InitInfos (aInfos);

			// Exactly four elements are required, in this order. An element of the wrong type
			// throws InvalidCastException when cast.
			object[] l_Args = aInfos as object[];
			if (l_Args != null)
			{
				switch (l_Args.Length)
				{
				case 4:
					m_OnReady 			= (System.Action<UIScreenLoading>)			l_Args [0];
					m_OnScreenLoaded 	= (System.Action<RData, object, System.Action<UIScreen>>)		l_Args [1];
					m_PreviousScreen 	= (RData)												l_Args [2];
					m_NextScreen 		= (RData)												l_Args [3];
					break;
				default:
					Debug.LogError ("[UIScreenLoading.InitInfos] Argument needed is : object[] {System.Action<UIScreenLoading>, System.Action}");
					break;
				}
			}
			else
				Debug.LogError ("[UIScreenLoading.InitInfos] Argument needed is : object[] {System.Action<UIScreenLoading>, System.Action}");
		}

		protected override void OnAnimationDoneCall(bool aIsIntro)
		{
			base.OnAnimationDoneCall(aIsIntro);
			//We sould wait the outro ? -> no
			if (!aIsIntro)
				return;

			if (m_OnReady != null)
			{
				m_OnReady(this);
				// Cleared after the call so a later intro does not notify again.
				m_OnReady = null;
			}
			else if (m_WaitForLoadingAnswer)
				Debug.LogWarning ("[UIScreenLoading] A UIScreenLoading has been instantiated but noboby is listening ScreenManager.OnLoadingScreenLoaded Be sure to listen this event in order to continue LoadingScreen process when the loading is finished.");

			if (!m_WaitForLoadingAnswer)
				this.StartCoroutineAdvanced(WaitAndLoadNextScene());
		}

		/// <summary>
		/// Called after "m_DefaultLoadingTime" seconds.
		/// </summary>
		private IEnumerator WaitAndLoadNextScene ()
		{
			yield return new WaitForSeconds (m_DefaultLoadingTime);
			EndLoading ();
		}

		public virtual void EndLoading ()
		{
			if (m_OnScreenLoaded != null)
			{
				// Clearing before invoking means a nested or repeated call, or a later
				// BreakAndGoTo, finds null and does nothing.
				System.Action<RData, object, System.Action<UIScreen>>	l_Callback = m_OnScreenLoaded;
				m_OnScreenLoaded = null;
				l_Callback(null, null, null);
			}
		}

		/// <summary>
		/// Called when you want to force the loading to end and load the next screen.
		/// </summary>
		public virtual void BreakAndGoTo (RData aScreen, object aScreenInfos, System.Action<UIScreen> aCallback)
		{
			// Has no effect if EndLoading or an earlier call already used the callback.
			if (m_OnScreenLoaded != null)
			{
				System.Action<RData, object, System.Action<UIScreen>>	l_Callback = m_OnScreenLoaded;
				m_OnScreenLoaded = null;
				l_Callback (aScreen, aScreenInfos, aCallback);
			}
		}
	}
}
