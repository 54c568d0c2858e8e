/*
 * A UI screen whose Init independently shows or hides a left and a right warning object.
 */
using UnityEngine;
using BelmeZa;

public class FlamaWarningScreen : UIScreen
{
    public GameObject m_LeftWarning;
    public GameObject m_RightWarning;
    
    public void Init(bool aShowLeftWarning, bool aShowRightWarning)
    {
        m_LeftWarning.SetActive(aShowLeftWarning);
        m_RightWarning.SetActive(aShowRightWarning);
    }
}
