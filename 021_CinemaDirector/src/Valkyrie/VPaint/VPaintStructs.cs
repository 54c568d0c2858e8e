using System.Runtime.InteropServices;
using UnityEngine;

namespace Valkyrie.VPaint
{
    /// <summary>
    /// Sequential layout keeps the fields in declared order in memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VPaintProgress
    {
        /// <summary>
        /// Runs from 0 to 1 while working; a value of -1 reports an error instead.
        /// </summary>
        public float progress;      // A value [0,1] representing between 0-completed. -1 for error.
        public string message;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VPaintLayerProgress
    {
        public float progress;      // A value [0,1] representing between 0-completed. -1 for error.
        public string message;
        /// <summary>
        /// Holds the new layer only once progress reaches complete.
        /// </summary>
        public VPaintLayer result;  // when progress is complete, this specifies the newly created layer.
    }
}
