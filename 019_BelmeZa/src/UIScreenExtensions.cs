namespace BelmeZa
{
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Contains method to find which raycasters should emit during a UIScreen activity
    /// </summary>
    public static class UIScreenExtensions
    {
        /// <summary>
        /// Gets all the UI raycasters that are on the screen
        /// </summary>
        /// <param name="aScreen">The screen.</param>
        public static IEnumerable<MonoBehaviour> GetBaseRaycasters( this UnityBehaviour aScreen)
        {
            // Includes raycasters on the screen's own object, but leaves out those on inactive
            // children.
            return aScreen.gameObject.GetComponentsInChildren<BaseRaycaster>();
        }
    }
}
