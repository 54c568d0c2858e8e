/*
 * A base class for list items, with empty virtual hooks for selection, deselection and move start
 * that SnapingScrollList calls. ReturnToPool forwards to ReturnChildrenToPool.
 */
using UnityEngine;

public class SnapingScrollListItem : MonoBehaviour
{
    public virtual void OnSelected()
    {
    }

    public virtual void OnDeselected()
    {
    }

    public virtual void OnStartMove()
    {
    }

    public virtual void ReturnToPool()
    {
        ReturnChildrenToPool();
    }

    public virtual void ReturnChildrenToPool()
    {
    }
}
