/*
 * Flamewalker variant with the same electric aura and explosion handling as the spider hunter,
 * except that its data is cast from GetEnemyData at each use instead of cached. Spawn exit
 * registers it as ally or enemy and parents the aura to the flame base. Explode strikes
 * knight-layer hitable colliders in the explosion radius with one strong hit, plays the tinted
 * effect, pools the aura and starts the delayed return to pool.
 */
using UnityEngine;
using BelmeZa;

public class SpiderStormwalker : SpiderFlamewalker
{
    protected override void OnExitSpawning()
    {
        if (m_isCreatedByPower)
        {
            CombatManager.Instance.RegisterEnemyAsAlly(this);
        }
        else
        {
            CombatManager.Instance.RegisterEnemy(this);
        }

        // the electric aura FX
        m_Fire = PlayEnemyFX((GetEnemyData() as SpiderStormwalkerData).m_ElectricAuraFX, transform.position, Vector3.zero, 0);
        m_Fire.transform.parent = m_VisualReference.m_FlameBase;
        m_Fire.transform.localPosition = Vector3.zero;
    }

    protected override void Explode()
    {
        // do damage...
        HitData vReceivedHit = new HitData(m_ExplosionDamage, this);
        vReceivedHit.HitStrength = EHitStrength.STRONG;

        // Layer index shifted into a one-layer mask, so only knight colliders are found.
        Collider[] vHits = Physics.OverlapSphere(transform.position, m_Data.m_ExplosionRadius, 1 << LayerConstants.KNIGHT);

        for (int i = 0; i < vHits.Length; i++)
        {
            if (vHits[i].GetComponent<HitableObject>() != null)
            {
                vHits[i].GetComponent<HitableObject>().ReceiveHit(vReceivedHit);
            }
        }

        AudioManager.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX");

        SpiderStormwalkerData vNex17Data = GetEnemyData() as SpiderStormwalkerData;

        PlayingFX exp = PlayEnemyFX(vNex17Data.m_ExplodingFX, transform.position, Vector3.zero, 2.0f);
        exp.SetFxColor(vNex17Data.m_HitFXColors);

        if (m_Fire != null)
        {
            m_Fire.AddToPool();
        }

        StartCoroutine(DelayAndRemoveToPool());
    }
}
