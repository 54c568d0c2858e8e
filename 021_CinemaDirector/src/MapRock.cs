/*
 * When an object on the FORTREX layer hits the rock, plays the boulder sound. If both have
 * rigidbodies, it adds the hitter's velocity to the rock as an instant velocity change that
 * ignores mass.
 */
using UnityEngine;
using BelmeZa;

public class MapRock : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        if(collision != null)
        {
            if (collision.gameObject.layer == LayerConstants.FORTREX)
            {
                //SFX_BoulderImpact
                AudioManager.Instance.PlaySound(GameAudioManager.eGameSFX.Boulder, transform);
                if (GetComponent<Rigidbody>() != null && collision.rigidbody != null)
                {
                    GetComponent<Rigidbody>().AddForce(collision.rigidbody.velocity, ForceMode.VelocityChange);
                }
            }
        }
    }
}
