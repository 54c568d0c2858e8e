/*
 * Cancellable, disposable async step that is driven as an IEnumerator and exposes running,
 * completion, cancellation, progress and any captured Exception.
 */
using System;
using System.Collections;

namespace BelmeZa.CommonInterface.AssetBundleService
{
    public interface IAsyncOperation : IEnumerator, IDisposable
    {
        Exception Exception { get; }
        bool IsRunning { get; set; }
        bool Complete { get; set; }
        IProgress Progress { get; set; }
        bool Canceled { get; set; }
        void Start();
        void Cancel();
    }
}
