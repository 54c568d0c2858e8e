/*
 * Serializable, so Unity edits it inline as a component field. Holds a blueprint object, an active
 * flag that starts false, and two images.
 */
using BelmeZa;
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class UiBlueprint {
    public GameObject   m_BlueprintUIGO;
    public bool         m_IsActive = false;
    public Image        m_BlueprintSprite;
    public Image        m_BluprintFlashSprite;
}
