/*
 * Serializable group of scene references for one gem screen, filled in the Inspector. It has no
 * behaviour of its own.
 */
using UnityEngine;
using System;

[Serializable]
public class GemScreenInfo
{
   public GameObject               m_ScrollListParent;
   public GameObject               m_UnequipBtn;
   public SnapingScrollList        m_ScrollListScript;
   public GemInfoPanel             m_GemInfoPanel;
   public GemInfoPanelCallback     m_GemInfoCallback;
   public Animator                 m_Animator;
   public RectTransform            m_ArrowOnGemRef;
}
