/*
 * Gives ToastManager this screen's m_ParentToast transform on Start; on destroy it clears the
 * toast list and sets that parent back to null.
 */
using BelmeZa;
using UnityEngine;

public class ToastScreen : UIScreen
{
	public Transform m_ParentToast;

	public void Start()
    {
        MonoSingleton<ToastManager>.Instance.SetParentDisplay(m_ParentToast);
    }

    private void OnDestroy()
    {
        MonoSingleton<ToastManager>.Instance.ClearList();
        MonoSingleton<ToastManager>.Instance.SetParentDisplay(null);
        base.OnDestroy();
    }
}
