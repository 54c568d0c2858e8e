/*
 * Bundle system startup operation: an IAsyncOperation that also raises OnProgress with IProgress
 * updates.
 */
using System;
using System.Collections;


namespace BelmeZa.CommonInterface.AssetBundleService
{
    public interface IAssetBundleSystemInit : IAsyncOperation, IEnumerator, IDisposable
    {
        event Action<IProgress> OnProgress;
    }
}
