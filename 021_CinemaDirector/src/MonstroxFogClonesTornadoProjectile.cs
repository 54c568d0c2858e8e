/*
 * A tornado projectile from the fog clones. It hits and knocks back knights, then after one second
 * dissolves its renderers and returns to its pool.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;

public class MonstroxFogClonesTornadoProjectile : DirectProjectile
{
	private int m_Damage;
	private float m_KnockbackStrenght;
	private CharacterController m_Hitter;

	public void Init(int aDamage, float aKnockbackStrenght, CharacterController aHitter)
	{
		gameObject.SetActive(true);
		m_Damage = aDamage;
		m_Hitter = aHitter;
		m_KnockbackStrenght = aKnockbackStrenght;
		
		StartCoroutine(Fade());
	}
	
	private IEnumerator Fade()
	{
		// The tornado is fully visible for one second before the dissolve starts.
		yield return new WaitForSeconds(1.0f);
		
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		yield return StartCoroutine(FadeEffect(renderers));
		// Runs only after FadeEffect has finished, so the object goes back to its pool fully
		// dissolved.
		Kill();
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
			// Pushes the knight along the line from the tornado's centre to the knight, so the
			// knight is always driven away from it.
			knight.KnockBack((knight.transform.position - transform.position).normalized, m_KnockbackStrenght);
		}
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
		// The shader value falls from 1 toward -1 by frame time, so the dissolve takes about two
		// seconds of game time.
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
