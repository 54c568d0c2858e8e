/*
 * Exercises ProfileManager and its quick and advanced save methods against real files and against
 * PlayerPrefs. Each test object points UNITY_PERSISTENT_DATA_PATH at its own new temporary folder
 * and creates a manager. Most registered sections use Load, Save and Reset callbacks that all work
 * on the single field m_Value, so an assertion on m_Value shows which callback ran last. The usual
 * order is register, save, clear m_Value, load and compare, then reset or delete.
 */
using System;
using System.Collections;
using System.IO;
using BelmeZa;
using OptimizedSerialization;
using UnityEngine;
using Xunit;

/// <summary>
/// Part 015: ProfileManager profiles, quick and advanced saves, file and PlayerPrefs back ends.
/// Each test works in its own persistentDataPath.
/// </summary>
public class Part015Tests : IDisposable
{
	/// <summary>
	/// Kept so Dispose can restore the variable for whatever runs after these tests.
	/// </summary>
	readonly string m_OldPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
	readonly string m_Dir = Path.Combine(Path.GetTempPath(), "Part015_" + Guid.NewGuid().ToString("N"));
	readonly ProfileManager m_Manager;
	string m_Value;

	public Part015Tests()
	{
		EngineLoop.Reset();
		// Set before the manager is created, so every file the tests look for lies under m_Dir.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_Dir);
		m_Manager = NewManager();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_OldPath);
		Directory.Delete(m_Dir, true);
	}

	static ProfileManager NewManager() { return new GameObject("ProfileManager").AddComponent<ProfileManager>(); }
	void Load(BinaryReader aReader, int aVersion) { OptzSerializer<string>.Read(aReader, out m_Value); }
	void Save(BinaryWriter aWriter) { OptzSerializer<string>.Write(aWriter, m_Value); }
	void Reset() { m_Value = "default"; }
	/// <summary>
	/// Wraps the test's three callbacks at version 1; only the path, file, id, user and encryption
	/// flags vary between tests.
	/// </summary>
	SaveMethodGlobal.RegistrationInfo Reg(string aPath, string aFile, string aId, bool aUser, bool aEncrypt)
	{
		return new SaveMethodGlobal.RegistrationInfo(aPath, aFile, aId, Load, Save, Reset, 1, aUser, false, aEncrypt);
	}

	[Fact]
	public void F15_Profiles_AreCreatedListedSelectedAndDestroyed()
	{
		// A folder made by hand under User counts as a profile, and it is listed before the one
		// SelectProfile creates.
		Directory.CreateDirectory(Path.Combine(m_Dir, "User/Bob"));
		m_Manager.SelectProfile("Alice");
		Assert.Equal(new[] { "Bob", "Alice" }, m_Manager.GetProfiles);

		// A new manager after the engine reset still reports Alice, so the selection outlives the
		// manager object.
		EngineLoop.Reset();
		ProfileManager lNext = NewManager();
		Assert.Equal("Alice", lNext.CurrentUser);
		Assert.True(lNext.DestroyProfile("Bob"));
		Assert.False(Directory.Exists(Path.Combine(m_Dir, "User/Bob")));
		Assert.False(lNext.DestroyProfile("Bob"));
		Assert.Equal(new[] { "Alice" }, lNext.GetProfiles);
	}

	[Fact]
	public void F15_QuickAndAdvancedSaves_WriteReadResetAndDelete()
	{
		SaveMethodQuick lQuick = ProfileManager.InstanceQuick;
		lQuick.Register("Options", Load, Save, Reset, 1, false, false);
		m_Value = "quick-secret";
		Assert.Equal(ESaveResult.Success, lQuick.SaveDataToFile("Options", false));
		// The quick file holds no readable copy of the value, unlike the advanced file below,
		// which is saved with encryption off.
		Assert.DoesNotContain("quick-secret", File.ReadAllText(Path.Combine(m_Dir, "Options_Qu.svg")));
		m_Value = null;
		Assert.Equal(ELoadResult.Success, lQuick.LoadDataFromFile("Options", false));
		Assert.Equal("quick-secret", m_Value);
		lQuick.ResetDataFile("Options", false);
		Assert.Equal("default", m_Value);
		Assert.Equal(EDeleteResult.Success, lQuick.DeleteFile("Options", false));
		Assert.Equal(EFileExistsResult.FileNotFound, lQuick.FileExists("Options", false));

		m_Manager.SelectProfile("Alice");
		SaveMethodAdvanced lAdvanced = ProfileManager.InstanceAdvanced;
		lAdvanced.Register(Reg("/Data/", "Inventory", "Inv", true, false));
		m_Value = "plain-sword";
		Assert.Equal(ESaveResult.Success, lAdvanced.SaveDataToFile("/Data/", "Inventory", true));
		// A user file goes under User/<profile>, keeps the registered path, and takes the _Ad
		// suffix where quick files take _Qu.
		string lFile = Path.Combine(m_Dir, "User/Alice/Data/Inventory_Ad.svg");
		Assert.Contains("plain-sword", File.ReadAllText(lFile));
		m_Value = null;
		Assert.Equal(ELoadResult.Success, lAdvanced.LoadDataFromFile("/Data/", "Inventory", true));
		Assert.Equal("plain-sword", m_Value);
		lAdvanced.ResetDataFile("/Data/", "Inventory", true);
		Assert.Equal("default", m_Value);
		Assert.Equal(EDeleteResult.Success, lAdvanced.DeleteFile("/Data/", "Inventory", true));
		Assert.False(File.Exists(lFile));
	}

	[Fact]
	public void F15_PlayerPrefsBackEnd_WritesReadsResetsAndDeletes()
	{
		m_Manager.SetReadWriteMethods(new ReadWriteDataWebPlayer());
		SaveMethodQuick lQuick = ProfileManager.InstanceQuick;
		lQuick.Register("Options", Load, Save, Reset, 1, false, false);
		m_Value = "prefs";
		Assert.Equal(ESaveResult.Success, lQuick.SaveDataToFile("Options", false));
		// This back end stores the file under a key built from the persistent folder, the file
		// name and the quick manager's id, giving a key ending in /Options_Qu.svgQuickManagerId.
		string lKey = m_Manager.Persistent + "/Options_Qu.svgQuickManagerId";
		Assert.True(PlayerPrefs.HasKey(lKey));
		m_Value = null;
		Assert.Equal(ELoadResult.Success, lQuick.LoadDataFromFile("Options", false));
		Assert.Equal("prefs", m_Value);
		lQuick.ResetDataFile("Options", false);
		Assert.Equal("default", m_Value);
		Assert.Equal(EDeleteResult.Success, lQuick.DeleteFile("Options", false));
		Assert.Equal(EFileExistsResult.FileNotFound, lQuick.FileExists("Options", false));
		Assert.False(PlayerPrefs.HasKey(lKey));
	}

	[Fact]
	public void PartialSave_OfPlainFile_KeepsTheOtherSections()
	{
		string lOther = null;
		SaveMethodAdvanced lAdvanced = ProfileManager.InstanceAdvanced;
		lAdvanced.Register(Reg("/", "Shared", "A", false, false));
		lAdvanced.Register(new SaveMethodGlobal.RegistrationInfo("/", "Shared", "B", (r, v) => OptzSerializer<string>.Read(r, out lOther),
			w => OptzSerializer<string>.Write(w, lOther), () => lOther = "none", 1, false, false, false));
		m_Value = "a1";
		lOther = "b1";
		lAdvanced.SaveDataToFile("/", "Shared", false);
		m_Value = "a2";
		lOther = "b2";
		// Only section A is rewritten: the full load then gives A's new a2 but B's earlier b1, so
		// the other section survives the partial save.
		Assert.Equal(ESaveResult.Success, lAdvanced.SavePartialFile("/", "Shared", "A", false));
		lAdvanced.LoadDataFromFile("/", "Shared", false);
		Assert.Equal("a2", m_Value);
		Assert.Equal("b1", lOther);
	}

	IEnumerator LoadAsync(BinaryReader aReader, int aVersion, uint aMaxIterations)
	{
		// Yields once before reading, so a partial load that did not run the enumerator to its end
		// would leave m_Value null at the assertion.
		yield return null;
		Load(aReader, aVersion);
	}

	[Fact]
	public void PlayerPrefsPartialLoad_RunsAsyncLoadCallbacks()
	{
		m_Manager.SetReadWriteMethods(new ReadWriteDataWebPlayer());
		SaveMethodAdvanced lAdvanced = ProfileManager.InstanceAdvanced;
		lAdvanced.Register(new SaveMethodGlobal.RegistrationInfo("/", "Web", "A", LoadAsync, 10, Save, Reset, 1, false, false));
		m_Value = "web";
		lAdvanced.SaveDataToFile("/", "Web", false);
		m_Value = null;
		Assert.Equal(ELoadResult.Success, lAdvanced.LoadPartialFromFile("/", "Web", "A", false));
		Assert.Equal("web", m_Value);
	}

	[Fact]
	public void PartialLoad_OfAnUnregisteredManager_IsNoRegistration()
	{
		SaveMethodAdvanced lAdvanced = ProfileManager.InstanceAdvanced;
		lAdvanced.Register(Reg("/", "Shared", "A", false, false));
		m_Value = "a1";
		lAdvanced.SaveDataToFile("/", "Shared", false);
		// Id B was never registered on this file, and the partial load reports that instead of
		// reading anything.
		Assert.Equal(ELoadResult.NoRegistrationForFile, lAdvanced.LoadPartialFromFile("/", "Shared", "B", false));
	}

	[Fact]
	public void Load_OfMissingFile_ResetsTheSections()
	{
		ProfileManager.InstanceQuick.Register("Missing", Load, Save, Reset, 1, false, false);
		m_Value = "stale";
		// A missing file still calls Reset on the registered section, so the stale value becomes
		// default.
		Assert.Equal(ELoadResult.FileNotFound, ProfileManager.InstanceQuick.LoadDataFromFile("Missing", false));
		Assert.Equal("default", m_Value);
	}

	[Fact]
	public void Load_OfPlainFileRegisteredEncrypted_IsReadError()
	{
		SaveMethodQuick lQuick = ProfileManager.InstanceQuick;
		lQuick.Register("Options", Load, Save, Reset, 1, false, false, false);
		m_Value = "plain";
		lQuick.SaveDataToFile("Options", false);
		lQuick.Unregister("Options", false);
		lQuick.Register("Options", Load, Save, Reset, 1, false, false, true);
		// The same plain bytes, read as encrypted, fail as a read error.
		Assert.Equal(ELoadResult.ReadFileError, lQuick.LoadDataFromFile("Options", false));
	}

	[Fact]
	public void UserSave_AfterCurrentProfileDestroyed_NeedsAProfile()
	{
		m_Manager.SelectProfile("Alice");
		ProfileManager.InstanceAdvanced.Register(Reg("/", "Inventory", "Inv", true, true));
		Assert.True(m_Manager.DestroyProfile("Alice"));
		// Destroying the selected profile leaves no current user, so a user file can no longer be
		// saved.
		Assert.Equal(ESaveResult.CurrentUserNotSelected, ProfileManager.InstanceAdvanced.SaveDataToFile("/", "Inventory", true));
	}
}
