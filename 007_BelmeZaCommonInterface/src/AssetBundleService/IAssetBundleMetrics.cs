/*
 * Contract for tracking asset bundle activity: a list of registered method calls, announced
 * through MethodCallRegistered, and runtime metrics keyed by IBundleInfo, with a lookup for a
 * single bundle's metric.
 */
using System.Collections.Generic;

namespace BelmeZa.CommonInterface.AssetBundleService
{
    public interface IAssetBundleMetrics
    {
        List<string> RegisteredMethodCalls { get; }
        Dictionary<IBundleInfo, IRuntimeBundleMetric> MetricsByBundle { get; }

        bool Ready { get; }

        void Destroy();

        event System.Action<string> MethodCallRegistered;

        void RegisterMethodCall(string aClassName, string aMethodName, string aAdditionalInfo,
            params string[] aParam);

        void Init();
        IRuntimeBundleMetric GetMetricByBundle(IBundleInfo aBundle);
    }
}
