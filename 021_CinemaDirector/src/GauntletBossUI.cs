/*
 * Exposes one text label, for time, to other scripts.
 */
using BelmeZa;
using TMPro;

public class GauntletBossUI : UnityBehaviour
{
    public TextMeshProUGUI m_TimeLabel;
}
