using UnityEngine;

/// <summary>
/// Handles the magic fluffs in the Scene
/// </summary>
public class MagicFluff : MonoBehaviour
{
    private const uint PARTICLE_LEAF = 0;
    private const uint PARTICLE_SPARKFAST = 1;
    private const uint PARTICLE_SPARKSLOW = 2;

    public void Init(LevelLoader.MagicFluff aMagicFluffParam)
    {
    }

}
