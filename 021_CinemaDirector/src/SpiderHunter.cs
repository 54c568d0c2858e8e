/*
 * Spider fighter variant with an electric aura and a tinted explosion. On leaving spawn it
 * registers with the combat manager, as an ally when created by a power and as an enemy otherwise,
 * and attaches its aura to the flame base. Explode gives one strong hit to each knight-layer
 * collider carrying a HitableObject within the explosion radius. It then plays the sound and
 * coloured effect, pools the aura and starts the delayed removal.
 */
using UnityEngine;
using BelmeZa;

public class SpiderHunter : SpiderFighter
{
    protected SpiderHunterData m_Nex17Data;
    
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Nex17Data = GetData() as SpiderHunterData;
    }

    /// <summary>
    /// No base call: registration and the aura spawn here replace the inherited exit-spawn
    /// behaviour.
    /// </summary>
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
        m_Fire = PlayEnemyFX(m_Nex17Data.m_ElectricAuraFX, transform.position, Vector3.zero, 0);
        m_Fire.transform.parent = m_VisualReference.m_FlameBase;
        m_Fire.transform.localPosition = Vector3.zero;
    }

    protected override void Explode()
    {
        // do damage...
        HitData vReceivedHit = new HitData(m_ExplosionDamage, this);
        vReceivedHit.HitStrength = EHitStrength.STRONG;

        Collider[] vHits = Physics.OverlapSphere(transform.position, m_Data.m_ExplosionRadius, 1 << LayerConstants.KNIGHT);

        for (int i = 0; i < vHits.Length; i++)
        {
            if (vHits[i].GetComponent<HitableObject>() != null)
            {
                vHits[i].GetComponent<HitableObject>().ReceiveHit(vReceivedHit);
            }
        }

        AudioManager.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX");

        PlayingFX exp = PlayEnemyFX(m_Nex17Data.m_ExplodingFX, transform.position, Vector3.zero, 2.0f);
        exp.SetFxColor(m_Nex17Data.m_HitFXColors);

        if (m_Fire != null)
        {
            m_Fire.AddToPool();
        }

        StartCoroutine(DelayAndRemoveToPool());
    }

}
