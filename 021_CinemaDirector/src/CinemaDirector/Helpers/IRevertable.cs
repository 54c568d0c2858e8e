using UnityEngine;

namespace CinemaDirector.Helpers
{
    /// <summary>
    /// Anything that will Revert should be Interfaced
    /// </summary>
    interface IRevertable
    {
        /// <summary>
        /// Returns the state to restore when the cutscene reverts.
        /// </summary>
        RevertInfo[] CacheState();
        RevertMode RuntimeRevertMode { get; set; }
        RevertMode EditorRevertMode { get; set; }
    }
}
