/*
 * Fills the Merlok bonus-stat popup from the data MerlockPowerDisplay sends, and closes it through
 * the back button or the close action.
 */
using System;
using System.Collections.Generic;
using BelmeZa;

public class PopupMerlokBonusStats : UIScreen
{
	public Action OnCloseRequested;
    public List<BonusStatDisplay> m_BonusStatDisplayList;

    private GenericPowerData m_MerlokPowerData;
    private List<int> m_IndexesToAnimate;
    
    public override void InitInfos(object aInfos)
    {
        // Expects an object array holding the power data and then a list of slot indexes. Each
        // linked power is shown in its row, with the animate flag set for the listed indexes.
        // Linked powers beyond the row count are skipped.
        object[] infos = (object[]) aInfos;

        if (infos != null)
        {
            m_MerlokPowerData = infos[0] as GenericPowerData;
            m_IndexesToAnimate = infos[1] as List<int>;
            for (int i = 0; i < m_MerlokPowerData.m_LinkedPowers.Length; i++)
            {
                if (m_BonusStatDisplayList.Count > i)
                {
                    m_BonusStatDisplayList[i].Setup(m_MerlokPowerData.m_LinkedPowers[i], i, m_IndexesToAnimate.Contains(i));
                }
            }
        }
        
        base.InitInfos(aInfos);
    }

    private void OnEnable ()
	{
		MonoSingleton<InputManager>.Instance.RegisterBackButton( OnCloseClicked );
	}
	
	public void OnCloseClicked()
	{
		// Unregistering first keeps a later back press from calling this again after the popup is
		// hidden.
		MonoSingleton<InputManager>.Instance.UnregisterBackButton( OnCloseClicked );
        
        if (OnCloseRequested != null)
        {
            OnCloseRequested();
        }
		MonoSingleton<PopupManagerGame>.Instance.HidePopup( EScreen.MerlokPowerStatPopup, this );
	}
}
