/*
 * Checks that an `EnumMapper` loaded from a JSON resource re-keys its stored pairs by enum name.
 * Keys missing from the file map to null, and values no longer in the enum are dropped. The test
 * writes the resource under the base directory's Assets/Resources and removes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelmeZa;
using UnityEngine;
using Xunit;

public class Part010Tests : IDisposable
{
    public enum Kind { A, B, C }
    public class KindMap : EnumMapper<Kind, string> { }

    public void Dispose() { EngineLoop.Reset(); }

    [Fact]
    public void EnumMapperFollowsTheEnumWhenLoaded()
    {
        // Saved with C and A only, plus a value (7) the enum no longer has.
        string dir = Path.Combine(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"), "Resources"), "Part010");
        System.IO.Directory.CreateDirectory(dir);
        // `m_SerializedT` and `m_SerializedU` are parallel arrays: "C" pairs with "c", "A" with
        // "a", and 7 with "gone".
        System.IO.File.WriteAllText(Path.Combine(dir, "KindMap.json"),
            "{\"type\":\"Part010Tests+KindMap\",\"fields\":{\"m_SerializedT\":[\"C\",\"A\",7],\"m_SerializedU\":[\"c\",\"a\",\"gone\"]}}");
        try
        {
            KindMap map = Resources.Load<KindMap>("Part010/KindMap");
            Assert.Equal("a", map[Kind.A]);
            // `B` is not in the file, so it maps to the default null.
            Assert.Null(map[Kind.B]);
            Assert.Equal("c", map[Kind.C]);
            // 7 is no member of `Kind`, so its pair is dropped and the lookup throws.
            Assert.Throws<KeyNotFoundException>(() => map[(Kind)7]);
        }
        finally
        {
            // Deleting in `finally` keeps a failed assertion from leaving the resource behind for
            // other tests.
            System.IO.Directory.Delete(dir, true);
        }
    }
}
