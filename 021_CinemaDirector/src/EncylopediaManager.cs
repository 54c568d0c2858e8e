/*
 * On Awake, switches the screen manager to EncyclopediaScreen with null infos.
 */
using UnityEngine;

public class EncylopediaManager : MonoBehaviour 
{
    void Awake()
    {
        UnityScreenManagerGame.Instance.ChangeScreen(EScreen.EncyclopediaScreen, null, true);
    }

}
