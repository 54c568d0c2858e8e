/*
 * Live state of one bundle as exposed by IAssetBundleMetrics: download and open flags, download
 * percent, listed versus loaded content, and its dependencies, which nest as further
 * IRuntimeBundleMetric objects.
 */
using System.Collections.Generic;

namespace BelmeZa.CommonInterface.AssetBundleService
{
    public interface IRuntimeBundleMetric
    {
        IBundleInfo Bundle { get; }
        bool KeepOpen { get; set; }
        bool IsOpeningAsync { get; set; }
        bool IsDownloadingBundle { get; set; }
        float DownloadPercent { get; set; }
        bool IsLoadingFromFile { get; set; }
        bool IsOpen { get; set; }
        bool DependenciesAreOpened { get; set; }
        IList<string> BundleContent { get; }
        IList<string> LoadedContent { get; set; }
        IList<IRuntimeBundleMetric> Dependency { get; set; }
    }
}
