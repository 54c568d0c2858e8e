using UnityEngine;

/// <summary>
/// Editor context-menu helper that gathers every component under this GameObject, including
/// inactive children, and compares each component's type name with ComponentToFindName.
/// </summary>
public class ComponentFinder : MonoBehaviour
{

    public string ComponentToFindName;

    [ContextMenu("Find gameobject names")]
    void FindComponentAndPrintNames()
    {
        Component[] childrenComponents = gameObject.GetComponentsInChildren<Component>(true);
        foreach (Component component in childrenComponents)
        {
            if (component.GetType().ToString() == ComponentToFindName)
            {
            }
        }
    }
}
