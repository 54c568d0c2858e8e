using UnityEngine;
using BelmeZa;

public class MapBird : MonoBehaviour
{
    private Transform mFrightener;
    private bool mAlreadyFrightened;

    private void Start()
    {
        // Expects an object named WorldMapFortrex in the scene.
        mFrightener = GameObject.Find("WorldMapFortrex").transform;
    }

    private void Update()
    {
        // Within 8 units of that object the sound plays once, and the flag keeps it from playing
        // again.
        if(!mAlreadyFrightened && Vector3.Distance(transform.position, mFrightener.position) < 8.0f)
        {
            mAlreadyFrightened = true;
            //SFX_Bird
            AudioManager.Instance.PlaySound(GameAudioManager.eGameSFX.Birds, transform);
            // The script then destroys itself: the bird has nothing more to do.
            Destroy(this);
        }
    }
}
