/*
 * Creates GameObjects, optionally named, and parents one Transform under another.
 */
using UnityEngine;


namespace BelmeZa.CommonInterface.Unity
{
    public interface IHierarchyManager
    {
        GameObject CreateObject();

        GameObject CreateObject(string aName);

        void AddToParent(Transform aParent, Transform aObject);
    }
}
