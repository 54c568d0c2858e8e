/*
 * Homing meteor spawned by StarfallPower. Init stores the data, target and caster. Each physics
 * step slides the meteor over its target on x and z while it keeps its own height. A trigger
 * contact with a collider on the enemy or knight layer damages that object, plays an explosion and
 * a sound, and returns the meteor to its pool. Init must run before the first physics step,
 * because FixedUpdate reads the target. Entering the pool clears rotation and velocity for reuse.
 */
using UnityEngine;
using BelmeZa;

public class StarfallMeteor : MonoBehaviour, IPoolableObject
{

    #region Var.

    private const string HIT_SOUND = "Starfall_Hit";
    private const float  FX_DURATION = 2.0f;
    private const float  LERP_DURATION = 0.5f;

    private Rigidbody            m_Body;
    private StarfallData         m_Data;
    private CharacterController  m_Target;
    private CharacterController  m_Caster;

    #endregion


    #region public.
    
    public void Init(StarfallData aData, CharacterController aTarget, CharacterController aCaster)
    {
        m_Data   = aData;
        m_Body   = GetComponent<Rigidbody>();
        m_Target = aTarget;
        m_Caster = aCaster;
        
    }

    void FixedUpdate()
    {        Vector3 targetPosition  = new Vector3(  m_Target.transform.position.x,
                                                    transform.position.y, 
                                                    m_Target.transform.position.z);

        // The fixed factor of 0.5 closes half the remaining horizontal gap each step: a target 8
        // units away is 4 away after one step and 2 after the next.
        transform.position = Vector3.Lerp(transform.position, targetPosition, LERP_DURATION);
    }

    void OnTriggerEnter(Collider aCol)
    {
        // Each side masks a single bit, so the test is true only when the layer is ENEMY or
        // KNIGHT.
        if(((1 << aCol.gameObject.layer) & (1 << LayerConstants.ENEMY)) != 0 ||
            ((1 << aCol.gameObject.layer) & (1 << LayerConstants.KNIGHT)) != 0 )
        {
            HitableObject target = aCol.GetComponent<HitableObject>();

            // Damage comes from the shared starfall data, and the caster given at Init is the
            // source.
            HitData hitData  = new HitData(m_Data.m_FlatBaseDamage, m_Caster, m_Data.GenericData.m_PowerElement)
            {
                AttackPowerPercent  = m_Data.m_AttackPowerPercent,
                PowerColor          = m_Data.GenericData.PowerColor,
            };

            // A collider on a matching layer without a HitableObject still causes the explosion
            // and the pooling.
            if(target != null)
            {                
                target.ReceiveHit(hitData);
            }

            // play fx on spot

            MonoSingleton<FXManager>.Instance.PlayFX(
                m_Data.m_ExplosionFX, 
                transform.position, 
                Vector3.zero, 
                2f,
                "Power");

            // remove star from pool
            PlayingFX pFx = GetComponent<PlayingFX>();
            if (pFx != null)
            {
                // Returning the meteor to the pool lets it be reused; OnEnterPool then resets its
                // motion.
                pFx.AddToPool();
                pFx = null;
            }

            MonoSingleton<AudioManager>.Instance.PlaySound(HIT_SOUND, 1.0f);

        }
    }

    #endregion

    #region Private And Protected.


    public void OnEnterPool()
    {
        transform.rotation = Quaternion.identity;
        m_Body.velocity = Vector3.zero;
        
    }

    public void OnExitPool()
    {
    }
    #endregion
}
