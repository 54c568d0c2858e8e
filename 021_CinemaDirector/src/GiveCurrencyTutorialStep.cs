/*
 * Tutorial step that tops up a currency to RequiredCurrency and can also grant two helmet
 * blueprints. With no dialog, Begin completes at once and Complete grants the currency. With a
 * dialog, the currency is granted when the dialog finishes displaying, and the step completes when
 * the dialog closes.
 */
using UnityEngine;
using BelmeZa;
using UnityEngine.UI;

public class GiveCurrencyTutorialStep : AbstractTutorialStep
{
	public int RequiredCurrency;
	public ECurrencyType CurrencyType;
	public bool GiveHelmetBlueprint;
	public RData									m_ClayHelmetVisorBlueprint  = null;
	public RData                                    m_ClayHelmetHeadgearBlueprint   = null;
    public bool DisableAllButtons;

    public GiveCurrencyTutorialStep()
	{
		
	}

    public override void Begin(bool aReset = false)
    {
        if (DisableAllButtons)
        {
            // Called with its default argument, so every Button-tagged object that carries a
            // ButtonIgloo becomes non-interactable.
            EnableAllButtons();
        }

        base.Begin();

        if(mDialogList != null && mDialogList.Count > 0)
        {
            ShowDialog();
        }
        else
        {
            Complete();
        }
    }

    protected void EnableAllButtons(bool aAreEnabled = false)
    {
        GameObject[] allButtons = GameObject.FindGameObjectsWithTag("Button");

       foreach(GameObject go in allButtons)
       {
            ButtonIgloo button = go.GetComponent<ButtonIgloo>();
            if(button != null)
            {
                button.interactable = aAreEnabled;
            }
       }
    }

    #region Overrides

    public override void Complete()
    {
        // On the dialog path, OnDialogDisplayCompleted has already granted the currency, so it is
        // granted here only when there is no dialog.
        if(mDialogList == null || mDialogList.Count == 0)
        {
            GiveCurrency();
        }
		if(GiveHelmetBlueprint)
		{
			MonoSingleton<InventoryManager>.Instance.AddBlueprintToInventory(m_ClayHelmetVisorBlueprint.target as Blueprint, EEconomyEventLocation.TutorialStep);
			MonoSingleton<InventoryManager>.Instance.AddBlueprintToInventory(m_ClayHelmetHeadgearBlueprint.target as Blueprint, EEconomyEventLocation.TutorialStep);
		}
        base.Complete();
    }

    private void GiveCurrency()
    {
        // Only the shortfall is added. For example, RequiredCurrency 100 with 30 stored gives 70,
        // while 120 stored gives -20 and nothing changes.
        int currencyToGive = RequiredCurrency - MonoSingleton<InventoryManager>.Instance.Wallet.GetStoredCurrencyByType(CurrencyType);
        if (currencyToGive > 0)
        {
            MonoSingleton<InventoryManager>.Instance.Wallet.AddCurrencyByType(CurrencyType, currencyToGive, EEconomyEventLocation.TutorialStep);
        }
    }

    protected override void OnDialogCompleted()
    {
        Complete();
    }

    protected override void OnDialogDisplayCompleted()
    {
        GiveCurrency();
    }
    #endregion

}
