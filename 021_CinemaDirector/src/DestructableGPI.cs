/*
 * Base for breakable scene objects; break, push and incoming hits do nothing unless a subclass
 * overrides them.
 */
using UnityEngine;

public abstract class DestructableGPI : HitableObject
{
    public virtual void BreakGPI(Vector3 aBreakOrigin){}
    public virtual void PushGPI(Vector3 aPushOrigin) {}
    public override void ReceiveHit(HitData aHitData) {}
}
