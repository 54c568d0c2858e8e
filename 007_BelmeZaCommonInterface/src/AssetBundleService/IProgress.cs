/*
 * Progress node with absolute current and total values, a derived Percent, and child nodes that
 * form a tree.
 */
using System.Collections.Generic;

namespace BelmeZa.CommonInterface.AssetBundleService
{
    public interface IProgress
    {
        List<IProgress> Children { get; }
        float AbsoluteCurrent { get; set; }
        float AbsoluteTotal { get; set; }
        float Percent { get; }
    }
}
