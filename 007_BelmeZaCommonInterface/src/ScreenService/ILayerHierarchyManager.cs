/*
 * Extends IHierarchyManager with parenting of IBaseUnityBehaviour objects and object creation
 * overloads that take a DontDestroyOnLoad flag.
 */
using BelmeZa.CommonInterface.Unity;
using UnityEngine;

namespace BelmeZa.CommonInterface.ScreenService
{
    public interface ILayerHierarchyManager: IHierarchyManager
    {
        void AddToParent(Transform aParent, IBaseUnityBehaviour aObject);

        GameObject CreateObject(bool aDontDestroyOnLoad);

        GameObject CreateObject(string aName, bool aDontDestroyOnLoad);
    }
}
