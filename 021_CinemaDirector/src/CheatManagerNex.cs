using System.Collections.Generic;
using System.Reflection;
using BelmeZa;

/// <summary>
/// The game's cheat manager: cheats are active with a valid debug ini. Cheats keep nothing in the
/// save.
/// </summary>
public class CheatManagerNex : AbstractCheatManager, ISavedGameDataApplicator
{
    public bool m_CanSkipCustscene;
    /// <summary>
    /// Colours every enemy is immune to, overriding the challenge's immunities when not empty.
    /// </summary>
    public List<EPowerColor> m_PowerColorList = new List<EPowerColor>();

    public static bool IsCheatActive
    {
        get { return AppDebugIniUtility.IsInstanciated && AppDebugIniUtility.Instance.IsDebugEnabled; }
    }

    public static new CheatManagerNex Instance
    {
        get { return MonoSingleton<CheatManagerNex>.Instance; }
    }

    protected override List<Assembly> Assemblies
    {
        get { return new List<Assembly> { typeof(CheatManagerNex).Assembly }; }
    }

    /// <summary>
    /// The cheat screen is the game's screen (EScreen.CheatScreen) with its section panels, shown and hidden through the
    /// screen manager like the other widget screens.
    /// </summary>
    protected override void ShowCheatsScreen()
    {
        if (UnityScreenManagerGame.Instance.GetScreen(EScreen.CheatScreen) == null)
        {
            UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.CheatScreen);
        }
    }

    public override void HideCheats()
    {
        UnityScreenManagerGame.Instance.HideWidgetScreen(EScreen.CheatScreen);
    }

    /// <summary>
    /// NONE clears the immunities.
    /// </summary>
    public void AddColorImmunity(EPowerColor aColor)
    {
        if (aColor == EPowerColor.NONE)
        {
            m_PowerColorList.Clear();
        }
        else if (!m_PowerColorList.Contains(aColor))
        {
            m_PowerColorList.Add(aColor);
        }
    }

    /// <summary>
    /// Unlocks every zone and saves.
    /// </summary>
    public void UnlockAllLevel()
    {
        for (int i = 0; i < (int)EZone.Count; i++)
        {
            ProgressionManager.Instance.ZoneProgression.UnlockZone((EZone)i, false);
        }
        SaveManager.Instance.SaveGameData();
    }

    public void ApplyFromSaveGameData(SaveGameData aSaveData)
    {
    }

    public void ApplyToSaveGameData(SaveGameData aSaveData)
    {
    }

    public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
    }
}
