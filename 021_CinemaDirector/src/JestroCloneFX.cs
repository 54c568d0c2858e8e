/*
 * Plays the ground effect that brings in Jestro's clones. Init places each tip object at a spawn
 * position, facing the effect's centre, and starts Appear. Appear raises a dissolve value over
 * about one second, then turns on the smoke puffs and asks the Jestro reference to spawn a clone
 * at each position. Disappear then lowers the value and returns the effect to its pool. Kill stops
 * whichever stage is running and returns it early.
 */
using BelmeZa.Extension;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JestroCloneFX : MonoBehaviour
{
    public List<GameObject> m_Tips;
    public GameObject m_ToDissolve;
    public List<GameObject> m_SmokePuffs;

    private Jestro mJestro;

    private List<Vector3> mSpawnPositions;

    public void Init(List<Vector3> aSpawnPositions, Jestro aJestroRef)
    {
        mJestro = aJestroRef;
        mSpawnPositions = aSpawnPositions;

        //Disable all smoke puffs
        for (int i = m_SmokePuffs.Count - 1; i >= 0; i--)
        {
            m_SmokePuffs[i].gameObject.SetActive(false);
        }

        //Move holes to the right position
        for (int i = aSpawnPositions.Count - 1; i >= 0; i--)
        {
            m_Tips[i].transform.position = aSpawnPositions[i];
            //Make them look at the center
            m_Tips[i].transform.LookAt(transform.position, Vector3.up);
        }
        StartCoroutine("Appear");
    }

    public void Kill()
    {
        StopAllCoroutines();
        PlayingFX lFX = GetComponent<PlayingFX>();
        if (lFX != null)
        {
            lFX.AddToPool();
        }
    }

    private IEnumerator Appear() //From the ground
    {
        float lProgress = 0f;
        while (lProgress < 1f)
        {
            // Progress rises by one per second, so the fade takes about one second at any frame
            // rate.
            lProgress += Time.deltaTime;
            m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", lProgress);
            yield return null;
        }

        //Spawn and move all clones
        SpawnClones();

        // Disappear is started from inside Appear, so a single StopAllCoroutines in Kill halts
        // either stage.
        StartCoroutine("Disappear");
    }

    private void SpawnClones()
    {
        // The clone count follows m_SmokePuffs.Count, and mSpawnPositions is read with the same
        // index, so there must be at least that many positions.
        for (int i = m_SmokePuffs.Count - 1; i >= 0; i--)
        {
            m_SmokePuffs[i].gameObject.SetActive(true);
            mJestro.SpawnCloneAt(mSpawnPositions[i]);
        }
    }

    private IEnumerator Disappear() //Sink
    {
        float lProgress = 1f;
        while (lProgress > 0f)
        {
            lProgress -= Time.deltaTime;
            m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", lProgress);
            yield return null;
        }

        PlayingFX lFX = GetComponent<PlayingFX>();
        if (lFX != null)
        {
            lFX.AddToPool();
            lFX = null;
        }
    }
}
