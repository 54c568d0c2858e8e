/*
 * A thrown explosive rock with two modes. In impact mode it explodes on any hit. In fuse mode a
 * countdown from m_ExplosionDelay runs, with blinking in its final stretch. In both modes a
 * five-second fallback also calls Explode. The explosion hits the thrower's opposing side within
 * m_ExplostionRadius, leaves out the thrower, plays a tinted effect and returns the rock to its
 * pool. A bounce switches the rock to fuse mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class PebblerRock : Projectile
{
    public int m_SubDynamiteCount;
    public int m_SubDynamiteDamage;
    public GameObject sphere;
    public float m_ExplosionDelay = 4f;
    public float m_ExplostionRadius = 3f;

    /// <summary>
    /// Overwritten with m_ExplosionDelay on every Shoot, so this starting value is never read.
    /// </summary>
    private float mExplosionTimeLeft = 1f;

    /// <summary>
    /// The two alpha levels that ToggleColor switches between.
    /// </summary>
    private float MAX_INTENSITY = 1f;
    private float MIN_INTENSITY = 0.29f;
    private bool mIsRed = false;

    private bool mExplodeOnCollision;

    /// <summary>
    /// Time left until the next blink toggle. It counts down only during the blinking stretch.
    /// </summary>
    private float mNextBlink = 0f;

    private int mDamage = 0;
	private EHitStrength m_HitStrength = EHitStrength.STRONG;
    private List<FXColor> m_FXColorList;
    private CharacterController mThrower = null;
    /// <summary>
    /// The thrower is added on each Shoot so the explosion never hits whoever threw it.
    /// </summary>
    private List<CharacterController> m_ExceptedTarget;
	private AudioObject m_ExplosionSFX;
    
	public void Shoot(Vector3 aTarget, int aDamage, bool aExplodeOnCollision, CharacterController aThrower, bool aNeedResize, float aBonusSize, EHitStrength aHitStrength = EHitStrength.STRONG, List<FXColor> aFXColorList = null)
    {
        TrajectoryPrediction trajPred = GetComponent<TrajectoryPrediction>();
        // Trajectory prediction stays active only in impact mode. BallisticVel below is still
        // called in both modes.
        trajPred.enabled = aExplodeOnCollision;
        m_ExceptedTarget = new List<CharacterController>();

        if (aExplodeOnCollision)
        {
            trajPred.Init(string.Empty, true);
        }
        
        // Scale is set on every throw, either to one or to a uniform aBonusSize, so a pooled rock
        // never keeps an old size.
        if(!aNeedResize )
        {
            transform.localScale = Vector3.one;
        }
        else
        {
            transform.localScale = new Vector3(aBonusSize, aBonusSize, aBonusSize);
        }
        
        mThrower = aThrower;
        mDamage = aDamage;
		m_HitStrength = aHitStrength;
        m_FXColorList = aFXColorList;
        mExplodeOnCollision = aExplodeOnCollision;

        mExplosionTimeLeft = m_ExplosionDelay;
        // Excludes the thrower from the explosion range query.
        m_ExceptedTarget.Add(mThrower);

        Rigidbody body = GetComponent<Rigidbody>();
        body.velocity = Vector3.zero;
        // The velocity is cleared first so none is left over from a pooled use. The third argument
        // is 8 in impact mode and 2 in fuse mode.
        body.velocity = trajPred.BallisticVel(aTarget, transform.position, aExplodeOnCollision ? 8f : 2f);
        // Random spin of 0 to 100 on each axis.
        body.AddTorque(new Vector3(UnityEngine.Random.Range(0f, 100f), UnityEngine.Random.Range(0f, 100f), UnityEngine.Random.Range(0f, 100f)));

        gameObject.layer = LayerConstants.PROJECTILE;

        // The layer mask is set only when there is a thrower.
        if (mThrower != null)
        {
            InitLayerMask(mThrower.IsAlly());
        }

        // allow some time for projectile to escape thrower collisions
        StartCoroutine(WaitAndActivateCollider());

        // Only fuse mode starts the countdown here. Impact mode relies on OnHit or on the
        // fallback.
        if (!mExplodeOnCollision)
        {
            StartCoroutine(WaitAndExplode());
        }
		
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("PebblerRockthrower_Dynamite_Fuse_SFX", transform);

        // Explodes after five seconds even if neither the countdown nor a hit has done so.
        StartCoroutine(FailSafeKill());
    }

    private IEnumerator WaitAndActivateCollider()
    {
        yield return new WaitForSeconds(0.15f);
        // The collider is enabled only here, and OnEnterPool disables it again for the next throw.
        GetComponent<Collider>().enabled = true;
    }

    private IEnumerator FailSafeKill()
    {
        yield return new WaitForSeconds(5f);
        Explode();
    }

    private IEnumerator WaitAndExplode()
    {
        while (mExplosionTimeLeft > 0f)
        {
            mExplosionTimeLeft = mExplosionTimeLeft - Time.deltaTime;

            // Blinking starts once under 45% of the delay is left. Each toggle waits 10% of the
            // time that remains. With a delay of 4, blinking starts below 1.8 seconds: at 1.8
            // seconds left the next toggle waits 0.18 seconds, and at 0.5 seconds left it waits
            // 0.05, so the blinking speeds up.
            if (mExplosionTimeLeft < (m_ExplosionDelay * 0.45f))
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

    private void Explode()
    {
        StopCoroutine(FailSafeKill());

        m_ExplosionSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound("PebblerRockthrower_Dynamite_Explosion_SFX", transform.position, 0f, 500f);

        // An allied thrower damages the enemy layer and any other thrower damages the ally layer,
        // with the thrower left out.
        List<CharacterController> charactersInRange = CombatEnemyUtil.GetCharactersInRange(transform.position, m_ExplostionRadius, mThrower.IsAlly() ? GameConstants.ENEMY_LAYER_MASK : GameConstants.ALLY_LAYER_MASK, m_ExceptedTarget);

        HitData data = new HitData(mDamage, mThrower, null);
		// Every character caught shares one HitData carrying the throw's damage and hit strength.
		data.HitStrength = m_HitStrength;

        foreach (CharacterController character in charactersInRange)
        {
            if (character != null)
            {
                character.ReceiveHit(data);
            }
        }

        PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(EFX.DYNAMITE_EXPLOSION, transform.position, Vector3.zero, 1.25f, GameConstants.COMBAT_SFX_POOL, -1f);
        // Tints the explosion with the colours given to Shoot, which may be null.
        fx.SetFxColor(m_FXColorList);

        PlayingFX playingFX = GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            playingFX.AddToPool();
            playingFX = null;
        }
    }

    private void ToggleColor()
    {
        Renderer renderer = GetComponentInChildren<Renderer>();
        if (renderer)
        {
            Color colour = renderer.material.color;

            // Alternates the material alpha between 0.29 and 1. The first toggle after a reset
            // dims it.
            if (!mIsRed)
            {
                colour.a = MIN_INTENSITY;
            }
            else
            {
                colour.a = MAX_INTENSITY;
            }

            renderer.material.color = colour;
        }

        mIsRed = !mIsRed;
    }

    private void ResetColorShader()
    {
        Renderer renderer = GetComponentInChildren<Renderer>();
        if (renderer)
        {
            Color colour = renderer.material.color;
            colour.a = MAX_INTENSITY;;

            renderer.material.color = colour;
        }
    }

	public override void OnEnterPool()
    {
        // Clears the blink phase, turns the collider off and restores full alpha, so a reused rock
        // starts out unblinking and without collisions.
        mIsRed = false;

        GetComponent<Collider>().enabled = false;
        ResetColorShader();
        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
    }

    public override void Kill()
    {
        // Stops the countdown, the collider delay and the fallback before returning to the pool.
        // The explosion sound is cut only while it is still playing.
        StopAllCoroutines();
        
        PlayingFX playingFX = GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            playingFX.AddToPool();
            playingFX = null;
        }
		
        if (m_ExplosionSFX != null && m_ExplosionSFX.IsPlaying())
        {
            m_ExplosionSFX.Stop();
        }
    }

    /// <summary>
    /// After a deflection the rock switches to fuse mode and its blink countdown starts if not already running.
    /// </summary>
    public override void Bounce(Vector3 aDirection)
    {
        base.Bounce(aDirection);
        // Records the mode before switching. A rock already in fuse mode keeps its running
        // countdown, while an impact rock starts one from the m_ExplosionDelay value set in Shoot.
        bool fuseRunning = !mExplodeOnCollision;
        mExplodeOnCollision = false;
        // Trajectory prediction is turned off because the rock no longer follows its thrown arc.
        GetComponent<TrajectoryPrediction>().enabled = false;

        if (!fuseRunning)
        {
            StartCoroutine(WaitAndExplode());
        }
    }

    protected override void OnHit(Collider aOther)
    {
        // In impact mode any collider sets it off. In fuse mode touching the ground only moves the
        // rock to the loot layer.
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
