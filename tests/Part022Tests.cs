/*
 * Tests run the editor and Android controllers behind one interface, then check the values their
 * plug-in class keeps in static members. They also drive the OBB downloader with a new temporary
 * folder as its expansion file path, and the path is cleared again on dispose.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class Part022Tests : IDisposable
{
	readonly string m_Folder = Path.Combine(Path.GetTempPath(), "Part022Obb-" + Guid.NewGuid().ToString("N"));

	public Part022Tests()
	{
		EngineLoop.Reset();
		if (Directory.Exists(m_Folder)) Directory.Delete(m_Folder, true);
		Directory.CreateDirectory(m_Folder);
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		// Cleared so that no later test sees this folder as the expansion path.
		GooglePlayDownloader.ExpansionFilePath = null;
		Directory.Delete(m_Folder, true);
	}

	[Fact]
	public void CrittercismControllersAndObbDownloaderRunAgainstTheirPlugIns()
	{
		ICrittercism lEditor = new CrittercismEditorController();
		lEditor.Init("app");
		lEditor.LoggingBreadcrumbs("editor");
		ICrittercism lAndroid = new CrittercismAndroidController();
		lAndroid.Init("app");
		lAndroid.BeginTransaction("boot");
		lAndroid.FailTransaction("boot");
		lAndroid.LoggingBreadcrumbs("menu");
		Assert.Equal("app", CrittercismAndroid.AppID);
		Assert.Equal("failed", CrittercismAndroid.Transactions["boot"]);
		Assert.Equal(new[] { "menu" }, CrittercismAndroid.Breadcrumbs);

		var lObb = new GameObject("Obb").AddComponent<ObbDownloader>();
		Assert.False(lObb.IsStorageAvailable());
		GooglePlayDownloader.ExpansionFilePath = m_Folder;
		// Storage counts as available only once an expansion path is set.
		Assert.True(lObb.IsStorageAvailable());
		Assert.False(lObb.IsObbAlreadyDownloaded());

		bool lDone = false;
		lObb.LoadingDone += () => lDone = true;
		lObb.StartCoroutine(lObb.DownloadObb());
		EngineLoop.Step(30);
		Assert.Equal(1, GooglePlayDownloader.FetchCount);
		// After 30 frames one fetch has been made, and LoadingDone has not fired while no file
		// exists.
		Assert.False(lDone);

		// Writing "main.1.game.obb" into the folder makes the downloader see the file as present;
		// within 30 more frames LoadingDone has fired.
		File.WriteAllBytes(Path.Combine(m_Folder, "main.1.game.obb"), new byte[] { 1, 2, 3 });
		EngineLoop.Step(30);
		Assert.True(lObb.IsObbAlreadyDownloaded());
		Assert.True(lDone);
	}
}
