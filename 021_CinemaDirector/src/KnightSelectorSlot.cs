/*
 * Handles one knight button in the selector. Start stores the slot image colour as StartColor and
 * begins with the deselect tween. SetKnightIndex shows or hides the selected marker and switches
 * tweens, and OnKnightClicked raises KnightClicked with this slot.
 */
using UnityEngine;
using System;
using TMPro;
using BelmeZa;

public class KnightSelectorSlot : MonoBehaviour
{
    public event Action<KnightSelectorSlot> KnightClicked = delegate { };

    public TextMeshProUGUI KnightName;
	public EKnightType KnightType;
    public GameObject KnightSelected;
    public ImageIgloo KnightPlayerNum;
    public ImageIgloo SlotImage;
    public TweenScale m_SelectTween;
    public TweenScale m_DeselectTween;
	public Color StartColor;
    public GameObject m_UnlockFX;
	public GameObject m_LegoIdIncentive;

    TweenScale curTweenScale;

    private void Start()
    {
        curTweenScale = m_DeselectTween;
        Color lColor = SlotImage.color;
        // This overwrites any inspector value for StartColor. The three-component constructor sets
        // alpha to 1.
        StartColor = new Color(lColor.r, lColor.g, lColor.b);
    }

    public void SetKnightIndex(int aKnightIndex)
    {
        // The running tween is rewound and disabled before the other one is enabled. An index of
        // -1 means deselected; any other value means selected.
        curTweenScale.ResetToBeginning();
        curTweenScale.enabled = false;
        if (aKnightIndex != -1)
        {
            KnightSelected.SetActive(true);
            curTweenScale = m_SelectTween;
        }
        else
        {
            KnightSelected.SetActive(false);
            curTweenScale = m_DeselectTween;
        }
        curTweenScale.enabled = true;
    }
    
	public void OnKnightClicked()
    {
		KnightClicked(this);
    }
}
