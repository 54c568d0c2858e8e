using UnityEngine;

namespace BelmeZa
{
    /// <summary>
	/// Poolable object's interface.
	/// </summary>
    public interface IPoolableObject
    {
        /// <summary>
        /// Called when enters in the pool.
        /// </summary>
        void OnEnterPool();

        /// <summary>
        /// Called when exits the pool.
        /// </summary>
        void OnExitPool();
    }
}
