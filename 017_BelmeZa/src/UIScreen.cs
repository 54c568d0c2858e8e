/*
 * Base behaviour for a UI screen that ScreenManager shows, hides and switches input on. StartIntro
 * and StartOutro collect one coroutine from each IUIScreenAnimation component on this GameObject
 * and run them together. When all of them finish, OnAnimationDoneCall reports whether it was the
 * intro, so subclasses can react. Input changes arrive through the explicit notifier method and
 * are forwarded to OnInputEnabledChanged. The raycaster properties give the manager the UI
 * raycasters it toggles.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BelmeZa
{
	public class UIScreen : UnityBehaviour, BelmeZa.CommonInterface.ScreenService.IInputEnabledNotifier
	{
		public List<Camera> m_ScreenCameras;
		public ScreenManager.Layer m_DefaultLayer;

		/// <summary>
		/// Lazily filled cache of child raycasters; BaseRaycastersRefresh overwrites it.
		/// </summary>
		protected IEnumerable<MonoBehaviour> m_BaseRaycasters;

		public virtual void InitInfos(object aInfos)
		{
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// A screen destroyed while still registered is hidden first, so the manager does not
			// keep a dead entry.
			if (ScreenManager.IsEnabled && ScreenManager.Instance.ContainsScreen(this))
				ScreenManager.Instance.HideScreen(this);
		}

		public virtual Coroutine StartIntro()
		{
			// Unity cannot run coroutines on an inactive object, so callers get null and no done
			// callback fires.
			if (!gameObject.activeInHierarchy)
				return null;
			
			//Loop on childs IUIScreenAnimation to make a waiting list
			List<System.Collections.IEnumerator> l_Animations = new List <System.Collections.IEnumerator>();
			// GetComponents searches only this GameObject, so animations on child objects are not
			// collected.
			foreach (Component t in GetComponents<Component>())
			{
				if (t is IUIScreenAnimation)
					l_Animations.Add ((t as IUIScreenAnimation).PlayIntro());
			}
		
			return this.StartCoroutineAdvanced(PlayAnimations(l_Animations, true));
		}

		public virtual Coroutine StartOutro()
		{
			if (!gameObject.activeInHierarchy)
				return null;

			//Loop on childs IUIScreenAnimation to make a waiting list
			List<System.Collections.IEnumerator> l_Animations = new List <System.Collections.IEnumerator>();
			foreach (Component t in GetComponents<Component>())
			{
				if (t is IUIScreenAnimation)
					l_Animations.Add ((t as IUIScreenAnimation).PlayOutro());
			}
			
			return this.StartCoroutineAdvanced(PlayAnimations(l_Animations, false));
		}

		public void UpdateScreenCameras()
		{
			ScreenManager.Instance.UpdateScreenCameras (this);
		}

		public void RestoreScreenCamerasInputs()
		{
			ScreenManager.Instance.RestoreScreenCamerasInputs (this);
		}

		private System.Collections.IEnumerator PlayAnimations(List<System.Collections.IEnumerator> aAnimations, bool aIsIntro)
		{
			// Waits until the combined routine from MultiRoutine.StartCoroutines completes, then
			// signals the subclass.
			yield return MultiRoutine.StartCoroutines(this, aAnimations.ToArray());
			OnAnimationDoneCall(aIsIntro);
		}

		protected virtual void OnAnimationDoneCall(bool aIsIntro)
		{
		}

		protected virtual void OnInputEnabledChanged(bool aEnabled)
		{ }

		#region IInputEnabledNotifier interface

		void BelmeZa.CommonInterface.ScreenService.IInputEnabledNotifier.NotifyInputEnabledChanged(bool aEnabled)
		{
			OnInputEnabledChanged(aEnabled);
		}

		public IEnumerable<MonoBehaviour> BaseRaycasters
		{
			get 
			{
				// Cached after the first read, so raycasters added later are missed until
				// BaseRaycastersRefresh is read.
				if (m_BaseRaycasters != null)
					return m_BaseRaycasters;

				m_BaseRaycasters = this.gameObject.GetComponentsInChildren<UnityEngine.EventSystems.BaseRaycaster>();
				return m_BaseRaycasters;
			}
		}

		public IEnumerable<MonoBehaviour> BaseRaycastersRefresh
		{
			get 
			{
				m_BaseRaycasters = this.gameObject.GetComponentsInChildren<UnityEngine.EventSystems.BaseRaycaster>();
				return m_BaseRaycasters;
			}
		}

		#endregion
	}
}
