/*
 * Firechaser variant that recolours its inherited trail effect with its data's hit colours during
 * setup.
 */
using UnityEngine;

public class ElectrictrailGraveller : FirechaserGloblin
{
    public ElectrictrailGraveller() { }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        ElectrictrailGravellerData data = GetData() as ElectrictrailGravellerData;
        m_Fire.SetFxColor(data.m_HitFXColors);
    }
}
