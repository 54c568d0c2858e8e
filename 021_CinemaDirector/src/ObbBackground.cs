using UnityEngine;

/// <summary>
/// The background shown while the expansion files are fetched at start; removed once the game
/// shows its own screens.
/// </summary>
public class ObbBackground : MonoBehaviour
{
    private static ObbBackground s_Instance;

    public static ObbBackground Instance
    {
        get { return s_Instance; }
    }

    private void Awake()
    {
        s_Instance = this;
    }

    public void Remove()
    {
        s_Instance = null;
        Destroy(gameObject);
    }
}
