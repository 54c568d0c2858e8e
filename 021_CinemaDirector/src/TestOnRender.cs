using UnityEngine;

/// <summary>
/// Reads the Renderer each frame and does nothing with the result.
/// </summary>
public class TestOnRender : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        Renderer lRenderer = GetComponent<Renderer>();
        if (lRenderer == null)
        {
        }
    }
}
