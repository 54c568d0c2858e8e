/*
 * Adds nothing to the base settings, so cosmic zones use only ForbiddenGPIData fields.
 */
using UnityEngine;

public class ForbiddenGPICosmicData : ForbiddenGPIData
{

}
