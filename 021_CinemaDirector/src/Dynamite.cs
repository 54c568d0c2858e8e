/*
 * Thrown explosive that deals area damage and can split into smaller copies of itself. Shoot
 * resets per-throw state, launches the object on a ballistic arc and starts coroutines: a short
 * delay before the collider turns on, a five-second fallback explosion and, for fused throws, a
 * countdown that blinks the emission faster as it nears zero. Collision-mode throws explode on
 * their first hit, while a bounce switches them over to the fuse. Explode damages characters on
 * the thrower's opposing layer, returns this object to its pool and may spawn sub-dynamites, which
 * are tracked so Kill can take them down too.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dynamite : Projectile
{
    /// <summary>
    /// Fuse length in seconds for fused throws; blinking begins once less than 45% of it remains.
    /// </summary>
    public float m_ExplosionDelay = 4.0f;
    public float m_ExplostionRadius = 3.0f;
    public bool m_IsSplittingInSubDynamites;
    public int m_SubDynamiteCount;
    public int m_SubDynamiteDamage;

    /// <summary>
    /// Fuse countdown, reloaded from m_ExplosionDelay on every Shoot.
    /// </summary>
    private float mExplosionTimeLeft = 1.0f;

    public GameObject sphere;

    private bool mIsRed = false;

    private bool mExplodeOnCollision;
    /// <summary>
    /// Seconds until the next emission toggle; it is zero on a new instance, so the first toggle
    /// comes on the first blinking frame.
    /// </summary>
    private float mNextBlink;

    private int mDamage;
    private EHitStrength m_HitStrength;
    private CharacterController mThrower;

    private float MAX_INTENSITY_EMISSION = 1.0f;
    private float MIN_INTENSITY_EMMISION = 0.0f;
    private string SHADER_EMISSION = "_EmissionIntensity";

    private AudioObject m_ExplosionSFX;
    /// <summary>
    /// Sub-dynamites spawned by this one that are not yet back in the pool; Kill uses this list to
    /// remove them as well.
    /// </summary>
    private List<PlayingFX> m_SubDynamiteList;
    /// <summary>
    /// Characters the explosion skips; Shoot seeds it with the thrower.
    /// </summary>
    private List<CharacterController> m_ExceptedTarget;

    public void Shoot(Vector3 aTarget, int aDamage, bool aExplodeOnCollision, CharacterController aThrower, bool aNeedResize, float aBonusSize, EHitStrength aHitStrength = EHitStrength.STRONG)
    {
        // Fresh lists on every throw, so a pooled dynamite carries no sub-dynamites or exclusions
        // over from its last use.
        m_SubDynamiteList = new List<PlayingFX>();
        m_ExceptedTarget = new List<CharacterController>();

        // Prediction runs only for collision-mode throws, but the component is used below to
        // compute the launch velocity in both modes.
        TrajectoryPrediction trajectoryPrediction = GetComponent<TrajectoryPrediction>();
        trajectoryPrediction.enabled = aExplodeOnCollision;
        if (aExplodeOnCollision)
        {
            trajectoryPrediction.Init(string.Empty, true);
        }

        // Unresized throws go back to scale 1, because a pooled object keeps the scale from its
        // last use; otherwise aBonusSize is a uniform scale, e.g. 0.7 for a sub-dynamite split
        // from a size-1 parent.
        if (!aNeedResize)
        {
            this.transform.localScale = Vector3.one;
        }
        else
        {
            this.transform.localScale = new Vector3(aBonusSize, aBonusSize, aBonusSize);
        }

        mThrower = aThrower;
        mDamage = aDamage;
        m_HitStrength = aHitStrength;
        mExplodeOnCollision = aExplodeOnCollision;

        GetComponent<Rigidbody>().velocity = Vector3.zero;
        m_ExceptedTarget.Add(mThrower);

        // The third BallisticVel argument is 8 for collision-mode throws and 2 for fused ones.
        GetComponent<Rigidbody>().velocity = trajectoryPrediction.BallisticVel(aTarget, transform.position, aExplodeOnCollision ? 8.0f : 2.0f);
        mExplosionTimeLeft = m_ExplosionDelay;
        // Random torque of up to 100 on each axis makes it tumble in flight.
        GetComponent<Rigidbody>().AddTorque(new Vector3(Random.Range(0f, 100f), Random.Range(0f, 100f), Random.Range(0f, 100f)));

        gameObject.layer = LayerConstants.PROJECTILE;

        if (aThrower != null)
        {
            InitLayerMask(aThrower.IsAlly());
        }

        // The collider is off for the first 0.15 s, so no hit can register then; OnEnterPool turns
        // it off again before the next use.
        StartCoroutine(WaitAndActivateCollider());

        if (!mExplodeOnCollision)
        {
            StartCoroutine(WaitAndExplode());
        }

        // Fallback explosion 5 s after the throw, which also covers collision-mode throws that
        // never hit anything.
        StartCoroutine(FailSafeKill());
    }

    private IEnumerator WaitAndActivateCollider()
    {
        yield return new WaitForSeconds(0.15f);
        GetComponent<Collider>().enabled = true;
    }

    private IEnumerator FailSafeKill()
    {
        yield return new WaitForSeconds(5.0f);
        Explode();
    }

    private IEnumerator WaitAndExplode()
    {
        // With a 4 s delay, blinking starts once less than 1.8 s is left; at 1.8 s the next toggle
        // is 0.18 s away and at 0.5 s only 0.05 s away, so the blinks speed up toward the blast.
        while (mExplosionTimeLeft > 0)
        {
            mExplosionTimeLeft -= Time.deltaTime;
            if (mExplosionTimeLeft < m_ExplosionDelay * 0.45f)
            {
                mNextBlink -= Time.deltaTime;
                if (mNextBlink <= 0)
                {
                    ToggleColor();
                    mNextBlink = mExplosionTimeLeft * 0.1f;
                }
            }
            yield return null;
        }
        Explode();
    }

    /*********************************
     * Explode 
     *********************************/
    private void Explode()
    {
        StopCoroutine(FailSafeKill());

        m_ExplosionSFX = GameAudioManager.Instance.Play3DSound("DynamiteScurrier_Dynamite_Explosion_SFX", this.transform.position);

        // Hits enemies when the thrower is an ally and knights otherwise, including when there is
        // no thrower; the thrower is skipped through m_ExceptedTarget.
        List<CharacterController> CharaList = CombatEnemyUtil.GetCharactersInRange(this.transform.position, m_ExplostionRadius, (mThrower != null && mThrower.IsAlly()) ? (int)LayerMaskConstants.ENEMY : (int)LayerMaskConstants.KNIGHT, m_ExceptedTarget);
        // One HitData is shared by every target in range.
        HitData hitData = new HitData(mDamage, mThrower);
        hitData.HitStrength = m_HitStrength;
        for (int i = 0; i < CharaList.Count; i++)
        {
            CharacterController target = CharaList[i];
            if (target != null)
            {
                target.ReceiveHit(hitData);
            }
        }

        FXManager.Instance.PlayFX(EFX.DYNAMITE_EXPLOSION, this.transform.position, Vector3.zero, 1.25f, "CombatSpecific", -1, false, false);

        // Returns this dynamite to its pool right after the blast; the split below still reads its
        // position and scale.
        var playingFX = GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            playingFX.AddToPool();
            playingFX = null;
        }

        if (m_IsSplittingInSubDynamites)
        {
            for (int i = 0; i < m_SubDynamiteCount; i++)
            {
                PlayingFX FX = FXManager.Instance.PlayFX(EFX.DYNAMITE, this.transform.position, Vector3.zero, 0.0f, "CombatSpecific", -1, false, false);
                // The subscription drops each sub-dynamite from the list when it returns to the
                // pool on its own.
                FX.OnAddedToPool += OnSubDynamiteReturnedToPool;
                m_SubDynamiteList.Add(FX);

                // insideUnitCircle scaled by 1 to 5 gives an XZ offset of length up to 5, possibly
                // near zero, around the blast as the landing target.
                Vector2 randDir = Random.insideUnitCircle * Random.Range(1f, 5f);
                Dynamite subDynamite = FX.GetComponent<Dynamite>();
                // Cleared so sub-dynamites never split again.
                subDynamite.m_IsSplittingInSubDynamites = false;
                // Sub-dynamites get 70% of this one's x scale, e.g. 0.7 for a scale of 1.
                float bonusSize = 0.7f * (transform.localScale.x);
                subDynamite.Shoot(this.transform.position + new Vector3(randDir.x, 0, randDir.y), m_SubDynamiteDamage, true, mThrower, true, bonusSize, EHitStrength.STRONG);
            }
        }
    }

    private void OnSubDynamiteReturnedToPool(PlayingFX aDynamiteFX)
    {
        aDynamiteFX.OnAddedToPool -= OnSubDynamiteReturnedToPool;
        m_SubDynamiteList.Remove(aDynamiteFX);
    }

    /*********************************
     * Light Management for Blinking
     *********************************/
    private void ToggleColor()
    {
        // Alternates fades: when red it fades down, otherwise it fades up, then flips the flag.
        if (mIsRed)
        {
            StopCoroutine(ToggleNormalColor());
            StartCoroutine(ToggleNormalColor());
        }
        else
        {
            StopCoroutine(ToggleRedColor());
            StartCoroutine(ToggleRedColor());
        }
        mIsRed = !mIsRed;
    }

    // Fade the emission intensity down toward the normal color
    IEnumerator ToggleNormalColor()
    {
        if (GetComponent<Renderer>())
        {
            Material material = GetComponent<Renderer>().material;
            float emission = MAX_INTENSITY_EMISSION;
            while (emission > MIN_INTENSITY_EMMISION)
            {
                // Emission falls by one unit per second, so a full fade from 1 to 0 takes about
                // one second; the rise works the same way.
                emission -= Time.deltaTime;
                material.SetFloat(SHADER_EMISSION, emission);
                yield return null;
            }
        }
    }

    // Fade the emission intensity up toward the red
    IEnumerator ToggleRedColor()
    {
        if (GetComponent<Renderer>())
        {
            Material material = GetComponent<Renderer>().material;
            float emission = MIN_INTENSITY_EMMISION;
            while (emission < MAX_INTENSITY_EMISSION)
            {
                emission += Time.deltaTime;
                material.SetFloat(SHADER_EMISSION, emission);
                yield return null;
            }
        }
    }

    private void StopCoroutineColors()
    {
        StopCoroutine(ToggleNormalColor());
        StopCoroutine(ToggleRedColor());
    }

    private void ResetColorShader()
    {
        if (GetComponent<Renderer>())
        {
            GetComponent<Renderer>().material.SetFloat(SHADER_EMISSION, MIN_INTENSITY_EMMISION);
        }
    }

    /*********************************
     * Pool method
     *********************************/
    public override void OnEnterPool()
    {
        mIsRed = false;

        // The collider goes off here so the next Shoot's delayed activation starts from a disabled
        // collider.
        GetComponent<Collider>().enabled = false;

        StopCoroutineColors();
        // Emission is reset to 0 so a reused dynamite does not start out lit.
        ResetColorShader();

        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
    }

    public override void Kill()
    {
        // Stops the fuse, fallback and fade coroutines so none of them can call Explode after
        // removal.
        StopAllCoroutines();

        var playingFX = GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            playingFX.AddToPool();
            playingFX = null;
        }

        if (m_ExplosionSFX != null && m_ExplosionSFX.IsPlaying())
        {
            m_ExplosionSFX.Stop();
        }

        if (m_SubDynamiteList != null)
        {
            for (int i = 0; i < m_SubDynamiteList.Count; ++i)
            {
                // Unsubscribing first keeps the callback from removing entries while this loop
                // walks the list, since killing a sub-dynamite returns it to the pool.
                m_SubDynamiteList[i].OnAddedToPool -= OnSubDynamiteReturnedToPool;
                m_SubDynamiteList[i].GetComponent<Dynamite>().Kill();
            }
            m_SubDynamiteList.Clear();
            m_SubDynamiteList = null;
        }
    }

    /*********************************
     * Collision with the ground
     *********************************/
    public override void Bounce(Vector3 aDirection)
    {
        base.Bounce(aDirection);

        // A collision-mode dynamite has no fuse yet; after a bounce it stops exploding on contact
        // and starts the fuse, while a fused one keeps its running countdown.
        bool fuseRunning = !mExplodeOnCollision;
        mExplodeOnCollision = false;
        GetComponent<TrajectoryPrediction>().enabled = false;
        if (!fuseRunning)
        {
            StartCoroutine(WaitAndExplode());
        }
    }

    protected override void OnHit(Collider aOther)
    {
        if (mExplodeOnCollision)
        {
            Explode();
        }
        else if (aOther.gameObject.layer == LayerConstants.GROUND)
        {
            gameObject.layer = LayerConstants.LOOT;
        }
    }
}
