/*
 * Each frame checks whether the onboarding tutorial arrow points at this object and, if so, makes
 * its Button interactable. Nothing here ever turns it back off.
 */
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;

public class ScanButton : MonoBehaviour 
{
    // UI
    private Button m_Button;

    // Use this for initialization
    public void Start() 
    {
        // If there is no Button on this object, m_Button stays null and ActivateBtn does nothing.
        m_Button = GetComponent<Button>();	    
	}

    // Update is called once per frame
    public void Update()
    {
        UpdateView();
    }

    // UI
    public void UpdateView()
    {
        TutorialArrowScreen arrow = MonoSingleton<OnboardingManager>.Instance.GetTutorialArrow();
        if (arrow != null)
        {
            Transform target = arrow.GetTarget();
            // The arrow must target this exact GameObject; an arrow on a child or a parent does
            // not count.
            if (target != null && target.gameObject == transform.gameObject)
            {
                ActivateBtn();
            }
        }
    }
    
    private void ActivateBtn()
    {
        if (m_Button != null && m_Button.interactable == false)
        {
            m_Button.interactable = true;
        }
    }
}
