/*
 * Turns a box trigger into a damage source: Init stores the damage and caster, Start subscribes to
 * the collider's callback, and each knight entering it takes that hit. Without Init first, hits
 * carry zero damage and a null caster.
 */
using BelmeZa;
using UnityEngine;

public class ReexBrotherClothesline : MonoBehaviour
{
    public BoxColliderDelegate m_Collider;
    
    //--- Private
    private int 					m_Damage;
    private CharacterController 	m_Caster;

    public void Init(int aDamage, CharacterController aCaster)
    {
        m_Damage 	= aDamage;
        m_Caster 	= aCaster;
    }

    protected virtual void Start()
    {
        m_Collider.m_OnCollision 	+= OnTriggerEnterDelegate;
        m_Collider.m_Id 			= 0;
    }
    
    protected virtual void OnTriggerEnterDelegate(Collider aOther, int aId)
    {
        KnightController kKnight = aOther.gameObject.GetComponent<KnightController>();
        // Anything without a KnightController is ignored; Unity's bool conversion also treats a
        // destroyed component as false.
        if (kKnight)
        {
            DealDamage(kKnight);
        }
    }

    private void DealDamage(KnightController aKnight)
    {
        HitData kHit = new HitData(m_Damage, m_Caster, null);
        kHit.HitFX = null;
        kHit.FxPoolName = "CombatSpecific";

        aKnight.ReceiveHit(kHit);
    }
}
