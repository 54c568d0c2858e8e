using UnityEngine;

/// <summary>
/// A language choice of the languages screen; its highlight shows the selected language.
/// </summary>
public class LanguageButton : MonoBehaviour
{
    public string languageCode;
    public GameObject m_SelectedHighlight;

    private bool m_Selected;

    public LanguagesScreen LanguageScreen { get; set; }

    public bool Selected
    {
        get { return m_Selected; }
        set
        {
            m_Selected = value;
            if (m_SelectedHighlight != null)
            {
                m_SelectedHighlight.SetActive(value);
            }
        }
    }

    public void OnClick()
    {
        LanguageScreen.OnLanguageClick(languageCode);
    }
}
