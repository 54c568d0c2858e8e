/*
 * Default scan hook: reports completion at once by invoking the callback.
 */
using UnityEngine;

[System.Serializable]
public class BonusPowerData : PowerData
{
    public virtual void OnScannedBonusPower(System.Action OnCompleteCallback)
    {
        OnCompleteCallback();
    }

}
