/*
 * Its members match Unity Component's transform and gameObject, so a MonoBehaviour implements it
 * with no extra code.
 */
using UnityEngine;

namespace BelmeZa.CommonInterface.Unity
{
    public interface IBaseUnityBehaviour
    {
        Transform transform { get; }
        GameObject gameObject { get; }
    }
}
