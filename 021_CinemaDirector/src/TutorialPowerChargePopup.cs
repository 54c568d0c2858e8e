using BelmeZa;
using UnityEngine;

/// <summary>
/// Combat tutorial popup explaining an attack; it shows the panel of the attack type it is given.
/// </summary>
public class TutorialPowerChargePopup : UIScreen
{
    public enum ETutorialAttackType
    {
        None,
        KnightCharge,
        Dash,
        GPIBoulder,
        GPIBarrel,
        GPIRockPillar,
        GPIRockWall,
        StoneArmor,
        GPIUnluckySquirebot
    }

    /// <summary>
    /// One panel per attack type, in enum order; None shows no panel.
    /// </summary>
    public GameObject[] m_Panels = new GameObject[0];

    public override void InitInfos(object aInfos)
    {
        base.InitInfos(aInfos);
        ETutorialAttackType vAttackType = aInfos is ETutorialAttackType ? (ETutorialAttackType)aInfos : ETutorialAttackType.None;
        for (int i = 0; i < m_Panels.Length; i++)
        {
            m_Panels[i].SetActive(i == (int)vAttackType);
        }
    }

    public void Hide()
    {
        ScreenManager.Instance.HideScreen(this);
    }
}
