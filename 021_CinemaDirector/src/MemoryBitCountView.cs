/*
 * Keeps a label showing the stored MemoryBit amount. Start reads the current value and subscribes
 * to wallet updates, and OnDestroy unsubscribes so the destroyed view is not called back.
 */
using BelmeZa;
using TMPro;
using UnityEngine;

public class MemoryBitCountView : MonoBehaviour
{
    TextMeshProUGUI mMemoryBitLabel;
    Wallet mInventoryWallet;
    public void Start()
    {
        mInventoryWallet = MonoSingleton<InventoryManager>.Instance.Wallet;
        mInventoryWallet.OnWalletUpdate += OnWalletUpdate;
        mMemoryBitLabel = GetComponent<TextMeshProUGUI>();
        if (mMemoryBitLabel != null)
        {
            mMemoryBitLabel.text = mInventoryWallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit).ToString();
        }
    }
    public void OnDestroy()
    {
        mInventoryWallet.OnWalletUpdate -= OnWalletUpdate;
    }

    void OnWalletUpdate(ECurrencyType aCurrencyType, int newAmount)
    {
        // Updates for other currencies are ignored, and so is every update when the object has no
        // TextMeshProUGUI.
        if (aCurrencyType == ECurrencyType.MemoryBit && mMemoryBitLabel != null)
        {
            mMemoryBitLabel.text = newAmount.ToString();
        }
    }
}
