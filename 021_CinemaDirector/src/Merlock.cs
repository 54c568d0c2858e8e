/*
 * Plays a character's idle animation with occasional random idle breakers. In the power collection
 * screen it first shifts the character left by an offset scaled to the screen's aspect ratio.
 */
using UnityEngine;
using System.Collections;

public class Merlock : MonoBehaviour
{
    public bool m_IsInPowerCollectionScreen = false;

    // In the power collection showcase, the character is shifted to the right
    // Distance are relative to Rescale methods in Canvases
    public float m_DistanceOffsetX = 1.5f;
	// Use this for initialization
	void Start ()
    {
	    if (m_IsInPowerCollectionScreen)
        {
            switch (DeviceUtil.GetDeviceAspectRatio())
            {
                case EDeviceAspectRatio.Ratio_4_3:
                    // Scales the offset by width over height: on 16:9 the default 1.5 becomes
                    // 2.55, and any ratio not listed keeps 1.5.
                    m_DistanceOffsetX *= 1.3333f;
                    break;
                case EDeviceAspectRatio.Ratio_3_2:
                    m_DistanceOffsetX *= 1.5f;
                    break;
                case EDeviceAspectRatio.Ratio_16_10:
                    m_DistanceOffsetX *= 1.6f;
                    break;
                case EDeviceAspectRatio.Ratio_16_9:
                    m_DistanceOffsetX *= 1.7f;
                    break;
            }

            gameObject.transform.position += Vector3.left * m_DistanceOffsetX;
        }
        StartCoroutine("UpdateIdle");
	}

    IEnumerator UpdateIdle()
    {
        // Start base idle
        GetComponent<Animator>().Play("Idle");

        while (true)
        {
            // Anim randomization
            float randomDelay = Random.Range(6f, 10f);
            // Waits a random 6 to 10 seconds between idle breakers.
            yield return new WaitForSeconds(randomDelay);
            {
                string idleBreakerName = "IdleBreaker1";

                // Integer Random.Range excludes 2, so each idle breaker is picked half the time.
                if (Random.Range(0, 2) == 0)
                {
                    idleBreakerName = "IdleBreaker2";
                }

                GetComponent<Animator>().SetTrigger(idleBreakerName);
            }
        }
    }

    void Update()
    {
    }

}
