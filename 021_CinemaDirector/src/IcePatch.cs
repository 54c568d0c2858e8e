using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

/// <summary>
/// Ice puddle that makes the controlled knight slide. Init places it, records the knight's current
/// drag and subscribes to the sampler. The puddle then fades in with collision enabled. Entering
/// swaps in the ice drag, the slippery material and the sliding flag, and outside combat a skating
/// camera. Exiting restores them. Kill undoes everything and returns the FX to its pool.
/// </summary>
public class IcePatch : MonoBehaviour
{
    private const string TINT_COLOR_MATERIAL_PROPERTY_NAME = "_TintColor";

    public CollisionSampler m_CollisionSampler;
    public GameObject m_Collider;
    public PhysicMaterial m_KnightPhysicMaterial;
    public PhysicMaterial m_SlipperyKnightPhysicMaterial;
    
    public bool m_IsInCombat = false;
    public CamFollowTarget m_SkatingCamera;
    public float m_SkatingCameraTravelDuration = 1.5f;

    public MeshRenderer m_IcePuddleMesh;

    private IcePatchLootData m_IcepatchLootData;

    /// <summary>
    /// Overwritten in Init from the knight's rigidbody, so exit and Kill restore the values from
    /// when this patch was initialised.
    /// </summary>
    private float m_KnightOriginalDrag = 2;
    private float m_KnightOriginalAngularDrag = 0.05f;

    private bool m_CanCollide;
    private GameObject m_IcePuddle;

    public void Init(Vector3 aPosition, IcePatchLootData aIcepatchLootData, bool aCorrectY = true, bool a_IsInCombat = false)
    {
        m_IsInCombat = a_IsInCombat;
        if (aCorrectY)
        {
            // With aCorrectY the patch is dropped to y = 0 whatever height it was spawned at.
            transform.position = new Vector3(aPosition.x, 0, aPosition.z);
        }
        else
        {
            transform.position = aPosition;
        }

        m_IcepatchLootData = aIcepatchLootData;

        m_IcePuddle = m_IcePuddleMesh.gameObject;
        // Collision is disabled and the visual hidden first; ShowIcePuddle turns both on in the
        // coroutine's first frame.
        SetCollision(false);
        ResetVisual();

        KnightController lKnight = CombatManager.Instance.GetControlledKnight();


        Rigidbody lRigidbody = lKnight.GetComponent<Rigidbody>();
        m_KnightOriginalDrag = lRigidbody.drag;
        m_KnightOriginalAngularDrag = lRigidbody.angularDrag;

        // Subscribed on every Init and never removed in this class, so calling Init twice on one
        // instance attaches each handler twice.
        m_CollisionSampler.OnCollisionStart += TriggerEnter;
        m_CollisionSampler.OnCollisionEnd += TriggerExit;

        StartCoroutine(ShowIcePuddle());

    }

    private void TriggerEnter(GameObject aCollidingGO)
    {
        if (m_CanCollide)
        {
            KnightController lKnight = CombatManager.Instance.GetControlledKnight();
            // Only the currently controlled knight is affected; other colliders entering are
            // ignored.
            if (aCollidingGO == lKnight.gameObject)
            {
                if(!m_IsInCombat)
                {
                    SetSkatingCamera();
                }

                Rigidbody lRigidbody = lKnight.GetComponent<Rigidbody>();
                lRigidbody.drag = m_IcepatchLootData.m_Drag;
                lRigidbody.angularDrag = m_IcepatchLootData.m_AngularDrag;
                
                // Drag and material are both swapped; TriggerExit and CleanKnight restore both.
                lKnight.gameObject.GetComponent<Collider>().material = m_SlipperyKnightPhysicMaterial;
                lKnight.m_IsSliding = true;
            }
        }
    }

    private void TriggerExit(GameObject aCollidingGO)
    {
        if (m_CanCollide)
        {
            KnightController lKnight = CombatManager.Instance.GetControlledKnight();
            // Unlike TriggerEnter, exit checks for a missing knight and rigidbody before
            // restoring.
            if (lKnight != null)
            {
                if (aCollidingGO == lKnight.gameObject)
                {
                    if(!m_IsInCombat)
                    {
                        ResetCamera();
                    }
                   
                    Rigidbody lRigidbody = lKnight.GetComponent<Rigidbody>();
                    if (lRigidbody != null)
                    {
                        lRigidbody.drag = m_KnightOriginalDrag;
                        lRigidbody.angularDrag = m_KnightOriginalAngularDrag;
                        
                        lKnight.gameObject.GetComponent<Collider>().material = m_KnightPhysicMaterial;
                        lKnight.m_IsSliding = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps the flag and the collider object in step, so the handlers ignore events whenever the
    /// collider is off.
    /// </summary>
    private void SetCollision(bool aCanCollide)
    {
        m_CanCollide = aCanCollide;
        m_Collider.SetActive(aCanCollide);
    }

    
    private void SetSkatingCamera()
    {
        CombatManager.Instance.SetKnightFollowCam(m_SkatingCamera, m_SkatingCameraTravelDuration);
    }

    private void ResetCamera()
    {
        CombatManager.Instance.SetKnightFollowCam(CombatManager.Instance.m_CameraNavigate, CombatManager.Instance.m_EndCombatTransitionDuration);
    }
    
    private IEnumerator ShowIcePuddle()
    {
        m_IcePuddle.SetActive(true);
        SetCollision(true);

        bool showingIcePuddle = true;
        float FadeInAmount = 0;

        while(showingIcePuddle)
        {
            // Alpha rises from 0 and stops at 0.5. At a fade-in rate of 1 and 60 fps it takes
            // about 31 frames; the frame that passes 0.5 clamps it and writes 0.5 one last time.
            if(FadeInAmount > 0.5f)
            {
                showingIcePuddle = false;
                FadeInAmount = 0.5f;
            }
            
            m_IcePuddleMesh.material.SetColor(TINT_COLOR_MATERIAL_PROPERTY_NAME, new Color(.5f, .5f, .5f, FadeInAmount));
            // The rate is read from LootManager's shared loot data, not from the
            // m_IcepatchLootData passed to Init.
            FadeInAmount += LootManager.Instance.IcePatchLootData.m_IcePatchFadeInRate * Time.deltaTime;

            yield return null;
        }

    }

    private void ResetVisual()
    {
        m_IcePuddleMesh.material.SetColor(TINT_COLOR_MATERIAL_PROPERTY_NAME, new Color(.5f, .5f, .5f, 0));
        m_IcePuddle.SetActive(false);
    }
    
    private void CleanKnight()
    {
        KnightController lKnight = CombatManager.Instance.GetControlledKnight();
        Rigidbody lRigidbody = lKnight.GetComponent<Rigidbody>();
        lRigidbody.drag = m_KnightOriginalDrag;
        lRigidbody.angularDrag = m_KnightOriginalAngularDrag;
        
        lKnight.gameObject.GetComponent<Collider>().material = m_KnightPhysicMaterial;
        lKnight.m_IsSliding = false;
    }

    /// <summary>
    /// Stops the fade, disables collision and resets the camera even in combat, where entering
    /// never switched it. It also restores the knight whether or not the knight was on the ice.
    /// </summary>
    public void Kill()
    {
        StopAllCoroutines();
        SetCollision(false);
        ResetCamera();
        ResetVisual();
        CleanKnight();

        PlayingFX lFX = GetComponent<PlayingFX>();
        if (lFX != null)
        {
            // Returns this object to its FX pool when it was spawned as a PlayingFX.
            lFX.AddToPool();
            lFX = null;
        }
    }
}
