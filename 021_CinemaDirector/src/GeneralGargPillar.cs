/*
 * Makes a rock pillar breakable only while it is flagged vulnerable, and fades renderer dissolve
 * values over about one second whenever that flag is set, toggling an aura with it. Enemy capture
 * happens in two stages. While the trigger is inactive, an entering enemy is only held as pending;
 * SetPendingEnemyOnPillar then activates the trigger and passes that enemy to SetEnemy. Exit
 * events from the secure point drop a pending enemy, and ClearEnemyFromPillar undoes both stages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GeneralGargPillar : RockPillar
{
	[Serializable]
	public struct ExposureMaterial
	{
		public Renderer m_DissolveRenderer;
		public float m_FullDissolve;
		public float m_EmptyDissolve;
	}

	public List<GeneralGargPillar.ExposureMaterial> m_ExposureMaterial;

	protected bool m_IsVulnerable;

	protected bool m_IsTriggerActive;

	protected EnemyController m_PendingEnemy;

	public Vector3 SecureLocation
	{
		get
		{
			return this.m_SecurePoint.transform.position;
		}
	}

	public bool IsPillarVulnerable
	{
		get
		{
			return this.m_IsVulnerable;
		}
		set
		{
			this.m_IsVulnerable = value;
			base.StopCoroutine("AnimDissolve");
			// Assigning restarts the fade from zero even when the value is unchanged; the
			// coroutine reads m_IsVulnerable each frame to choose the direction.
			base.StartCoroutine(this.AnimDissolve());
			this.m_Aura.SetActive(this.m_IsVulnerable);
		}
	}

	protected override void Start()
	{
		base.Start();
		this.m_SecurePoint.m_OnCollisionEnd += new Action<Collider, int>(this.OnTriggerExitDelegate);
		// Start sets the field directly instead of through the property, so no fade runs and the
		// materials keep their authored dissolve values.
		this.m_IsVulnerable = false;
		this.m_IsTriggerActive = false;
		this.m_Aura.SetActive(this.m_IsVulnerable);
	}

	public override void BreakGPI(Vector3 aOrigin)
	{
		if (this.m_IsVulnerable)
		{
			base.BreakGPI(aOrigin);
		}
	}

	public void SetPendingEnemyOnPillar()
	{
		this.m_IsTriggerActive = true;
		if (this.m_PendingEnemy != null)
		{
			this.SetEnemy(this.m_PendingEnemy);
			this.m_PendingEnemy = null;
		}
	}

	public void ClearEnemyFromPillar()
	{
		this.m_Enemy = null;
		this.m_IsTriggerActive = false;
	}

	protected override void OnTriggerEnterDelegate(Collider aOther, int aId)
	{
		// Once the trigger is active, entries go to the base handling; before that, only the
		// latest enemy is kept, replacing any earlier pending one.
		if (this.m_IsTriggerActive)
		{
			base.OnTriggerEnterDelegate(aOther, aId);
			return;
		}
		EnemyController enemy = aOther.gameObject.GetComponent<EnemyController>();
		if (enemy)
		{
			this.m_PendingEnemy = enemy;
		}
	}

	protected void OnTriggerExitDelegate(Collider aOther, int aId)
	{
		EnemyController enemy = aOther.gameObject.GetComponent<EnemyController>();
		if (enemy && this.m_PendingEnemy == enemy)
		{
			this.m_PendingEnemy = null;
		}
	}

	private IEnumerator AnimDissolve()
	{
		float dissolveTimer = 0f;
		while (dissolveTimer < 1f)
		{
			dissolveTimer += Time.deltaTime;
			// The clamp makes the last step land exactly on the target; at 60 fps about 60 frames
			// pass, and a timer of 0.5 gives the midpoint value.
			dissolveTimer = ((dissolveTimer <= 1f) ? dissolveTimer : 1f);
			if (this.m_IsVulnerable)
			{
				this.SetDissolveToEmpty(dissolveTimer);
			}
			else
			{
				this.SetDissolveToFull(dissolveTimer);
			}
			yield return 0;
		}
		yield break;
	}

	protected void SetDissolveToFull(float aTime)
	{
		for (int i = 0; i < this.m_ExposureMaterial.Count; i++)
		{
			for (int j = 0; j < this.m_ExposureMaterial[i].m_DissolveRenderer.materials.Length; j++)
			{
				if (this.m_ExposureMaterial[i].m_DissolveRenderer.materials[j].HasProperty("_Dissolve"))
				{
					this.m_ExposureMaterial[i].m_DissolveRenderer.materials[j].SetFloat("_Dissolve", Mathf.Lerp(this.m_ExposureMaterial[i].m_EmptyDissolve, this.m_ExposureMaterial[i].m_FullDissolve, aTime));
				}
			}
		}
	}

	protected void SetDissolveToEmpty(float aTime)
	{
		for (int i = 0; i < this.m_ExposureMaterial.Count; i++)
		{
			for (int j = 0; j < this.m_ExposureMaterial[i].m_DissolveRenderer.materials.Length; j++)
			{
				if (this.m_ExposureMaterial[i].m_DissolveRenderer.materials[j].HasProperty("_Dissolve"))
				{
					this.m_ExposureMaterial[i].m_DissolveRenderer.materials[j].SetFloat("_Dissolve", Mathf.Lerp(this.m_ExposureMaterial[i].m_FullDissolve, this.m_ExposureMaterial[i].m_EmptyDissolve, aTime));
				}
			}
		}
	}
}
