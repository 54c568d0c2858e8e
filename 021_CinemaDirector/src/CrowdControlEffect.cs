using BelmeZa;
using UnityEngine;

/// <summary>
/// A crowd control effect that disables another class from being added or destroyed.
/// Only one crowd control effect can exist at a time. Only if it has higher priority
/// than the existing crowd control can it replace one.
/// While a crowd control effect is disabling an action another class must take control to 
/// initiate that action. 
/// </summary>
public class CrowdControlEffect : StatusEffect
{
    /// <summary>
    /// Carries no behaviour of its own, and the type exists to be checked and derived from by other
    /// classes.
    /// </summary>
    public CrowdControlEffect()
    {
    }
}
