/*
 * Drives ResourcesLoader's bundle updates against a local HTTP server that runs on a background
 * thread. Publish and PublishConfig write bundles and a config into the server's file table under
 * en/V<version>/ paths, and return the settings that point the loader at them. Run steps the
 * engine until a loader coroutine finishes. Each test then checks which bundles are available, the
 * bundle version, the text served for an RData, the paths requested and the errors the loader
 * raised. Dispose unhooks the static error event, resets the engine, stops the server and deletes
 * the test's data folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BelmeZa;
using OptimizedSerialization;
using UnityEngine;
using Xunit;

public class Part016Tests : IDisposable
{
    /// <summary>
    /// The bundle server stand-in: serves the files it is given under 127.0.0.1 and notes each request.
    /// </summary>
    class BundleServer : IDisposable
    {
        readonly HttpListener m_Listener = new HttpListener();
        public readonly Dictionary<string, byte[]> m_Files = new Dictionary<string, byte[]>();
        public readonly List<string> m_Requests = new List<string>();
        public readonly string m_Root;

        public BundleServer()
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped so HttpListener
            // can take that same port for its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            m_Root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            m_Listener.Prefixes.Add(m_Root);
            m_Listener.Start();
            // A background thread does not keep the process alive after the listener closes.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, which ends the loop and the
                // thread.
                try { context = m_Listener.GetContext(); } catch (Exception) { return; }
                string path = context.Request.Url.AbsolutePath.TrimStart('/');
                byte[] data;
                // The request log and the file lookup happen under the same lock, one pair per
                // request.
                lock (m_Files) { m_Requests.Add(path); m_Files.TryGetValue(path, out data); }
                // An unpublished path is answered 404 with no body.
                context.Response.StatusCode = data == null ? 404 : 200;
                if (data != null) context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        public void Dispose() { m_Listener.Close(); }
    }

    /// <summary>
    /// An empty component that only hosts the coroutines Run starts.
    /// </summary>
    class Runner : MonoBehaviour { }

    const string ConfigName = "AssetsBundle-Test.bytes";
    readonly string m_Dir = Path.Combine(Path.GetTempPath(), "Part016-" + Guid.NewGuid().ToString("N"));
    readonly string m_OldDir = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
    readonly BundleServer m_Server = new BundleServer();
    readonly List<ResourcesLoader.AssetBundleError> m_Errors = new List<ResourcesLoader.AssetBundleError>();

    public Part016Tests()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_Dir);
        ResourcesLoader.OnAssetBundleError += OnError;
    }

    public void Dispose()
    {
        // The event is static and outlives this object, so the handler is removed first.
        ResourcesLoader.OnAssetBundleError -= OnError;
        EngineLoop.Reset();
        m_Server.Dispose();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_OldDir);
        Directory.Delete(m_Dir, true);
    }

    void OnError(ResourcesLoader.AssetBundleError aError, string aFile, string aMessage) { m_Errors.Add(aError); }

    /// <summary>
    /// An RData as a bundle config lists it: GUID with its table entry.
    /// </summary>
    static RData Entry(string guid, string name)
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        // Writes the four strings in the order RData.Read takes them, then reads them back, giving
        // an RData as the loader reads it from a config.
        foreach (string value in new[] { guid, "Bundled", name, typeof(TextAsset).FullName }) OptzSerializer<string>.Write(writer, value);
        // Rewound so Read starts at the first string.
        stream.Position = 0;
        var data = new RData(string.Empty);
        data.Read(new BinaryReader(stream));
        return data;
    }

    /// <summary>
    /// Publishes a bundle holding one text asset, and returns its entry for the config.
    /// </summary>
    BundleInfos Publish(string folder, int version, string name, string text)
    {
        byte[] bundle = Encoding.UTF8.GetBytes("{\"assets\": {\"Bundled/" + name + "\": \"" + text + "\"}}");
        m_Server.m_Files[folder + "/V" + version + "/Bundled/" + name + ".assetbundle"] = bundle;
        // The size and MD5 are taken from the exact bytes served, so they match what the loader
        // downloads.
        var infos = new BundleInfos("Bundled/" + name + ".assetbundle", version, bundle.Length, ObreVik.MD5Hash.GetHash(bundle), false, 0, string.Empty);
        infos.m_BundleData.Add(new BundleData { m_RData = Entry("guid-" + name, name) });
        return infos;
    }

    AssetBundleSettings PublishConfig(int version, params BundleInfos[] bundles)
    {
        // The config requires an app version of at least 2; the settings below give 2, and
        // FailedUpdatesAreReported lowers it to 1.
        var config = new AssetBundleData { m_BundleVersion = version, m_MinimumAppVersion = 2 };
        config.m_AssetBundleInfos.AddRange(bundles);
        var stream = new MemoryStream();
        config.Write(new BinaryWriter(stream));
        // The config sits in the config version's folder, which is also the root the settings
        // point at.
        m_Server.m_Files["en/V" + version + "/" + ConfigName] = stream.ToArray();
        var settings = ScriptableObject.CreateInstance<AssetBundleSettings>();
        settings.m_AssetsBundleRoot = m_Server.m_Root + "en/V" + version + "/";
        settings.m_AssetsBundleName = ConfigName;
        settings.mAppVersion = 2;
        return settings;
    }

    static ResourcesLoader StartLoader()
    {
        // A ProfileManager exists before the loader is first fetched; LoadConfig then reads any
        // local config left by an earlier session.
        new GameObject("Profiles").AddComponent<ProfileManager>();
        ResourcesLoader loader = ResourcesLoader.Instance;
        loader.LoadConfig();
        return loader;
    }

    static void Run(Coroutine routine)
    {
        bool done = false;
        // A Coroutine can only be waited on from another coroutine, so WaitFor runs on a throwaway
        // Runner and sets done when the routine ends.
        new GameObject("Runner").AddComponent<Runner>().StartCoroutine(WaitFor(routine, () => done = true));
        // At most 100 frames; a routine still running after that fails the assertion below.
        for (int i = 0; i < 100 && !done; i++) EngineLoop.Step();
        Assert.True(done);
    }

    static IEnumerator WaitFor(Coroutine routine, Action done)
    {
        yield return routine;
        done();
    }

    static void Update(ResourcesLoader loader, AssetBundleSettings settings)
    {
        Run(loader.UpdateRData(settings));
        Run(loader.CheckForUpdates(settings));
        Run(loader.UpdateAllBundle());
    }

    static string TextOf(string name)
    {
        var data = new RData("guid-" + name);
        Run(data.Load());
        return ((TextAsset)data.target).text;
    }

    [Fact]
    public void BundlesAreUpdatedFromTheServerAndServeTheirRData()
    {
        ResourcesLoader loader = StartLoader();
        Assert.False(loader.LocalConfigExist);
        BundleInfos texts = Publish("en", 3, "Texts", "hello");
        AssetBundleSettings settings = PublishConfig(3, texts, Publish("en", 3, "More", "more"));
        Run(loader.UpdateRData(settings));
        Run(loader.CheckForUpdates(settings));
        // Both bundles are queued on first contact, so the update size exceeds Texts alone.
        Assert.True(loader.UpdateSize > texts.m_Size);
        Run(loader.UpdateAllBundle());
        Assert.True(loader.IsBundleAvailable("Bundled/Texts", "Bundled/More"));
        Assert.Equal(3, loader.AssetBundleVersion);
        Assert.Equal("hello", TextOf("Texts"));

        // The next session reads the local config and serves from an opened bundle.
        EngineLoop.Reset();
        loader = StartLoader();
        Assert.True(loader.IsBundleAvailable("Bundled/Texts"));
        Assert.Equal(3, loader.AssetBundleVersion);
        loader.OpenBundle("Bundled/More");
        // With the bundle opened, the RData's target is read at once, without a Load coroutine.
        Assert.Equal("more", ((TextAsset)new RData("guid-More").target).text);
        loader.CloseBundle("Bundled/More");

        // Only the bundle that changed is downloaded again.
        m_Server.m_Requests.Clear();
        Update(loader, PublishConfig(4, Publish("en", 4, "Texts", "hello again"), Publish("en", 3, "More", "more")));
        // Only Texts changed, from version 3 to 4. The config is fetched once by UpdateRData and
        // once by CheckForUpdates, then only Texts.assetbundle is downloaded; More keeps version 3
        // and is never requested.
        Assert.Equal(new[] { "en/V4/" + ConfigName, "en/V4/" + ConfigName, "en/V4/Bundled/Texts.assetbundle" }, m_Server.m_Requests);
        Assert.Equal("hello again", TextOf("Texts"));

        // A second update in the same session.
        Update(loader, PublishConfig(5, Publish("en", 4, "Texts", "hello again"), Publish("en", 5, "More", "more again")));
        Assert.Equal(5, loader.AssetBundleVersion);
        Assert.Equal("more again", TextOf("More"));
        Assert.Empty(m_Errors);
    }

    [Fact]
    public void AQueuedUpdateAloneTakesNewBundlesAndNewerVersions()
    {
        // Without UpdateRData first: the check queues a bundle never seen, then a newer version of it once valid.
        ResourcesLoader loader = StartLoader();
        // CheckForUpdates alone queues a bundle that has no local record yet.
        Run(loader.CheckForUpdates(PublishConfig(3, Publish("en", 3, "Texts", "hello"))));
        Run(loader.UpdateAllBundle());
        Assert.True(loader.IsBundleAvailable("Bundled/Texts"));
        Run(loader.CheckForUpdates(PublishConfig(4, Publish("en", 4, "Texts", "hello again"))));
        Run(loader.UpdateAllBundle());
        Assert.Equal("hello again", TextOf("Texts"));
        Assert.Empty(m_Errors);
    }

    [Fact]
    public void FailedUpdatesAreReported()
    {
        ResourcesLoader loader = StartLoader();
        AssetBundleSettings settings = PublishConfig(3, Publish("en", 3, "Texts", "hello"));

        // An app older than the config's minimum takes nothing from it.
        settings.mAppVersion = 1;
        Run(loader.UpdateRData(settings));
        Assert.Equal(ResourcesLoader.AssetBundleError.DeprecatedApplication, Assert.Single(m_Errors));
        Assert.False(loader.LocalConfigExist);

        // A download that fails leaves the bundle unavailable.
        settings.mAppVersion = 2;
        m_Errors.Clear();
        Run(loader.UpdateRData(settings));
        Run(loader.CheckForUpdates(settings));
        // Closing the listener makes every later request fail, so the queued download cannot
        // complete.
        m_Server.Dispose();
        Run(loader.UpdateAllBundle());
        Assert.Equal(ResourcesLoader.AssetBundleError.DownloadFailed, Assert.Single(m_Errors));
        Assert.False(loader.IsBundleAvailable("Bundled/Texts"));
    }

    [Fact]
    public void DownloadWatchEndsWithTheUpdate()
    {
        ResourcesLoader loader = StartLoader();
        Update(loader, PublishConfig(3, Publish("en", 3, "Texts", "hello")));
        int logs = 0;
        // Counts log lines that mention the parallel download check; none may appear in the five
        // frames after the update, which shows the watch has ended.
        Application.LogCallback count = (message, stack, type) => { if (message.Contains("CheckParallelDownload")) logs++; };
        Application.logMessageReceived += count;
        EngineLoop.Step(5);
        Application.logMessageReceived -= count;
        Assert.Equal(0, logs);
    }

    [Fact]
    public void ABundleTheServerAnswersWithAnHttpErrorIsNotTaken()
    {
        // The config lists a bundle the server does not have: its 404 fails the download.
        ResourcesLoader loader = StartLoader();
        AssetBundleSettings settings = PublishConfig(3, Publish("en", 3, "Texts", "hello"));
        m_Server.m_Files.Remove("en/V3/Bundled/Texts.assetbundle");
        Update(loader, settings);
        Assert.Equal(ResourcesLoader.AssetBundleError.DownloadFailed, Assert.Single(m_Errors));
        Assert.False(loader.IsBundleAvailable("Bundled/Texts"));
    }
}
