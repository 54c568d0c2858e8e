/*
 * A guard that fires pies toward the caster for as long as its power is active. Init builds the
 * hit data that every pie shares, starts ShootPies and listens for power deactivation. ShootPies
 * waits SHOOT_DELAY, then every m_ShootFrequency seconds plays the shoot FX, spawns a pie, records
 * it and shoots it flat at the caster. Pies leave the list through OnPiePooled as they return to
 * the pool. OnPowerDone, for this power only, stops shooting and pools any pies still out.
 */
using System.Collections;
using System.Collections.Generic;

using BelmeZa;

using UnityEngine;

public class PieGuardGuard : MonoBehaviour
{
    const float SHOOT_FX_LIFETIME = 2f;
    const float SHOOT_DELAY = 1.5f;

    const string SHOOT_SFX = "PieGuard_Fire_SFX";

    public Transform m_PieSpawn;

    /// <summary>
    /// Loop condition of ShootPies, cleared by OnPowerDone together with StopAllCoroutines.
    /// </summary>
    bool m_IsPowerActive;

    PieGuardData m_Data;
    List<PlayingFX> m_Pies;
    HitData m_HitData;

    public void Init(PieGuardData aData)
    {
        this.m_Data = aData;
        this.m_IsPowerActive = true;
        this.m_Pies = new List<PlayingFX>();

        this.m_HitData = new HitData(this.m_Data.m_FlatBaseDmg, this.m_Data.m_Caster, this.m_Data.GenericData.m_PowerElement)
        {
            AttackPowerPercent = this.m_Data.m_AttackPower,
            PowerColor = this.m_Data.GenericData.PowerColor
        };

        StartCoroutine(ShootPies());

        MonoSingleton<PowerActivationManager>.Instance.PowerDeactivated += OnPowerDone;
    }

    void OnPowerDone(EPower aPower)
    {
        // The event is raised for any power; this handler ignores the others and stays subscribed.
        if (aPower == m_Data.GenericData.PowerID)
        {
            StopAllCoroutines();
            m_IsPowerActive = false;

            MonoSingleton<PowerActivationManager>.Instance.PowerDeactivated -= OnPowerDone;

            if (m_Pies != null)
            {
                for (int i = 0; i < m_Pies.Count; i++)
                {
                    if (m_Pies[i] != null)
                    {
                        // Pies that hit or expired left the list as they went back to the pool;
                        // the rest are unhooked first so pooling them here leaves the list alone.
                        m_Pies[i].OnAddedToPool -= OnPiePooled;
                        m_Pies[i].AddToPool();
                        m_Pies[i] = null;
                    }
                }

                m_Pies.Clear();
                m_Pies = null;
            }
        }
    }

    void OnPiePooled(PlayingFX aPie)
    {
        aPie.OnAddedToPool -= OnPiePooled;
        // Keeps m_Pies limited to the pies still in flight.
        m_Pies.Remove(aPie);
    }

    IEnumerator ShootPies()
    {
        yield return new WaitForSeconds(SHOOT_DELAY);

        while (m_IsPowerActive)
        {
            PlayingFX shootFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ShootFX, m_PieSpawn.position, Vector3.zero, SHOOT_FX_LIFETIME, "Power");
            shootFX.GetComponentInChildren<FXStartColor>().SetColor(m_Data.m_ShootingColors);

            PlayingFX pie = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PieFX, this.m_PieSpawn.transform.position, Vector3.zero, this.m_Data.m_PieDuration, "Power");
            m_Pies.Add(pie);
            // Hooked so the pie removes itself from m_Pies when it goes back to the pool.
            pie.OnAddedToPool += OnPiePooled;
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SHOOT_SFX, m_PieSpawn);
                
            PieGuardPie bullet = pie.GetComponent<PieGuardPie>();
            bullet.Init(this.m_Data, this.m_HitData);

            // Aims from the spawn point at the caster: a spawn at (0, 2, 0) and a caster at (4, 0,
            // 3) give (4, -2, 3), which becomes (4, 0, 3).
            Vector3 lToShoot = this.m_Data.m_Caster.transform.position - this.m_PieSpawn.position;
            // Zeroes Y so the pie flies flat.
            lToShoot.y = 0f;
            bullet.Shoot(lToShoot, this.m_Data.m_PieSpeed);


            yield return new WaitForSeconds(this.m_Data.m_ShootFrequency);
        }
    }


}
