/*
 * Contract for a resolution table: a list of tier entries, the tier currently in use, and
 * operations to fill, empty and check that list.
 */
using BelmeZa;
using System.Collections.Generic;

namespace BelmeZa
{
    /// <summary>
    /// Data set for screen resolutions.
    /// </summary>
    public interface IResolutionConfig
    {
        int CurrentResolution
        {
            get;
            set;
        }
        List<ResolutionData> Resolutions
        {
            get;
        }
        void AddResolutions(IEnumerable<ResolutionData> aResolutions);
        void ClearResolutions();
        bool IsDataValid();
    }
}
