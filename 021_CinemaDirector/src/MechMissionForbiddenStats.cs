/*
 * Fills the forbidden power stats panel: icon, name, description, a preview texture loaded over
 * time, and three rows of element icons. The rows hold the power's own elements and the elements
 * that the ElementComparisonTable in m_ElementComparisonTable returns for its weak and strong
 * comparison values. SetForbiddenPower starts the preview load on the shared CoroutineManager and
 * registers OnCloseClicked for the back button. OnCloseClicked and OnDestroy stop that load,
 * unload the preview and unregister.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using System;

public class MechMissionForbiddenStats : UIScreen
{
	public Action OnCloseRequested;

    public GenericPowerIcon m_PowerIcon;
    public TextMeshProUGUI m_PowerName;
    public TextMeshProUGUI m_PowerDescription;
    public RawImage m_PowerPreview;
    public ImageIgloo[] m_ForbiddenPowerElements;
    public ImageIgloo[] m_WeaknessElements;
    public ImageIgloo[] m_ResistanceElements;

	public RData m_ElementComparisonTable;

    /// <summary>
    /// The load runs on CoroutineManager, not on this screen, so destroying the screen does not
    /// stop it; that is why close and destroy stop it here.
    /// </summary>
    private Coroutine m_previewImageLoader;
    private RData m_CurLoadedPreview;

	/// <summary>
	/// Order: stop the pending load, unload the preview, tell listeners, then stop listening for
	/// the back button.
	/// </summary>
	public void OnCloseClicked()
	{
		if(m_previewImageLoader != null)
		{
            MonoSingleton<CoroutineManager>.Instance.StopCoroutine(m_previewImageLoader);
        }

        m_previewImageLoader = null;
        UnloadCurPreview();

        if(OnCloseRequested != null)
		{
			OnCloseRequested();
		}
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnCloseClicked);
    }

    public void SetForbiddenPower(GenericPowerData aForbiddenPower)
    {
        m_PowerIcon.SetPower(aForbiddenPower.PowerID, false, false);
        m_PowerName.text = aForbiddenPower.m_PowerNameLocID.Text;
        m_PowerDescription.text = aForbiddenPower.m_PowerDescLocID.Text;

        m_previewImageLoader = MonoSingleton<CoroutineManager>.Instance.StartCoroutine(ShowPowerPreview(aForbiddenPower.TexturePreview));

        // Only the weak and resist rows are hidden first, since their lists vary in length.
        // GetElements always returns two entries, so the power row fills its first two slots on
        // each call.
        ResetElements(m_WeaknessElements);
        ResetElements(m_ResistanceElements);

        SetupPowersElement(GetElements(aForbiddenPower), m_ForbiddenPowerElements);
        SetupPowersElement(GetWeakElements(aForbiddenPower), m_WeaknessElements);
        SetupPowersElement(GetResistElements(aForbiddenPower), m_ResistanceElements);

        // Register to listen back button
        MonoSingleton<InputManager>.Instance.RegisterBackButton(OnCloseClicked);
    }

    /// <summary>
    /// Any earlier preview is unloaded first. The handle is cleared once loading ends, so a later
    /// close does not stop a finished coroutine.
    /// </summary>
    IEnumerator ShowPowerPreview(RData aPreviewTexture)
    {
        UnloadCurPreview();

        yield return aPreviewTexture.Load();
        m_previewImageLoader = null;

        m_CurLoadedPreview = aPreviewTexture;
        m_PowerPreview.texture = m_CurLoadedPreview.target as Texture2D;
    }

    private void UnloadCurPreview()
    {
        if(m_CurLoadedPreview != null)
        {
            Resources.UnloadAsset(m_CurLoadedPreview.target);
            m_CurLoadedPreview.Dispose();
            m_CurLoadedPreview = null;
        }
    }

    void ResetElements(ImageIgloo[] aImages)
    {
        for (int i = 0; i < aImages.Length; i++)
        {
            aImages[i].gameObject.SetActive(false);
        }
    }

    void SetupPowersElement(List<EElement> aElements, ImageIgloo[] aImages)
    {
        int removedEmpties = 0;
        // The loop stops at the shorter of the list and the image array, or at the first null
        // image slot; extra elements are dropped.
        for (int i = 0; i < aElements.Count && aImages.Length > i && aImages[i]; i++)
        {
            aImages[i].gameObject.SetActive(true);
            aImages[i].ChangeSprite(PowerUtil.GetPowerElementLinkage(aElements[i]));

            // Each NONE that comes before an element shifts that image and all later ones left by
            // one image width per NONE counted so far. For [NONE, FIRE], image 1 moves one width
            // left onto slot 0, and the NONE image is still shown.
            bool isPreviousEmpty = i > 0 && aElements[i - 1] == EElement.NONE;

            if(isPreviousEmpty)
            {
                removedEmpties++;
            }

            if(removedEmpties > 0)
            {
                Vector2 pos = aImages[i].rectTransform.anchoredPosition;
                pos.x -= aImages[i].rectTransform.sizeDelta.x * removedEmpties;
                aImages[i].rectTransform.anchoredPosition = pos;
            }
        }
    }

    /// <summary>
    /// Expects at most two power elements; with a third, the indexed assignment would throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    private List<EElement> GetElements(GenericPowerData aForbiddenPower)
    {
        List<EElement> elements = new List<EElement>()
        {
            EElement.NONE,
            EElement.NONE
        };

        for (int i = 0; i < aForbiddenPower.m_PowerElement.Count; i++)
        {
            elements[i] = aForbiddenPower.m_PowerElement[i];
        }

        return elements;
    }

    /// <summary>
    /// No duplicates are removed, so an element that two power elements share appears twice.
    /// </summary>
    private List<EElement> GetWeakElements(GenericPowerData aForbiddenPower)
    {
        ElementComparisonTable ct = m_ElementComparisonTable.target as ElementComparisonTable;

        List<EElement> elements = new List<EElement>();

        for (int i = 0; i < aForbiddenPower.m_PowerElement.Count; i++)
        {
            // Get all weak elements anyway
            elements.AddRange(ct.GetElementDefending(aForbiddenPower.m_PowerElement[i], ElementComparisonTable.EComparisonValue.VERY_WEAK));
            elements.AddRange(ct.GetElementDefending(aForbiddenPower.m_PowerElement[i], ElementComparisonTable.EComparisonValue.WEAK));
        }

        return elements;
    }

    private List<EElement> GetResistElements(GenericPowerData aForbiddenPower)
    {
        ElementComparisonTable ct = m_ElementComparisonTable.target as ElementComparisonTable;
        List<EElement> elements = new List<EElement>();

        for (int i = 0; i < aForbiddenPower.m_PowerElement.Count; i++)
        {
            // Get all strong elements anyway
            elements.AddRange(ct.GetElementDefending(aForbiddenPower.m_PowerElement[i], ElementComparisonTable.EComparisonValue.VERY_STRONG));
            elements.AddRange(ct.GetElementDefending(aForbiddenPower.m_PowerElement[i], ElementComparisonTable.EComparisonValue.STRONG));
        }

        return elements;
    }

    /// <summary>
    /// Same cleanup as OnCloseClicked, except that OnCloseRequested is not invoked.
    /// </summary>
    void OnDestroy()
	{
		if(m_previewImageLoader != null)
		{
			MonoSingleton<CoroutineManager>.Instance.StopCoroutine(m_previewImageLoader);
			m_previewImageLoader = null;
		}
		UnloadCurPreview();

		// Unregister to listen back button
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnCloseClicked);
		base.OnDestroy();
	}
}
