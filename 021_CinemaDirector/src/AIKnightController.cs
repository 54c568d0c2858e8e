/*
 * Drives an AI knight that is not under player control. While enemies remain and a fight is
 * ongoing, AutoPilot claims an enemy, walks to it and attacks. Otherwise FollowPlayer trails the
 * controlled knight, and each coroutine starts the other when the fight condition flips. The
 * static fields are shared by every instance: the claimed-enemy list keeps AI knights on different
 * enemies, and the two spot flags give the first two enabled knights different follow distances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIKnightController : MonoBehaviour 
{
    /// <summary>
    /// Records which shared spot this instance holds, so DesactivateAIKnight frees the right flag
    /// and FollowPlayer picks the turn direction.
    /// </summary>
    private bool mUsingFirstSpot;
    private bool mUsingSecondSpot;
	/// <summary>
	/// These two distances form a start/stop pair. Spot one uses 5/3 and spot two uses 10/6, and a
	/// knight enabled while both spots are taken keeps both at 0.
	/// </summary>
	private float mDistToStartMoving;
    private float mDistToStopMoving;
	private CharacterController mTarget;

    protected KnightController mKnightController;

    private static bool mIsFirstSpotTaken = false;
    private static bool mIsSecondSpotTaken = false;
    /// <summary>
    /// Enemies currently claimed by any AIKnightController, used to keep two AI knights off the
    /// same enemy.
    /// </summary>
    private static List<CharacterController> m_TargetedEnemyList = new List<CharacterController>();

    void Awake()
    {
        mKnightController = GetComponent<KnightController>();
    }
	
    /// <summary>
    /// Returns the first enemy, in CombatManager's order, that is absent from the claimed list. It
    /// returns null when the enemy list is empty or every enemy is already claimed.
    /// </summary>
    public CharacterController GetUntargetedEnemy()
    {
        IList<CharacterController> enemyList = CombatManager.Instance.GetEnemyList();
        foreach(CharacterController enemy in enemyList)
        {
            if(m_TargetedEnemyList.IndexOf(enemy) == -1)
            {
                return enemy;
            }
        }
        return null;
    }

    /// <summary>
    /// The current target is released before searching. For that reason the same enemy can come
    /// back if it is the first unclaimed one in the list.
    /// </summary>
    public CharacterController GetTarget()
    {
        if(mTarget != null)
        {
            UntargetEnemy(mTarget);
        }

        mTarget = this.GetUntargetedEnemy();
        
        if (mTarget != null)
        {
            m_TargetedEnemyList.Add(mTarget);
        }

        return mTarget;
    }

    /// <summary>
    /// Clears mTarget whenever aTarget is non-null, even if aTarget is a different enemy. Removing
    /// an enemy that is not in the list changes nothing.
    /// </summary>
    public void UntargetEnemy(CharacterController aTarget)
    {
        if(aTarget != null)
        {
            m_TargetedEnemyList.Remove(aTarget);
            mTarget = null;
        }
    }

    /// <summary>
    /// The first enabled knight takes spot one (5/3) and the next takes spot two (10/6). Both flags
    /// are static, so they stay taken until DesactivateAIKnight runs.
    /// </summary>
    void OnEnable()
    {
		if(!mIsFirstSpotTaken)
		{
			mDistToStartMoving = 5;
			mDistToStopMoving = 3;
			mIsFirstSpotTaken = true;
            mUsingFirstSpot = true;
		}
		else if(!mIsSecondSpotTaken)
		{
			mDistToStartMoving = 10;
			mDistToStopMoving = 6;
			mIsSecondSpotTaken = true;
            mUsingSecondSpot = true;
		}
        
        StartCoroutine("AutoPilot");
    }

    IEnumerator AutoPilot()
    {
        mTarget = this.GetTarget();

        // The first retarget comes after 8 seconds. Each later retarget sets a random delay of 5
        // to 15 seconds.
        float targetChangeTime = 8;
        while (CombatEnemyUtil.GetEnemyCount() > 0 && EnemySpawnManager.Instance.IsFightOngoing)
        {
            if (mKnightController.CompareState(CHARACTER_STATE.IDLE) || mKnightController.CompareState(CHARACTER_STATE.MOVE))
            {
                // An airborne target is released here, so the check below immediately picks a new
                // one.
                if (mTarget != null && !mTarget.IsGrounded())
                {
                    UntargetEnemy(mTarget);
                }

                // Retargets when there is no target, when the target is inactive or dead, or when
                // the timer has run out.
                if (mTarget == null || !mTarget.gameObject.activeSelf || mTarget.GetComponent<CharacterController>().IsDead() || targetChangeTime <= 0)
                {
                    targetChangeTime = Random.Range(5f, 15f);
                    mTarget = this.GetTarget();
                }
                else
                {
                    // The timer only counts down on frames spent pursuing a valid target.
                    targetChangeTime -= Time.deltaTime;
                    float dist = Vector3.Distance(transform.position, mTarget.transform.position);
                    // Within 3 units the knight attacks and then pauses 1.5 seconds before the
                    // loop checks again. Farther away, it moves toward the target's current
                    // position each frame.
                    if(dist <= 3)
                    {
                        mKnightController.AttackTarget(mTarget);
                        yield return new WaitForSeconds(1.5f);
                    }
                    else
                    {
                        
                        mKnightController.MoveTo(mTarget.transform.position);
                        
                    }
                }
            }
            yield return null;
        }
        // The claim is released before following, so other AI knights can take this enemy.
        UntargetEnemy(mTarget);          
        StartCoroutine("FollowPlayer");        
    }

    /// <summary>
    /// This uses a start/stop pair of distances. For spot one, the knight starts moving once the
    /// player is more than 5 away. It then steps toward the player each frame until it is within 3,
    /// where it idles and turns.
    /// </summary>
    IEnumerator FollowPlayer()
    {
        KnightController kRef = CombatManager.Instance.GetControlledKnight();

        bool moving = false;
        while (CombatEnemyUtil.GetEnemyCount() <= 0 || !EnemySpawnManager.Instance.IsFightOngoing)
        {
            if(mKnightController.CompareState(CHARACTER_STATE.IDLE) || mKnightController.CompareState(CHARACTER_STATE.MOVE))
            {
                if(moving)
                {
                    if(Vector3.Distance(kRef.transform.position, transform.position) > mDistToStopMoving)
                    {
						// The move goal is 2.5 units from the knight toward the player, recomputed
						// every frame, rather than the player's own position.
						Vector3 dir = (kRef.transform.position - transform.position);
						dir.Normalize();
						dir *= 2.5f;
						mKnightController.MoveTo(transform.position + dir);
                    }
                    else
                    {
                        mKnightController.GoIdle();

                        if(mUsingFirstSpot)
                        {
                            // Spot one turns +65 degrees about Y on arriving. Every other knight,
                            // including one without a spot, turns -65.
                            transform.Rotate(new Vector3(0, 65, 0));
                        }
                        else
                        {
                            transform.Rotate(new Vector3(0, -65, 0));
                        }
                        
                        moving = false;
                    }
                }
                else
                {
                    if(Vector3.Distance(kRef.transform.position, transform.position) > mDistToStartMoving)
                    { 
                        moving = true;
                    }
                }
            }
			
			
            yield return null;
        }
        // Control returns to AutoPilot once enemies exist and the fight is ongoing again.
        StartCoroutine("AutoPilot");
    }

    /// <summary>
    /// Only the flag this instance took is cleared, and it is reopened for the next OnEnable.
    /// </summary>
    public void DesactivateAIKnight()
    {
        if(mUsingFirstSpot)
        {
            mUsingFirstSpot = false;
            mIsFirstSpotTaken = false;
        }
        else if(mUsingSecondSpot)
        {
            mUsingSecondSpot = false;
            mIsSecondSpotTaken = false;
        }
    }

    void OnDestroy()
    {
        // Releases the claim first, so the shared list does not keep a reference to this knight's
        // target after it is gone.
        this.UntargetEnemy(mTarget);
        this.DesactivateAIKnight();
        StopAllCoroutines();
    }
}
