/*
 * Checks several core utilities: `RuntimeInitializer` spreads registered actions over frames, the
 * GameObject and Transform hierarchy extensions work, `ColorSection` restores `GUI.color`, and
 * `EnumOptionsEnumerator` handles flags and obsolete members.
 */
using System;
using BelmeZa;
using BelmeZa.Core.RuntimeInit;
using BelmeZa.Core.Utils;
using UnityEngine;
using Xunit;

public class Part009Tests : IDisposable
{
    public void Dispose() { EngineLoop.Reset(); }

    /// <summary>
    /// `Old` is marked obsolete so the enumerator can be checked for leaving it out.
    /// </summary>
    [Flags] enum Access { None = 0, Read = 1, Write = 2, [Obsolete] Old = 4 }

    [Fact]
    public void RuntimeInitializerRunsOneActionPerFrame()
    {
        int calls = 0;
        RuntimeInitializer.RegisterForRuntimeInit(() => calls++);
        RuntimeInitializer.RegisterForRuntimeInit(() => calls++);
        var init = new GameObject("init").AddComponent<RuntimeInitializer>();
        // The first action runs as soon as the component is added, so progress is 1 of 2, or 0.5.
        Assert.Equal(1, calls);
        Assert.Equal(0.5f, init.ValueProgression);
        EngineLoop.Step();
        Assert.Equal(2, calls);
        // Both actions have run, but completion is only reported one frame later.
        Assert.False(init.IsCompleted);
        EngineLoop.Step();
        Assert.True(init.IsCompleted);
    }

    [Fact]
    public void ExtensionsWalkTheHierarchy()
    {
        var root = new GameObject("root");
        var child = new GameObject("child");
        var leaf = new GameObject("leaf");
        child.ChangeParent(root);
        leaf.transform.ChangeParent(child);
        Assert.Same(leaf.transform, root.transform.FindChildByName("leaf"));
        Assert.Null(root.transform.FindChildByName("none"));

        // With false, the root keeps layer 0 while the leaf gets layer 5, the bit set in the mask.
        root.SetLayerOnChildren((LayerMask)(1 << 5), false);
        Assert.Equal(0, root.layer);
        Assert.Equal(5, leaf.layer);

        // An existing component is returned instead of a second one being added.
        Assert.Same(root.GetComponent<Transform>(), root.AddComponentIfMissing<Transform>());
        Assert.False(root.IsDestroyed());
        // `Destroy` takes effect only at the end of a frame, so `IsDestroyed` turns true after the
        // step.
        UnityEngine.Object.Destroy(root);
        EngineLoop.Step();
        Assert.True(root.IsDestroyed());
    }

    [Fact]
    public void ColourSectionsRestoreAndTagsFormat()
    {
        GUI.color = Color.white;
        using (new ColorSection(Color.red))
            Assert.Equal(Color.red, GUI.color);
        Assert.Equal(Color.white, GUI.color);
        // The channels 1, 0.5, 0 and 1 become FF, 80, 00 and FF, because 0.5 × 255 = 127.5 rounds
        // to 128, or 0x80.
        Assert.Equal("#FF8000FF", new Color(1f, 0.5f, 0f, 1f).ToColorTag());
    }

    [Fact]
    public void EnumOptionsSkipObsoleteAndCombineFlags()
    {
        var options = new EnumOptionsEnumerator<Access>();
        Assert.Equal(new[] { "None", "Read", "Write" }, options.GetNames());
        // Combined flags are named by joining their names with commas.
        Assert.Equal("Read,Write", options.GetName(Access.Read | Access.Write));
        Assert.Equal(Access.Read | Access.Write, options.Parse("Write,Read", Access.None));
        // An obsolete name is not parsed, so the fallback `None` comes back.
        Assert.Equal(Access.None, options.Parse("Old", Access.None));
    }
}
