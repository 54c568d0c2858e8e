/*
 * Empty MechData subclass that adds no fields or behaviour.
 */
using UnityEngine;

public class AxlMechData : MechData
{

}
