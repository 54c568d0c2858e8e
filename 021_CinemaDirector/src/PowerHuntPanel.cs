 /*
  * Shows a localized list of power hunt categories in a text field and plays a fixed video when
  * its button is clicked. SetDescriptionText rebuilds the whole text on each call, and GetLocID
  * turns each category into the translation term it looks up.
  */
 using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using TMPro;
using I2.Loc;

public class PowerHuntPanel : MonoBehaviour
{
    public TextMeshProUGUI m_DescriptionText;
    const string LOC_ID_FORMAT = "PowerHunt/{0}";
    const string VIDEO_NAME = "Touchpoint_6";
    public void OnPowerHuntButtonClick()
    {
        MonoSingleton<VideoPlaybackManager>.Instance.PlayVideo(VIDEO_NAME, true);
    }

    public void SetDescriptionText(List<EPowerHunt> aHuntCategories)
    {
        m_DescriptionText.text = string.Empty;
        // An empty list shows a fixed, untranslated placeholder instead of any translations.
        if (aHuntCategories.Count == 0)
        {
            m_DescriptionText.text += "Location(s) need to be defined";
            return;
        }

        for (int i = 0;i< aHuntCategories.Count; i++)
        {
            // Each category becomes the term PowerHunt/ followed by its enum name, and each line
            // ends with a newline, the last one included.
            m_DescriptionText.text += LocalizationManager.GetTermTranslation(GetLocID(aHuntCategories[i])) + System.Environment.NewLine;
        }
    }

    string GetLocID(EPowerHunt aPowerHuntCategory)
    {
        return string.Format(LOC_ID_FORMAT, aPowerHuntCategory);
    }
}
