/*
 * Asset holding localization IDs for random battle titles and descriptions.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomBattleText : ScriptableObject
{
    public List<LocalizationID> m_TitleID;
    public List<LocalizationID> m_DescriptionID;
}
