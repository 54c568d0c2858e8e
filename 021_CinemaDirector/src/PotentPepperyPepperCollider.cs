/*
 * Trigger relay on the pepper. The entering object's layer becomes a bit (layer 8 gives 256) that
 * is tested against the enemy mask, and a targetable, non-immune, living EnemyController is
 * forwarded to the owning pepper.
 */
using UnityEngine;

public class PotentPepperyPepperCollider : MonoBehaviour
{
    public PotentPepperyPepper pimentParent;

    private void OnTriggerEnter (Collider aCol) 
    {
        int bit = 1 << aCol.gameObject.layer;
        if ((bit & (int)LayerMaskConstants.ENEMY) != 0)
        {
            EnemyController controller = aCol.GetComponent<EnemyController> ();
            if (controller != null && controller.IsTargetable () && !controller.IsImmuneToStatusEffect && !controller.IsDead ()) 
            {
                pimentParent.ApplyEffect (controller);
            }
        }
    }
}
