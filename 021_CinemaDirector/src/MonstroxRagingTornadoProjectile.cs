/*
 * A tornado that moves in a random horizontal direction and picks a new one every two seconds. It
 * hits knights and throws them straight up, and it starts dissolving five seconds before its
 * lifetime ends.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;

public class MonstroxRagingTornadoProjectile : DirectProjectile
{
	private int m_Damage;
	private CharacterController m_Hitter;
	/// <summary>
	/// Stays at its last value between uses. Whenever Time.time is already past it, the next Update
	/// replaces the current direction at once.
	/// </summary>
	private float m_ChangeTimer;
	
	public void Init(int aDamage, float aSpeed, float aLifetime, CharacterController aHitter)
	{
		gameObject.SetActive(true);
		m_Damage = aDamage;
		m_Hitter = aHitter;
		Shoot(GetRandomDirection(), aSpeed, aLifetime);
		StartCoroutine(Fade(aLifetime));
	}
	
	private IEnumerator Fade(float aDuration)
	{
		// The fade is timed from lifetime minus five. With a lifetime of 12, for example, the
		// dissolve starts at 7 seconds and takes about two more. A lifetime of 5 or less gives a
		// zero or negative wait.
		yield return new WaitForSeconds(aDuration - 5.0f);
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		yield return StartCoroutine(FadeEffect(renderers));
	}
	
	protected override void OnHit(Collider aOther)
	{
		KnightController knight = aOther.GetComponent<KnightController>();
		if(knight != null)
		{
			HitData data = new HitData (m_Damage, m_Hitter, null);
			data.HitFX = null;
			data.FxPoolName = GameConstants.COMBAT_SFX_POOL;
			knight.ReceiveHit(data);
			// Unlike the fog clone tornado, the knockback here ignores where the tornado is. It is
			// always straight up with a fixed strength of 30.
			knight.KnockBack(Vector3.up, 30.0f);
		}
	}
	
	protected override void Update()
	{
		if(Time.time > m_ChangeTimer)
		{
			ChangeDirection();
			m_ChangeTimer = Time.time + 2.0f;
		}
		base.Update();
	}

	private void ChangeDirection()
	{
		m_Direction = GetRandomDirection();
	}
	
	private Vector3 GetRandomDirection()
	{
		Vector3 direction = UnityEngine.Random.insideUnitSphere;
		// Zeroing y keeps the movement on the ground plane. The vector is not normalized, so its
		// length varies and is below one.
		direction.y = 0.0f;
		return direction;
	}
	
	public override void Kill()
	{
		PlayingFX playingFX = GetComponent<PlayingFX>();
		if (playingFX != null)
		{
			gameObject.SetActive(true);
			playingFX.AddToPool();
			playingFX = null;
		}
	}

	private IEnumerator FadeEffect(Renderer[] aRenderer)
	{
		MonoSingleton<FXManager>.Instance.StopParticleEmitters(gameObject, false);
		float dissolve = 1.0f; // initial value
		while(dissolve > -1.0f)
		{
			dissolve -= Time.deltaTime;
			foreach(Renderer renderer in aRenderer)
			{
				if(renderer != null)
				{
					foreach(Material materi in renderer.materials)
					{
						materi.SetFloat("_Dissolve", dissolve);
					}
				}
			}
			yield return null;
		}
	}
}
