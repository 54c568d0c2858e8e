/*
 * Asynchronous byte storage whose results come back through EAsyncResult callbacks.
 */
using System;

public interface IStorageProvider
{
    void Read(Action<EAsyncResult, byte[]> aResponseHandler);
    void Write(byte[] aData, Action<EAsyncResult> aResponseHandler = null);
    void Clear(Action<EAsyncResult> aResponseHandler = null);
}
