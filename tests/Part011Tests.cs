using System;
using System.Collections.Generic;
using BelmeZa;
using BelmeZa.CommonInterface.Common;
using UnityEngine;
using Xunit;

public class Part011Tests : IDisposable
{
    /// <summary>
    /// A created object that needs some frames (m_Frames) before it is complete.
    /// </summary>
    public class SlowAction : MonoBehaviour, IDelayedAction
    {
        public int m_Frames;
        public bool m_Error;
        void Update() { m_Frames--; }
        public bool IsCompleted { get { return m_Frames <= 0; } }
        public bool ErrorFound { get { return m_Error; } }
        public float ValueProgression { get { return 0f; } }
    }

    public void Dispose() { EngineLoop.Reset(); }

    [Fact]
    public void RDataLauncherCreatesItsTargetsOverFrames()
    {
        var go = new GameObject("Launcher");
        go.SetActive(false);
        var launcher = go.AddComponent<RDataLauncher>();
        var list = new List<RData> { new RData("Launcher", "LaunchedA", typeof(GameObject)), new RData("Launcher", "LaunchedA", typeof(GameObject)) };
        launcher.m_List = list;
        launcher.m_ForceDelayed = true;
        var launched = new List<object>();
        int allLaunched = 0;
        launcher.OnTargetLaunched += launched.Add;
        launcher.OnTargetsLaunched += l => allLaunched++;
        go.SetActive(true);

        var counts = new List<int>();
        for (int i = 0; i < 8; i++)
        {
            EngineLoop.Step();
            counts.Add(go.transform.childCount);
        }
        // Preloading yields once per RData and once for the loads, then one object is created a frame.
        Assert.Equal(new[] { 0, 0, 0, 1, 2, 2, 2, 2 }, counts);
        Assert.Equal(2, launched.Count);
        Assert.Equal(1, allLaunched);
        // The launcher removes itself when done, and its cleanup runs then.
        Assert.True(launcher == null);
        Assert.Empty(list);
    }

    [Fact]
    public void DelayedLoaderWaitsForCreatedObjects()
    {
        var root = new GameObject("Root");
        var objects = new List<object> { Resources.Load("Launcher/LaunchedB"), null, Resources.Load("Launcher/LaunchedA") };
        var created = new List<GameObject>();
        var loader = new DelayedLoader(objects, prefab =>
        {
            var go = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)prefab, root.transform);
            created.Add(go);
            return go.GetComponents<IDelayedAction>();
        });
        var ready = new List<object>();
        loader.OnTargetLoaded += ready.Add;

        // LaunchedB needs three frames; the null entry is skipped; LaunchedA is complete at once.
        Assert.True(loader.MoveNext());
        Assert.Single(created);
        Assert.Empty(ready);
        EngineLoop.Step(2);
        Assert.True(loader.MoveNext());
        EngineLoop.Step();
        Assert.False(loader.MoveNext());
        Assert.Equal(2, created.Count);
        Assert.Equal(new[] { objects[0], objects[2] }, ready);

        // An object whose action reports an error does not hold the loader.
        var failing = new List<object> { Resources.Load("Launcher/LaunchedB") };
        var errorLoader = new DelayedLoader(failing, prefab =>
        {
            var go = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)prefab);
            go.GetComponent<SlowAction>().m_Error = true;
            return go.GetComponents<IDelayedAction>();
        });
        Assert.False(errorLoader.MoveNext());

        // Objects complete on creation are all made in one call when forced delay is off.
        var quick = new List<object> { failing[0], failing[0], failing[0] };
        int made = 0;
        var quickLoader = new DelayedLoader(quick, prefab =>
        {
            var go = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)prefab);
            go.GetComponent<SlowAction>().m_Frames = 0;
            made++;
            return go.GetComponents<IDelayedAction>();
        });
        Assert.False(quickLoader.MoveNext());
        Assert.Equal(3, made);
    }
}
