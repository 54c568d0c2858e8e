using UnityEngine;

//DON'T FORGET TO UPDATE OnDestroy on all new added property
public class AaronMechVisualReference : MechVisualReference
{
    //IMPORTANT  : Don't forget to update OnDestroy if you add new reference slot
    public Transform m_ArrowSpawnReference;

    //###################
    //###### CLEANING FUNCS
    //###################
    protected override void OnDestroy()
    {
        m_ArrowSpawnReference = null;
        base.OnDestroy ();
    }

}
