/*
 * A breakable stone wall. Init activates it and starts its first TweenPosition child. Breaking or
 * pushing starts the second tween and plays a sound and the crumble animation. Two seconds later
 * the wall reports the root's PlayingFX through OnBreak, and Kill returns that root to its pool.
 */
using UnityEngine;
using System.Collections;
using System;
using BelmeZa;

public class StoneWall : DestructableGPI {
    public Action<PlayingFX> OnBreak;

    [HideInInspector]
    public int m_Index;


    const string STONEWALL_DESTROYED_SFX = "Rogul_StoneWallDestroyed_SFX";

    public void Init(int aIndex) {
        gameObject.SetActive(true);
        m_Index = aIndex;
        // Depends on child order: the tween at index 0 starts here, and the one at index 1 starts
        // on breaking.
        GetComponentsInChildren<TweenPosition>()[0].enabled = true;
    }


    public override void BreakGPI(Vector3 aOrigin) {
        BreakWall();
    }

    /// <summary>
    /// A push breaks the wall the same way a direct break does.
    /// </summary>
    public override void PushGPI(Vector3 aPushOrigin) { BreakWall(); }

    void BreakWall() {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(STONEWALL_DESTROYED_SFX, this.transform.position, 0f, 500f);
        GetComponentsInChildren<TweenPosition>()[1].enabled = true;
        GetComponentInChildren<Animator>().SetTrigger("Crumble");
        StartCoroutine(Sink());
    }

    IEnumerator Sink() {
        yield return new WaitForSeconds(2.0f);
        if (OnBreak != null) {
            OnBreak(transform.root.GetComponent<PlayingFX>());
        }
    }

    public void Kill() {
        PlayingFX pfx = transform.root.GetComponent<PlayingFX>();
        if (pfx != null) {
            pfx.AddToPool();
            pfx = null;
        }
    }

    public override bool IsTargetable() {
        return false;
    }
}
