/*
 * Switches the fight button's sprite between an attack icon and a next icon, depending on whether
 * the next action is active.
 */
using UnityEngine;
using BelmeZa;

public class PreCombatScreen : MonoBehaviour
{
    public LinkImageIgloo m_FightButtonImage;
    const string FIGHT_TEXTURE_NAME = "UiIconAttack_Ui";
    const string NEXT_TEXTURE_NAME = "UiIconNext_Ui";

    public void SetNextButton(bool aActivateNext)
    {
        string textureToSet = aActivateNext ? NEXT_TEXTURE_NAME : FIGHT_TEXTURE_NAME;
        m_FightButtonImage.ChangeSprite(textureToSet);
    }
}
