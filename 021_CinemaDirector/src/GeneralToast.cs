/*
 * Fills and times one toast that can use any of several alternative UI layouts. SetContent picks a
 * layout through SetPointer, then fills its title, description and image, hiding each part whose
 * text is empty. Once data is set and SetInitialized is called, Update counts m_WaitingTime down
 * and fires the In trigger. It then counts display time up to the data's maximum and fires Out.
 * RemoveToast hands the toast back through the callback stored in the data.
 */
using UnityEngine;
using System;
using TMPro;
using I2.Loc;

public class GeneralToast: MonoBehaviour 
{
    public TextMeshProUGUI[] m_TitleToast;
    public TextMeshProUGUI[] m_DefinitionToast;
    public ImageIgloo[] m_ImageToast;
    public Animator[] m_AnimatorToast;
    
    TextMeshProUGUI m_Title;
    TextMeshProUGUI m_Definition;
    ImageIgloo m_Image;
	Animator m_Animator;

    public GameObject[] m_PanelUsed;
    [HideInInspector]
    public GeneralToastData m_GeneralToastData;

    [HideInInspector]
    public float m_WaitingTime;

    float m_DisplayTime;
    bool m_IsDisplayed;
    
    bool m_HasBeenInitialized;

    private const string OUT_TRIGGER = "Out";
    private const string IN_TRIGGER = "In";

    public void SetContent(GeneralToastData aGeneralToastData, Action<GeneralToast> aRemoveCallback = null)
    {
        string lPrefabName = aGeneralToastData.m_SpriteName;
        string lTitle = aGeneralToastData.m_TitleText;
        string lDescription = aGeneralToastData.m_DescriptionText;

        // This call must come first, because it points m_Title, m_Definition, m_Image and
        // m_Animator at the chosen layout, which the lines below write to.
        SetPointer(aGeneralToastData);

        if (string.IsNullOrEmpty(lPrefabName))
        {
            m_Image.gameObject.SetActive(false);
        }
        else
        {
            m_Image.ChangeSprite (lPrefabName);
        }

        if (string.IsNullOrEmpty(lTitle))
        {
            m_Title.gameObject.SetActive(false);
        }
        else
        {
            m_Title.text = lTitle;
        }


        if (string.IsNullOrEmpty(lDescription))
        {
            m_Definition.gameObject.SetActive(false);
        }
        else
        {
            m_Definition.text = lDescription;
        }

        m_GeneralToastData = aGeneralToastData;
    }

    void SetPointer( GeneralToastData aData )
    {
        // reset the panel to default
        for( int i = 0; i < m_PanelUsed.Length; ++i )
        {
            m_PanelUsed[i].SetActive( false );
        }

        // set to the correct and change the UI member to that panel
        int uiIndexPointerInt = ( int ) aData.m_UiIndexPointer;
        m_PanelUsed[uiIndexPointerInt].SetActive( true );
        m_Title      = m_TitleToast[uiIndexPointerInt];
        m_Definition = m_DefinitionToast[uiIndexPointerInt];
        m_Image      = m_ImageToast[uiIndexPointerInt];
		m_Animator   = m_AnimatorToast[uiIndexPointerInt];
	}

    public void SetInitialized()
    {
        m_HasBeenInitialized = true;
    }

    public void Reset()
    {
        m_DisplayTime = 0;
        m_WaitingTime = 0;
        m_IsDisplayed = false;
        m_HasBeenInitialized = false;
    }

    protected void Update()
    {
        if (m_GeneralToastData == null)
        {
            return;
        }
        
        if (!m_HasBeenInitialized)
        {
            return;
        }

        if (!m_IsDisplayed)
        {
            m_WaitingTime -= Time.deltaTime ;
            // With m_WaitingTime at 0.5, Show runs on the first frame that takes the total below
            // zero, about half a second after SetInitialized.
            if (m_WaitingTime < 0)
            {
                Show();
            }

            return;
        }

        m_DisplayTime += Time.deltaTime;

        if (m_DisplayTime > m_GeneralToastData.m_DisplayTimeMaximum)
        {
            Hide();
            // Clearing the flag makes Update return early from now on, so Out fires once and the
            // toast stays idle until SetInitialized is called again.
            m_HasBeenInitialized = false;
        }
    }

    public void Show()
    {
		m_Animator.SetTrigger(IN_TRIGGER);
        m_IsDisplayed = true;
    }

    public void Hide()
    {
		m_Animator.SetTrigger(OUT_TRIGGER);
		m_IsDisplayed = false;
    }

    public void RemoveToast()
    {
		if (m_GeneralToastData.m_RemoveCallback != null)
		{
			m_GeneralToastData.m_RemoveCallback(this);
		}
	}

	public void OnDestroy()
    {
        Reset();
    }

	
}
