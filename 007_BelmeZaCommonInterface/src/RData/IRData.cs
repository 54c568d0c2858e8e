/*
 * Reference to a loadable resource: path, name, GUID, type and loaded target, a Load that returns
 * a Unity Coroutine, Dispose, and an RDataValueType that tells what kind of source it is.
 */
using System;
using UnityEngine;

namespace BelmeZa.CommonInterface.RData
{
    public interface IRData
    {
        string path { get; }
        string name { get;  }
        string GUID { get; }
        bool IsLoaded { get; }
        bool IsAvailable { get; }
        Type type { get; }
        UnityEngine.Object target { get; }
        Coroutine Load();
        void Dispose();
        string ResourcesName { get; }
        RDataValueType RDataValueType { get; }
    }
}
