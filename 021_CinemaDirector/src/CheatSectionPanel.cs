using UnityEngine;

/// <summary>
/// Base of the cheat screen's section panels; a panel is shown by activating it.
/// </summary>
public class CheatSectionPanel : MonoBehaviour
{
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }
}
