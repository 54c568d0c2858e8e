/*
 * Plants a tree at the battlefield center, chops it a set number of times, then fells it into a
 * numbered 45-degree zone facing the closest enemy and hits the enemies where it lands.
 * UnleashPower works out the power duration, builds the impact hit data and starts ChopTree.
 * ChopTree waits between chops, picks the zone on the last chop, waits for the fall, then plays
 * the FX and camera shake and deals the damage. GetZoneForTree, PlayTreeImpactFX and
 * HitEnemiesInTreeZone all measure zone angles from the tree's back vector. The closest enemy is
 * looked up once per cast and cleared in ManagePowerDone.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class TimberPower : Power
{
    private const string TREE_FALL_ZONE = "Zone";
    private const string CHOP_TRIGGER = "Shake";

    private const string APP = "Appear_SFX";
    private const string CHOP = "Chop_SFX";
    private const string FALL = "TreeFall_SFX";

    private const float SLICE_START = 22.5f;
    private const float TREE_SLICE = 45.0f;

    private const float PHASE_2_DURATION = 2.5f;
    private const float CHOP_DURATION = 2.0f;
    private const float TREE_FALL_TIMING = 0.9f;

    private TimberData m_Data = null;
    private PlayingFX m_TreeFX = null;
    private Animator m_Animator = null;
    private HitData m_TreeImpact = null;
    private Vector3 m_ArenaCenter = Vector3.zero;
    private CharacterController m_ClosestEnemy = null;

    private bool m_ZoneSelected = false;
    private int m_SelectedZone = -1;

    public override void Cast()
    {
        m_Data = mPowerData.SpecificData as TimberData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_ArenaCenter = GetCenterBattlefield();

        // Example: a 1 s interval and 3 chops give 2 * 1 * 3 + 2.5 = 8.5 s.
        m_Data.Duration = 2.0f * m_Data.m_TreeChopInterval * m_Data.m_NumOfChops + PHASE_2_DURATION;
        m_ZoneSelected = false;

        m_TreeImpact = new HitData(m_Data.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_APPercent,
            PowerColor = mPowerData.PowerColor,
            HitFX = m_Data.m_HitFX,
            FxPoolName = "Power"
        };

        PlayingFX timberCast = PlayPowerFX(m_Data.m_CastFX, mCaster.Position, Vector3.zero, 3.0f);
        timberCast.SetFxColor(m_Data.m_FXColours);
        PlantTree();

        StartCoroutine("ChopTree");
    }

    private void PlantTree()
    {
        float duration = GetDuration();
        m_TreeFX = PlayPowerFX(m_Data.m_TreeFX, m_ArenaCenter, Vector3.zero, duration + m_Data.m_WaitingTimeFadeParticules, duration);
        m_Animator = m_TreeFX.GetComponentInChildren<Animator>();

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP, m_ArenaCenter);
    }

    private IEnumerator ChopTree()
    {
        int numOfChops = 0;

        while(numOfChops < m_Data.m_NumOfChops)
        {
            numOfChops++;

            // Each chop, including the first, waits one interval first, so the last chop lands
            // interval * m_NumOfChops seconds in.
            yield return new WaitForSeconds(m_Data.m_TreeChopInterval);
            DoTreeChop();

            // The zone is chosen only on the final chop, from where the enemies are at that
            // moment, and picks the Animator trigger named Zone plus the zone number.
            if(numOfChops == m_Data.m_NumOfChops)
            {
                m_SelectedZone = GetZoneForTree();
                m_Animator.SetTrigger(TREE_FALL_ZONE + m_SelectedZone);
            }
        }

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(FALL, m_ArenaCenter);

        yield return new WaitForSeconds(TREE_FALL_TIMING);

        PlayTreeImpactFX(m_SelectedZone);

        CombatCamera cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
        if(cam)
        {
            cam.AddCameraShake(m_Data.m_CamShake);
        }

        // Damage is skipped when no closest enemy was found, but the fall FX and the camera shake
        // still play.
        if(m_ClosestEnemy)
        {
            HitEnemiesInTreeZone(m_SelectedZone);
        }
    }

    private void PlayTreeImpactFX(int aSelectedZone)
    {
        // Zone n rotates the back vector by n * 45 - 22.5 degrees about Y; e.g. zone 3 gives 112.5
        // degrees.
        Vector3 dirFromCenter = Quaternion.Euler(0.0f, aSelectedZone * TREE_SLICE - SLICE_START, 0.0f) * GetTreeBackVector();
        dirFromCenter.Normalize();

        // The leaf FX sits at 80 percent of the impact range from the center; e.g. a range of 5
        // puts it 4 units out.
        Vector3 treeFxPosition = m_ArenaCenter + dirFromCenter * (m_Data.m_TreeImpactRange * 0.8f);

        PlayPowerFX(m_Data.m_LeafBurstFX, treeFxPosition, Vector3.zero, PHASE_2_DURATION);
    }

    private void HitEnemiesInTreeZone(int aSelectedZone)
    {
        Vector3 dirFromCenter = Quaternion.Euler(0.0f, aSelectedZone * TREE_SLICE - SLICE_START, 0.0f) * GetTreeBackVector();

        // The hit sphere is centered one full impact range from the arena center and has that same
        // radius, so it reaches back to the center.
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(m_ArenaCenter + dirFromCenter * m_Data.m_TreeImpactRange, m_Data.m_TreeImpactRange);
        for(int i = 0; i < enemies.Count; i++)
        {
            enemies[i].ReceiveHit(m_TreeImpact);
        }

        enemies.Clear();
        enemies = null;
    }

    private void DoTreeChop()
    {
        PlayPowerFX(
            m_Data.m_LeafShakeFX,
            m_TreeFX.transform.position,
            Vector3.zero,
            CHOP_DURATION);

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(CHOP, m_TreeFX.transform.position);
        m_Animator.SetTrigger(CHOP_TRIGGER);
    }

    private int GetZoneForTree()
    {
        // Used when no enemy is found: Random.Range(1, 8) on ints gives zones 1 to 7.
        int angle = Random.Range(1, 8);

        Vector3 directionClosest = GetClosestEnemyDirection();
        Vector3 treeNorm = GetTreeBackVector();

        if(directionClosest != Vector3.zero)
        {
            // Vector3.Angle is unsigned (0 to 180), so the sign of the world x component decides
            // which half-circle the angle falls in.
            bool right = directionClosest.x > 0;
            float currAngle = Vector3.Angle(treeNorm, directionClosest);

            if(right)
            {
                // These three steps compute 360 - angle; e.g. 100 becomes 260.
                float temp = currAngle - 180.0f;
                temp *= -1.0f;
                temp += 180.0f;

                currAngle = temp;
            }

            // Adding 22.5 before dividing makes zone 1 cover -22.5 to 22.5 degrees; e.g. 260 +
            // 22.5 = 282.5, / 45 = 6.28, which gives zone 7.
            currAngle = Mathf.Repeat(currAngle + SLICE_START, 360.0f);

            angle = (int)(currAngle / TREE_SLICE) + 1;
        }

        return angle;
    }

    private Vector3 GetClosestEnemyDirection()
    {
        Vector3 direction = Vector3.zero;

        // The lookup happens only once per cast, because m_ZoneSelected stays true once an enemy
        // is found; ManagePowerDone clears m_ClosestEnemy.
        if(!m_ZoneSelected && !m_ClosestEnemy)
        {
            m_ClosestEnemy = CombatEnemyUtil.GetClosestEnemy(m_TreeFX.transform.position);
        }

        if(m_ClosestEnemy)
        {
            m_ZoneSelected = true;

            direction = m_ClosestEnemy.Position - m_TreeFX.transform.position;
            direction.Normalize();
        }

        return direction;
    }

    private Vector3 GetTreeBackVector()
    {
        // The tree's forward vector is flattened to the XZ plane, normalized and reversed.
        Vector3 treeNorm = new Vector3()
        {
            x = m_TreeFX.transform.forward.x,
            y = 0.0f,
            z = m_TreeFX.transform.forward.z
        };

        treeNorm.Normalize();
        treeNorm *= -1.0f;

        return treeNorm;
    }

    private Vector3 GetCenterBattlefield()
    {
        CombatZone combatZone = EnemySpawnManager.Instance.GetCurrentCombatZone();
        return combatZone ? combatZone.m_Center.position : mCaster.Position;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        // Resets the fall trigger for the chosen zone; on cancel the tree goes back to the pool at
        // once, otherwise it fades over one second first.
        if(m_TreeFX != null && m_Animator != null)
        {
            m_Animator.ResetTrigger(TREE_FALL_ZONE + m_SelectedZone);

            if(a_IsPowerCanceled)
            {
                m_TreeFX.AddToPool();
                m_TreeFX = null;
            }
            else
            {
                m_TreeFX.FadeAndAddToPool(1.0f);
                m_TreeFX = null;
            }
        }

        m_ClosestEnemy = null;
    }
}
