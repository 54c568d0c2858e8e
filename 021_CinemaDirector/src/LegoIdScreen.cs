/*
 * On Awake, puts the manager's UserName into m_UserName, leaving the label unchanged when it is
 * null.
 */
using UnityEngine;
using System;
using BelmeZa;
using TMPro;

public class LegoIdScreen : UIScreen
{
    public TextMeshProUGUI m_UserName;

    public void Awake()
    {
        String lUserName = MonoSingleton<LegoIdManager>.Instance.UserName;
        if (lUserName != null)
        {
            m_UserName.text = lUserName;
        }
    }
}
