/*
 * A sparrow that hits tornado-caught enemies and then flies off. Init copies the timing, height
 * and FX settings, then calls GoToAttack. GoToAttack spawns an impact FX per enemy, damages them
 * all at once, and starts the flight. The flight climbs to m_HeightY, triggers the dive, and 0.2 s
 * later pools the sparrow and every impact FX. Entering the pool destroys this component, and
 * OnPowerDone stops the flight and pools at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class SparrowToAttack : AbstractSparrow
{
    private float m_AttackSpeed;
    private float m_HeightY;
    private float m_ImpactDuration;

    private Animator m_Animator;
    private RData m_ImpactFX;

    /// <summary>
    /// Pairs each enemy with its impact FX so AddToPool can return both together.
    /// </summary>
    public class SparrowEnemyType
    {
        public CharacterController m_Enemy;
        public PlayingFX m_ImpactFX;
        public SparrowEnemyType(CharacterController aEnemy, PlayingFX aFX)
        {
            m_Enemy = aEnemy;
            m_ImpactFX = aFX;
        }
    }
    private List<SparrowEnemyType> m_Enemies;

    private string m_HitSFX;

    public override void OnEnterPool()
    {
        // Destroy(this) removes only this component, not its GameObject.
        Destroy(this);
    }

    public override void OnExitPool()
    {
    }

    public void Init(Transform aTornado, SparrowTornadoData aData, HashSet<CharacterController> aSpinningEnemies, HashSet<CharacterController> aInTornadoNotSpinningEnemies, HitData aHitData)
    {
        m_Animator = GetComponentInChildren<Animator>();
        m_ImpactFX = aData.m_HitFX;
        m_HeightY = aData.m_FlyToHeight;
        m_Enemies = new List<SparrowEnemyType>();

        m_AttackSpeed = aData.m_AttackSpeed;
        m_ImpactDuration = aData.m_ImpactDuration;
        m_HitSFX = aData.m_HitSFX;

        GoToAttack(aSpinningEnemies, aInTornadoNotSpinningEnemies, aHitData);
    }

    public void GoToAttack(HashSet<CharacterController> aSpinningEnemies, HashSet<CharacterController> aInTornadoNotSpinningEnemies, HitData aHitData)
    {
        foreach (CharacterController lEnemy in aSpinningEnemies)
        {
            // Spinning enemies get an impact FX with duration 0, while the others below get
            // m_ImpactDuration. All of them are pooled in AddToPool.
            PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(m_ImpactFX, lEnemy.transform.position, Vector3.forward, 0f, "Power");
            m_Enemies.Add(new SparrowEnemyType(lEnemy, fx));   
        }
        foreach (CharacterController lEnemy in aInTornadoNotSpinningEnemies)
        {
            PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(m_ImpactFX, lEnemy.transform.position, Vector3.forward, m_ImpactDuration, "Power");
            m_Enemies.Add(new SparrowEnemyType(lEnemy, fx));
        }

        // Damage lands immediately, before any of the flight animation plays.
        ReceiveHit(m_Enemies, aHitData);

        StartCoroutine(PlaySparrowAnim(m_Enemies));
    }

    private IEnumerator PlaySparrowAnim(List<SparrowEnemyType> aEnemies)
    {
        m_Animator.SetTrigger("PrepareDive");
        // The climb target is the ground projection of the current position, raised m_HeightY
        // along the sparrow's up axis.
        Vector3 targetPos = new Vector3(transform.position.x, 0, transform.position.z) + transform.up * m_HeightY;
        GetComponent<Transform>().forward = Vector3.forward;

        while(!ReachToHeight())
        {
            // The sparrow moves m_AttackSpeed units per second. For example, speed 10 at 60 fps
            // moves about 0.17 units per frame.
            transform.position = Vector3.MoveTowards(transform.position, targetPos, m_AttackSpeed * Time.deltaTime);
            yield return null;
        }

        m_Animator.SetTrigger("StartDive");

        yield return new WaitForSeconds(0.2f);
        AddToPool();
    }

    private void ReceiveHit(List<SparrowEnemyType> aEnemies, HitData aHitData)
    {
        for (int i = 0; i < aEnemies.Count; i++)
        {
            aEnemies[i].m_Enemy.ReceiveHit(aHitData);
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_HitSFX, aEnemies[i].m_Enemy.transform.position, 0f, 500f);
        }
    }

    private void AddToPool()
    {
        PlayingFX lPlayingFX = GetComponent<PlayingFX>();
        if(lPlayingFX != null)
        {
            lPlayingFX.AddToPool();
        }

        // The list is nulled after clearing, so a later call skips releasing the impact FX again.
        if(m_Enemies != null)
        {
            for (int i = 0; i < m_Enemies.Count; i++)
            {
                m_Enemies[i].m_ImpactFX.AddToPool();
            }
            m_Enemies.Clear();
            m_Enemies = null;
        }
    }

    private bool ReachToHeight()
    {
        // The climb ends once the local y reaches m_HeightY.
        return this.transform.localPosition.y >= m_HeightY;
    }

    public override void OnPowerDone()
    {
        StopAllCoroutines();
        AddToPool();
    }
}
