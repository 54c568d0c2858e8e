/*
 * Shows a stone shell that starts crumbling half a second before its duration ends, so a duration
 * of 3 crumbles at 2.5 seconds. Kill pools the root's PlayingFX.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoneCocoon : MonoBehaviour {

    public void Init(float aDuration) {
        gameObject.SetActive(true);
        StartCoroutine(Crumble(aDuration));
    }

    IEnumerator Crumble(float aDuration) {
        yield return new WaitForSeconds(aDuration - 0.5f);
        GetComponentInChildren<Animator>().SetTrigger("Crumble");
    }

    public void Kill() {
        PlayingFX pfx = transform.root.GetComponent<PlayingFX>();
        if (pfx != null) {
            gameObject.SetActive(true);
            pfx.AddToPool();
            pfx = null;
        }
    }
}
