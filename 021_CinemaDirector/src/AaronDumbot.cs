/*
 * Runs the hit logic when an attack finishes; the base attack-done logic runs only through
 * NewEvent.
 */
using BelmeZa;
using UnityEngine;
public class AaronDumbot : MechMasterBot {

    public override void Init(MechMasterData aData, Vector3 aSpawnPos)
    {
        base.Init(aData, aSpawnPos);
    }

    protected override void OnAttackDone()
    {
        OnAttackHit();

    }

    protected void NewEvent(){
        base.OnAttackDone();
    }
}
