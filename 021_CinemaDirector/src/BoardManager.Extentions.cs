/*
 * Shows label notifications one at a time. When no screen is tracked the text is shown at once;
 * otherwise it is queued. When a screen on this extension's layer is destroyed and none remain,
 * the oldest queued text is shown and then dequeued.
 */
using System;
using BelmeZa;
using UnityEngine;

[Obsolete("Ce type sera retiré d'iGloo dans une prochaine version.")]
public class NotificationManager : ScreenManagerExtention<NotificationManager>
{
    public RData m_LabelNotification;

    private System.Collections.Generic.List<object> m_Queue = new System.Collections.Generic.List<object>();

    public void ShowLabelNotification(string text)
    {
        if (m_ScreensRData.Count == 0)
        {
            ShowScreen(m_LabelNotification, text);
        }
        else
        {
            m_Queue.Add(text);
        }
    }

    protected override void HandleScreenManagerOnScreenDestroyed(RData aData, UIScreen arg1)
    {
        base.HandleScreenManagerOnScreenDestroyed(aData, arg1);

        // The layer check means screens on other layers do not release the queue. The empty-list
        // check keeps only one notification on screen at a time.
        if (arg1.m_DefaultLayer == m_ExtentionLayer && m_ScreensRData.Count == 0 && m_Queue.Count > 0)
        {
            ShowScreen(m_LabelNotification, m_Queue[0]);
            m_Queue.RemoveAt(0);
        }
    }
};
