/*
 * Shows an information screen with an optional movie button, a localized title and body, and an
 * optional new image. InitInfos expects four entries: a flag for the movie button, a title term, a
 * body term and a sprite name. Null or empty terms fall back to the inspector LocalizationIDs, and
 * an empty sprite name leaves the image unchanged. Closing hides the widget and re-enables the
 * world map controls.
 */
using UnityEngine;
using System;
using TMPro;
using I2.Loc;
using BelmeZa;

public class ComingSoonScreen : UIScreen {

    public string m_VideoPath;

    public GameObject m_MovieButton;

	public TextMeshProUGUI m_TitleLabel;
	public LocalizationID m_TitleLocID;

	public TextMeshProUGUI m_BodyLabel;
	public LocalizationID m_BodyLocID;

    public GameObject Image;

	private bool m_DisplayVideoButton = false;

	private string m_TitleLocIDString;
	private string m_BodyLocIDString;

    private string m_SpriteName;

	public override void InitInfos( object a_Infos )
    {
		object[] rInfos = (object[])a_Infos;

		// Convert.ToBoolean accepts a bool, a number or a "true"/"false" string, and it returns
		// false for null.
		m_DisplayVideoButton = Convert.ToBoolean(rInfos[0]);

		// Null and empty entries both become string.Empty, which LocalizeLabels treats as "use the
		// inspector LocalizationID".
		m_TitleLocIDString = rInfos[1] != null && rInfos[1].ToString() != string.Empty ? rInfos[1].ToString() : string.Empty;
		m_BodyLocIDString = rInfos[2] != null && rInfos[2].ToString() != string.Empty ? rInfos[2].ToString() : string.Empty;

        m_SpriteName = rInfos[3] != null && rInfos[3].ToString() != string.Empty ? rInfos[3].ToString() : string.Empty;

		Setup();
    }

    private void Setup()
    {
        SetupButtons();
        LocalizeLabels();
        ChangeImage();
    }

    private void SetupButtons()
    {
        m_MovieButton.SetActive(m_DisplayVideoButton);
    }

    private void LocalizeLabels()
    {
		// An empty term uses m_TitleLocID.Text; otherwise the term is translated through I2
		// LocalizationManager.
		m_TitleLabel.text = m_TitleLocIDString == null || m_TitleLocIDString == string.Empty ? m_TitleLocID.Text : GetTitleLoc();
		m_BodyLabel.text = m_BodyLocIDString == null || m_BodyLocIDString == string.Empty ? m_BodyLocID.Text : GetBodyLoc();
    }

    private void ChangeImage()
    {
		if (m_SpriteName != null && m_SpriteName != string.Empty)
        {
            // The sprite is changed only if the Image object has an ImageIgloo component;
            // otherwise the call is skipped without error.
            ImageIgloo rImage = Image.GetComponent<ImageIgloo>();
            if (rImage != null)
            {
                rImage.ChangeSprite(m_SpriteName);
            }
        }
    }

	private string GetTitleLoc()
	{
		return LocalizationManager.GetTermTranslation(m_TitleLocIDString);
	}

	private string GetBodyLoc()
	{
		return LocalizationManager.GetTermTranslation(m_BodyLocIDString);
	}

    public void MovieButton()
    {
        // When no video path is set in the inspector, the button does nothing.
        if (!string.IsNullOrEmpty(m_VideoPath))
        {
            VideoPlaybackManager.Instance.PlayVideoFromDeviceCache(m_VideoPath, false, false);
        }
    }

	public void CloseButton()
	{
		UnityScreenManagerGame.Instance.HideWidgetScreen(this);
		// The world map controls are re-enabled only after the widget is hidden.
		WorldMapManager.Instance.m_Fortrex.EnableControls();
	}
}
