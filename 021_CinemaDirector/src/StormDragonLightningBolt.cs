/*
 * Runs one orb of the storm dragon trail. Activate switches the orb from its white look to its
 * yellow look. When it is given the next orb, Activate turns this orb to face it and starts a
 * coroutine that grows an electric line and a box collider toward it by a fixed step each frame.
 * Explode stuns and damages living enemies inside a sphere around the orb, then hands the orb's
 * PlayingFX back to its pool. OnEnterPool restores the idle look and flattens the gate collider so
 * a reused orb starts with no gate.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;

public class StormDragonLightningBolt : MonoBehaviour, IPoolableObject
{
    public GameObject m_WhiteOrb;
    public GameObject m_YellowOrb;

    public GameObject m_ElectricGate;
    public LineRenderer m_ElectricGateLineRenderer;
    public BoxCollider m_ElectricGateCollider;
    /// <summary>
    /// Length added to the gate on each frame, not scaled by time. For example, a 5-unit gap
    /// between orbs closes in 20 frames.
    /// </summary>
    const float ELECTRIC_SPEED = 0.25f;

    float m_ElectricGateLength = 0;
    Vector3 m_ElectricGatePos = Vector3.zero;

    private void OnEnable()
    {
    }

    public void Activate(StormDragonLightningBolt aNextBolt)
    {
        m_WhiteOrb.SetActive(false);
        m_YellowOrb.SetActive(true);
        if (aNextBolt)
        {
            m_ElectricGate.SetActive(true);

            // Collapse the line's far end to zero so the gate visibly grows outward from this orb.
            m_ElectricGateLineRenderer.SetPosition(1, Vector3.zero);
            m_ElectricGatePos = Vector3.zero;
            
            // The gate's target length is the straight-line distance between the two orbs.
            m_ElectricGateLength = Vector3.Distance(aNextBolt.transform.position, this.transform.position);

            // After LookAt, local +Z points at the next orb, which is why the coroutine grows the
            // line and collider only along z.
            transform.LookAt(aNextBolt.transform);

            StartCoroutine("CloseElectricGate");
        }
    }

    IEnumerator CloseElectricGate()
    {
        // The loop stops on the first frame z reaches or passes the length, so the gate can
        // overshoot by up to one step. For example, a length of 1.1 ends at z = 1.25.
        while (m_ElectricGatePos.z < m_ElectricGateLength)
        {
            m_ElectricGatePos.z += ELECTRIC_SPEED;
            m_ElectricGateLineRenderer.SetPosition(1, new Vector3(0, 0, m_ElectricGatePos.z));

            // Placing the centre at half the current length keeps the box spanning from the orb to
            // the gate tip.
            m_ElectricGateCollider.center = new Vector3(0, 1, m_ElectricGatePos.z * 0.5f);
            m_ElectricGateCollider.size = new Vector3(0.75f, 0, m_ElectricGatePos.z);
            yield return null;
        }
    }

    public void Explode(CharacterController aCaster)
    {
        StormDragonData typedData = (PowerUtil.GetPowerData(EPower.STORM_DRAGON).SpecificData as StormDragonData);
        // Only colliders on the enemy layer inside the configured explosion radius are gathered.
        Collider[] colliders = Physics.OverlapSphere(transform.position, typedData.m_OrbExplosionRadius, (int)LayerMaskConstants.ENEMY);

        // A single HitData object is filled once and passed to every enemy this explosion hits.
        HitData hitData = new HitData(typedData.m_OrbExplosionFlatBaseDamage, aCaster, typedData.GenericData.m_PowerElement);

        hitData.AttackPowerPercent = typedData.m_OrbExplosionAttackPowerPercent;
        hitData.PowerColor = typedData.GenericData.PowerColor;
        hitData.HitStrength = EHitStrength.WEAK;
        hitData.HitSoundName = "Sound_TODO";
        hitData.HitFX = typedData.m_ElectrocuteFX;
        hitData.FxPoolName = "Power";

        for (int i = 0; i < colliders.Length; ++i)
        {
            EnemyController enemyController = colliders[i].GetComponent<EnemyController>();
            // Dead enemies are skipped, and so are colliders without an EnemyController.
            if (enemyController && !enemyController.IsDead())
            {
                // The stun is applied before the hit is received.
                enemyController.GoStun(PowerUtil.GetEffect(typedData.m_StunDuration, typedData.GenericData.PowerColor), typedData.GenericData.PowerColor);
                enemyController.ReceiveHit(hitData);
            }
        }

        //Destroy the orb after exploding it
        PlayingFX playingFX = GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            playingFX.AddToPool();
            playingFX = null;
        }
    }

    public void OnEnterPool()
    {
        m_WhiteOrb.SetActive(true);
        m_YellowOrb.SetActive(false);
        m_ElectricGate.SetActive(false);
        // A zero size stops a pooled orb from keeping the stretched collider of its last gate.
        m_ElectricGateCollider.size = Vector3.zero;
    }

    public void OnExitPool()
    {

    }
}
