/*
 * Fills the team panel of the mission briefing once at Start: each portrait slot shows the
 * matching party member's sprite and first name, or is hidden with an empty name.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

public class MissionBriefingTeam : MonoBehaviour
{
    public List<ImageIgloo> CharacterImages;
    public List<Text> CharacterNames;
    public List<GameObject> SelectMoreCharacter;

    #region Life cycle
    void Start()
    {
        var lTeam = MonoSingleton<ProgressionManager>.Instance.GetParty();
        for (int i = 0; i < CharacterImages.Count; i++)
        {
            // A slot counts as empty when the party is shorter than the slot list or holds None
            // there; the prompt appears only if more knights are unlocked than the slot index,
            // e.g. with 2 unlocked, slot 1 shows it and slot 2 does not.
            if (i > lTeam.Count - 1 || lTeam[i] == EKnightType.None)
            {
                CharacterImages[i].gameObject.SetActive(false);
                if(MonoSingleton<ProgressionManager>.Instance.GetUnlockedKnightList().Count > i)
                    SelectMoreCharacter[i].SetActive(true);
                CharacterNames[i].text = string.Empty;
            }
            else
            {
                CharacterImages[i].SpriteName = "UiKnightPict" + EKnightMap.GetKnightData(lTeam[i]).m_KnightSpriteName + "_Ui";
                CharacterImages[i].Refresh();
                CharacterNames[i].text = EKnightMap.GetKnightData(lTeam[i]).LocalizedFirstName;
            }
        }
    }
    #endregion
}
