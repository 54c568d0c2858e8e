/*
 * Visual reference for this variant; adds nothing to its base.
 */
using UnityEngine;

public class ElectrictrailGravellerVisualReference : FirechaserGloblinVisualReference
{
    public ElectrictrailGravellerVisualReference()
    {
    }
}
