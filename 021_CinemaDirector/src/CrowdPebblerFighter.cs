/*
 * Sets up a pebbler fighter with one randomly picked crowd material on all its renderers, and
 * plays no death effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrowdPebblerFighter : PebblerFighter
{
    public CrowdPebblerFighter() { }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        List<Material> crowdColor = (mData as CrowdPebblerFighterData).m_CrowdColor;
        List<Renderer> RendererList = (VisualReference as CrowdPebblerFighterVisualReference).RendererList;
        // Integer Range excludes the max, so ids run 0 to Count-1; one id shared by every renderer
        // keeps the fighter a single colour.
        int randomColorId = UnityEngine.Random.Range(0, crowdColor.Count);
        for (int i = 0; i < RendererList.Count; ++i)
        {
            RendererList[i].material = crowdColor[randomColorId];
        }
    }

    protected override void PlayDeathFX()
    {
        //No death FX, it's of the scene only
    }
}
