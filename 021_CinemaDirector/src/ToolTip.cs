/*
 * Shows a localized tip through In and Out animator parameters and removes it after a countdown or
 * on request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using I2.Loc;
using BelmeZa;

public class ToolTip : UIScreen 
{
    public TextMeshProUGUI m_Text;
    public float m_TimeToDisplay = 3;
    public Animator m_Animator;
    public GameObject m_Arrow;

    private bool m_IsDisappearing;

    private const string OUT_ANIMATION_TRIGGER = "Out";
    private const string IN_ANIMATION_TRIGGER = "In";

    public override void InitInfos(object aInfos)
    {
        if (aInfos != null)
        {
            // aInfos is cast to string and used as a localization term.
            m_Text.text = LocalizationManager.GetTermTranslation( (string) aInfos );
        }
        base.InitInfos(aInfos);
    }

    public void ShowTip()
    {
        m_Animator.SetTrigger(IN_ANIMATION_TRIGGER);
        StartCoroutine(DisappearAutomatically());
    }

    public void OffsetArrow()
    {
        m_Arrow.transform.localPosition = new Vector3(130f, 18f, 0f);
    }

    IEnumerator DisappearAutomatically()
    {
        // The countdown lowers m_TimeToDisplay in place rather than a copy, so a later ShowTip
        // starts from whatever value is left.
        while ( m_TimeToDisplay > 0)
        {
            m_TimeToDisplay -= Time.deltaTime;
            yield return null;
        }

        RemoveTip();

        m_IsDisappearing = true;
    } 
    
    public void RemoveTip()
    {
        // The flag is set only after the automatic RemoveTip call, so the next RemoveTip after an
        // auto-removal only clears it and returns.
        if (m_IsDisappearing)
        {
            m_IsDisappearing = false;
            return;
        }

        // Out is driven as a bool rather than a trigger, and is set only once.
        if( !m_Animator.GetBool(OUT_ANIMATION_TRIGGER) )
        {
            m_Animator.SetBool(OUT_ANIMATION_TRIGGER, true);
        }
    }

    public void RemovePopup()
    {
		UnityScreenManagerGame.Instance.HideWidgetScreen(this);
    }
}
