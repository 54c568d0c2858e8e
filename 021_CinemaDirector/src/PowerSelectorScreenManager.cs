/*
 * Opens the power selector screen through the screen manager when this object starts.
 */
using BelmeZa;

public class PowerSelectorScreenManager : UnityEngine.MonoBehaviour
{
    private void Start()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.PowerSelectorCollection, null);
    }
}
