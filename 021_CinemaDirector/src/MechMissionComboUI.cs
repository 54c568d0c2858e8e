/*
 * Static helpers that fill combo panels from a two-dimensional power array. Row i of aPowers
 * drives aComboPanels[i], setting its animator state, three icons, combo name and element images.
 * A row with any NONE counts as empty and is cleared to all NONE in the caller's array. Element
 * image positions are cached per RectTransform on first use, so later shifts start from the
 * original position instead of accumulating.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using PoolManager = BelmeZa.PoolManager;

public class MechMissionComboUI
{
    /// <summary>
    /// A panel gets icons only if its icon array has exactly this length.
    /// </summary>
    private const short NUMBER_OF_POWER_IN_COMBO = 3;

    /// <summary>
    /// Shared by every panel across calls. Entries are never removed.
    /// </summary>
    private static readonly Dictionary<RectTransform, Vector2> s_ElementBasePositions = new Dictionary<RectTransform, Vector2>();

    [Serializable]
    public class ComboPanel
    {
        public GenericPowerIcon[] m_PowerIcons;
        public TextMeshProUGUI m_ComboName;
        public Animator m_Animator;
        public ImageIgloo[] m_Elements;
    }

    /// <summary>
    /// aPowers needs at least as many rows as there are panels, and three columns. It is modified
    /// in place.
    /// </summary>
    public static void SetupPowersUI(ComboPanel[] aComboPanels, EPower[,] aPowers)
    {
        for (int i = 0; i < aComboPanels.Length; i++)
        {
            // For example, the row (A, NONE, B) becomes (NONE, NONE, NONE) and the panel plays
            // Empty.
            if(aPowers[i,0] == EPower.NONE || aPowers[i, 1] == EPower.NONE || aPowers[i,2] == EPower.NONE)
            {
                aPowers[i, 0] = EPower.NONE;
                aPowers[i, 1] = EPower.NONE;
                aPowers[i, 2] = EPower.NONE;
                SetPanelActive(aComboPanels[i], false);
            }
            else
            {
                SetPanelActive(aComboPanels[i], true);
            }
            SetupPowersIcon(aComboPanels, aPowers, i);
            SetupPowersName(aComboPanels, aPowers, i);
            SetupPowersElement(aComboPanels, aPowers, i);
        }
    }

    private static void SetPanelActive(ComboPanel aComboPanel, bool aActive)
    {
        if (aActive)
            aComboPanel.m_Animator.SetTrigger("Normal");
        else
            aComboPanel.m_Animator.SetTrigger("Empty");
    }

    /// <summary>
    /// Icons are set only when the panel exists and has three icons. Icons for NONE powers are left
    /// as they were.
    /// </summary>
    private static void SetupPowersIcon(ComboPanel[] aComboPanels, EPower[,] aPowers, int aComboIndex)
    {
        if(aComboPanels != null && aComboPanels.Length > aComboIndex && aComboPanels[aComboIndex] != null
            && aComboPanels[aComboIndex].m_PowerIcons.Length == NUMBER_OF_POWER_IN_COMBO)
        {
            for (int i = 0; i < NUMBER_OF_POWER_IN_COMBO; i++)
            {
                SetPowerIcon(aComboPanels, aPowers, aComboIndex, i);
            }
        }
    }

    private static void SetPowerIcon(ComboPanel[] aComboPanels, EPower[,] aPowers, int aComboIndex, int aPowerIndex)
    {
        if (aComboPanels[aComboIndex].m_PowerIcons[aPowerIndex] != null && aPowers[aComboIndex, aPowerIndex] != EPower.NONE)
            aComboPanels[aComboIndex].m_PowerIcons[aPowerIndex].SetPower(aPowers[aComboIndex, aPowerIndex], true, true);
    }

    /// <summary>
    /// The name comes from ComboPowerManager only when all three powers are set. Otherwise the
    /// label is cleared.
    /// </summary>
    private static void SetupPowersName(ComboPanel[] aComboPanels, EPower[,] aPowers, int aComboIndex)
    {
        if (aComboPanels[aComboIndex].m_ComboName != null)
        {
            string comboName = string.Empty;
            if (aPowers[aComboIndex, 0] == EPower.NONE || aPowers[aComboIndex, 1] == EPower.NONE || aPowers[aComboIndex, 2] == EPower.NONE)
            {
                comboName = string.Empty;
            }
            else
            {
                comboName = MonoSingleton<ComboPowerManager>.Instance.GetComboName(aPowers[aComboIndex, 0], aPowers[aComboIndex, 1], aPowers[aComboIndex, 2]);
            }
            aComboPanels[aComboIndex].m_ComboName.text = comboName;
        }
    }

    /// <summary>
    /// Each set power fills two consecutive element images, so a panel can use up to six.
    /// ZeroedElements counts missing elements so far, and each image moves left by its width times
    /// that count. For example, if power 1 has only Fire, image 0 shows Fire with no shift, and
    /// image 1 gets an empty sprite with the count now 1, so it shifts one width. A power 2 with
    /// two elements then puts both images one width left.
    /// </summary>
    private static void SetupPowersElement(ComboPanel[] aComboPanels, EPower[,] aPowers, int aComboIndex)
    {
        int ZeroedElements = 0;

        int panelElementIndex = 0;

        if(aComboPanels[aComboIndex].m_Elements != null)
        {
            for (int powerIndex = 0; powerIndex < NUMBER_OF_POWER_IN_COMBO; powerIndex++)
            {
                if (aPowers[aComboIndex, powerIndex] != EPower.NONE)
                {
                    // Processing stops once the image index reaches the number of images.
                    if (aComboPanels[aComboIndex].m_Elements.Length <= panelElementIndex)
                        break;

                    List<EElement> lPowerElement = PowerUtil.GetPowerData(aPowers[aComboIndex, powerIndex]).m_PowerElement;

                    // Every power takes exactly two images, whether it has zero, one or two
                    // elements.
                    for (int elementIndex = 0; elementIndex < 2; elementIndex++)
                    {
                        string spriteName = string.Empty;
                        if (lPowerElement.Count > elementIndex)
                        {
                            spriteName = PowerUtil.GetPowerElementLinkage(lPowerElement[elementIndex]);
                        }
                        aComboPanels[aComboIndex].m_Elements[panelElementIndex].ChangeSprite(spriteName);

                        if (lPowerElement.Count <= elementIndex || lPowerElement[elementIndex] == EElement.NONE)
                        {
                            ZeroedElements++;
                        }


                        RectTransform elementTransform = aComboPanels[aComboIndex].m_Elements[panelElementIndex].rectTransform;
                        Vector2 newPosition;
                        // The first visit stores the original position, and every later visit
                        // starts from it.
                        if (!s_ElementBasePositions.TryGetValue(elementTransform, out newPosition))
                        {
                            newPosition = elementTransform.anchoredPosition;
                            s_ElementBasePositions[elementTransform] = newPosition;
                        }
                        if (ZeroedElements > 0)
                        {
                            // Each missing element shifts the image left by its own width times
                            // the count, e.g. 2 missing earlier slots with width 40 gives 80
                            // units. The offset is measured from the image's original position.
                            newPosition.x -= elementTransform.sizeDelta.x * ZeroedElements;
                        }
                        // The base position is re-applied even with no shift, which undoes an
                        // offset left by an earlier call.
                        elementTransform.anchoredPosition = newPosition;

                        panelElementIndex++;
                    }
                }
            }
        }
    }
}
