/*
 * Passes two parameterless calls on to the linked ShopUIScreen, one for the item label and one for
 * the completion panel.
 */
using UnityEngine;

public class ShopItemUIPanelCallback : MonoBehaviour
{
    public ShopUIScreen m_ShopUI;

    public void RefreshLabel()
    {
        m_ShopUI.SetShopItemLabel();
    }

    public void RefreshCompletionPanel()
    {
        m_ShopUI.RefreshItemsCount();
        m_ShopUI.SetCompletionPanel(true);
    }
}
