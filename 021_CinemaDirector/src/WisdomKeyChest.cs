/*
 * A pooled chest that opens once when a knight touches it. Init subscribes to the collision
 * sampler and finds the animator. The first knight contact unsubscribes, marks the chest collected
 * and runs OpenChest. OpenChest plays the open animation, waits 0.7 seconds, and then either
 * raises SpawnMembits or drops a healing food item. Finally it raises ChestCollected with the
 * chest's own effect.
 */
using System;
using BelmeZa;
using UnityEngine;

public class WisdomKeyChest : UnityBehaviour, IPoolableObject
{
    [HideInInspector]
    public Action<WisdomKeyChest, Vector3> SpawnMembits;
    [HideInInspector]
    public Action<WisdomKeyChest, PlayingFX> ChestCollected;
    [HideInInspector]
    public bool m_HasBeenCollected;

    public CollisionSampler m_Sampler;

    private const string TRIGG_OPEN = "Open";
    private const string OPEN_SFX = "WisdomKey_OpenChest_SFX";

    private WisdomKeyData m_Data;
    private Animator m_Animator;
    private FXReference m_InnerObject;
    /// <summary>
    /// One cached wait object is reused for each opening.
    /// </summary>
    private WaitForSeconds m_AnimDelay = new WaitForSeconds(0.7f);

    public void Init(WisdomKeyData aData)
    {
        m_Data = aData;

        m_Sampler.OnCollisionStart += OnEnterCollision;
        m_HasBeenCollected = false;
        m_InnerObject = GetComponentInChildren<FXReference>();
        m_Animator = m_InnerObject.GetSpecificChild(1).GetComponent<Animator>();
    }

    private void OnEnterCollision(GameObject aHitObj)
    {
        if (aHitObj.layer == LayerConstants.KNIGHT && !m_HasBeenCollected)
        {
            m_Sampler.OnCollisionStart -= OnEnterCollision;
            KnightController lController = aHitObj.GetComponent<KnightController>();
            if(lController)
            {
                m_HasBeenCollected = true;
                // Bits go to a knight at or above the heal threshold and food to one below it.
                // With MaxHP 200 and threshold 0.8, HP 160 gets bits and HP 150 gets food.
                bool lSpawnMembits = lController.HP >= lController.MaxHP * m_Data.m_HealItemThreshold;
                StartCoroutine(OpenChest(lSpawnMembits));
            }
        }
    }

    private System.Collections.IEnumerator OpenChest(bool doesItSpawnBits)
    {
        m_Animator.SetTrigger(TRIGG_OPEN);
        yield return m_AnimDelay;

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(OPEN_SFX, transform.position);
        m_InnerObject.GetSpecificChild(0).SetActive(true);
        
        if(doesItSpawnBits)
        {
            if (SpawnMembits != null)
            {
                SpawnMembits(this, transform.position);
            }
        }
        else
        {
            PlayingFX lPlayingFX = FXManager.Instance.PlayFX(EFX.POULET, transform.position, Vector3.zero, m_Data.m_FoodDuration + m_Data.m_WaitingTimeFadeParticules, "CombatGeneric");

            // Each axis of the food effect's scale is multiplied by m_LegSizePercent, so 0.5
            // halves it.
            Vector3 lOriginalScale = new Vector3(lPlayingFX.transform.localScale.x*m_Data.m_LegSizePercent, lPlayingFX.transform.localScale.y * m_Data.m_LegSizePercent, lPlayingFX.transform.localScale.z * m_Data.m_LegSizePercent);
            lPlayingFX.transform.localScale = lOriginalScale;

            Poulet lPoulet = lPlayingFX.GetComponent<Poulet>();
            lPoulet.Init(m_Data.m_HealAmount, "Power", transform.position, true, false, m_Data.m_FoodDuration);
            lPoulet.SetTemporaryHealFx(null);
        }

        if (ChestCollected != null)
        {
            ChestCollected(this, GetComponent<PlayingFX>());
        }
    }


    public void OnEnterPool()
    {
        // Unsubscribing here pairs with the subscription in Init, so a chest taken from the pool
        // again is not subscribed twice.
        m_Sampler.OnCollisionStart -= OnEnterCollision;
    }

    public void OnExitPool()
    {
    }
}
