using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// Save format: the save version (int) then the save data as JSON text, in binary. The JSON holds
/// the instance fields of the save classes, as the engine serializes them.
/// </summary>
internal class SaveGameSerializer
{
    private class FieldsResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type aType)
        {
            return aType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                .Cast<MemberInfo>().ToList();
        }

        protected override JsonProperty CreateProperty(MemberInfo aMember, MemberSerialization aMemberSerialization)
        {
            JsonProperty vProperty = base.CreateProperty(aMember, aMemberSerialization);
            vProperty.Readable = true;
            vProperty.Writable = true;
            return vProperty;
        }
    }

    private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
    {
        ContractResolver = new FieldsResolver(),
        ObjectCreationHandling = ObjectCreationHandling.Replace
    };

    /// <summary>
    /// Without aSaveGameData, a new save is filled from every manager. aUpdateTimeStamp stamps the
    /// save with the current time; aUpdateVersion writes the current save and app versions.
    /// </summary>
    public byte[] WriteJSONSaveToBinaryFormat(bool aUpdateTimeStamp, bool aUpdateVersion, SaveGameData aSaveGameData)
    {
        SaveGameData vData = aSaveGameData ?? CollectSaveGameData();
        if (aUpdateTimeStamp)
        {
            vData.m_SaveTimeStamp = UnbiasedTime.Instance.UtcNow().Ticks;
        }
        if (aUpdateVersion)
        {
            vData.m_SaveVersion = SaveManager.SAVE_VERSION_3_0;
            vData.m_LastPlayedVersion = ApplicationManager.VersionData.CompleteVersionDigit;
        }
        using (MemoryStream vStream = new MemoryStream())
        {
            BinaryWriter vWriter = new BinaryWriter(vStream);
            vWriter.Write(vData.m_SaveVersion);
            vWriter.Write(JsonConvert.SerializeObject(vData, s_Settings));
            vWriter.Flush();
            return vStream.ToArray();
        }
    }

    /// <summary>
    /// Throws when the data is not a save.
    /// </summary>
    public SaveGameData ReadSaveData(BinaryReader aReader, string aUserName)
    {
        aReader.ReadInt32();
        SaveGameData vData = JsonConvert.DeserializeObject<SaveGameData>(aReader.ReadString(), s_Settings);
        vData.m_UserName = aUserName;
        return vData;
    }

    private SaveGameData CollectSaveGameData()
    {
        SaveGameData vData = new SaveGameData();
        vData.m_Initialized = true;
        vData.m_UserName = SaveManager.Instance.LegoIDUserName;
        ISavedGameDataApplicator[] vApplicators = new ISavedGameDataApplicator[]
        {
            ProgressionManager.Instance, CraftingManager.Instance, InventoryManager.Instance, AnalyticsManager.Instance,
            CheatManagerNex.Instance, LegoIdManager.Instance, NotifIconManager.Instance, QuestManager.Instance,
            ShopManager.Instance, GoldenSheepManager.Instance, OnboardingManager.Instance, RandomMissionTimerManager.Instance
        };
        for (int i = 0; i < vApplicators.Length; i++)
        {
            vApplicators[i].ApplyToSaveGameData(vData);
        }
        vData.m_VersionPlayed = new List<int>(SaveManager.Instance.m_VersionPlayed);
        return vData;
    }
}
