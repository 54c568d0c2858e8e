using System;

/// <summary>
/// A crowd control put on a character: its ID, the behaviour added to the character while it lasts
/// (none for a plain freeze), its priority, the power colour and the parameters given to the
/// behaviour's OnEnter.
/// </summary>
public class CrowdControlledInfo
{
    public string ID;
    public Type BehaviourType;
    public ECrowdControlPriority Priority;
    public EPowerColor PowerColor;
    public object[] Params;
    public CrowdControledBehaviour Behavior;

    public CrowdControlledInfo(string aID, Type aBehaviourType = null, ECrowdControlPriority aPriority = ECrowdControlPriority.MAX, EPowerColor aPowerColor = EPowerColor.NONE, params object[] aParams)
    {
        ID = aID;
        BehaviourType = aBehaviourType;
        Priority = aPriority;
        PowerColor = aPowerColor;
        Params = aParams;
    }

    public CrowdControlledInfo(CrowdControlledInfo aOther) : this(aOther.ID, aOther.BehaviourType, aOther.Priority, aOther.PowerColor, aOther.Params)
    {
    }
}
