/*
 * Runs a hazard zone that loops between an idle phase and a fire-column phase. InitForbiddenGPI
 * registers the enter, update and exit callbacks of both states on a StateMachineGame and starts
 * in IDLE; Update then steps the machine every frame unless the zone is burrowed. Entering the
 * column swaps idle particles for burst particles, fades the column mesh in, starts a looping 3D
 * sound and raises the damage-over-time percent for characters in the effect zone. Exiting
 * reverses each of these. Nothing advances until InitForbiddenGPI has run, because m_StateMachine
 * stays null before then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class ForbiddenGPIFire : ForbiddenGPI
{
    public GameObject m_FXFireIdle;
    public GameObject m_FXFireBurst;
    public MeshRenderer m_FXFireMesh;

    private const float COLUMN_APPEAR_TIME = 0.5f;
	private const string SFX_IMMUNE = "Lavapool_BattleSuitImmune_SFX";
	private const string SFX_COLUMN_APPEAR = "Lavapool_ColumnAppear_SFX";
	private const string SFX_COLUMN_LOOP = "Lavapool_ColumnLoop_SFX";
	private const string SFX_COLUMN_DOWN = "Lavapool_ColumnDown_SFX";

    private enum FORBIDDEN_GPI_FIRE_STATE
    {
        IDLE,
        FIRE_COLUMN,
    }

    private StateMachineGame m_StateMachine;
	private AudioObject m_SFXColumnLoop;

	private Coroutine m_ShowColumnMesh;

	private ForbiddenGPIFireData TypedData
	{
		get { return this.Data as ForbiddenGPIFireData; }
	}

    public override void InitForbiddenGPI() 
	{        
		base.InitForbiddenGPI();

		this.m_StateMachine = new StateMachineGame();

		this.m_StateMachine.AddState(ForbiddenGPIFire.FORBIDDEN_GPI_FIRE_STATE.IDLE, StateMachineGame.TypeActionState.OnEnter, new Action(this.OnEnterIdle));
		this.m_StateMachine.AddState(ForbiddenGPIFire.FORBIDDEN_GPI_FIRE_STATE.IDLE, StateMachineGame.TypeActionState.Update, new Action(this.OnUpdateIdle));
		this.m_StateMachine.AddState(ForbiddenGPIFire.FORBIDDEN_GPI_FIRE_STATE.IDLE, StateMachineGame.TypeActionState.OnExit, new Action(this.OnExitIdle));

		this.m_StateMachine.AddState(ForbiddenGPIFire.FORBIDDEN_GPI_FIRE_STATE.FIRE_COLUMN, StateMachineGame.TypeActionState.OnEnter, new Action(this.OnEnterFireColumn));
		this.m_StateMachine.AddState(ForbiddenGPIFire.FORBIDDEN_GPI_FIRE_STATE.FIRE_COLUMN, StateMachineGame.TypeActionState.Update, new Action(this.OnUpdateFireColumn));
		this.m_StateMachine.AddState(ForbiddenGPIFire.FORBIDDEN_GPI_FIRE_STATE.FIRE_COLUMN, StateMachineGame.TypeActionState.OnExit, new Action(this.OnExitFireColumn));

		// The state is set before the particle setup below, so OnEnterIdle has already reset the
		// damage percent to the base value.
		this.ChangeState(ForbiddenGPIFire.FORBIDDEN_GPI_FIRE_STATE.IDLE);

		if(this.m_FXFireIdle != null)
		{
			this.m_FXFireIdle.SetActive(true);
			MonoSingleton<FXManager>.Instance.PlayParticleEmitters(this.m_FXFireIdle);
		}

		// The burst object is switched on but its emitters are stopped, so later
		// PlayParticleEmitters calls only have to start emission.
		if(this.m_FXFireBurst != null)
		{
			this.m_FXFireBurst.SetActive(true);
			MonoSingleton<FXManager>.Instance.StopParticleEmitters(this.m_FXFireBurst, false);
		}
    }

    private void Update() 
	{
        if (this.m_StateMachine != null && !this.m_IsBurrowed)
        {
			this.m_StateMachine.SMUpdate();           
        }
    }		

	private void OnEnterIdle()
	{
		this.UpdateStatusEffect(false);
	}

	private void OnUpdateIdle()
	{
		// With the default m_FireColumnDelay of 4, the column starts once the state timer reaches
		// 4 seconds.
		if(this.m_StateMachine.StateTimer >= this.TypedData.m_FireColumnDelay)
		{
			this.ChangeState(ForbiddenGPIFire.FORBIDDEN_GPI_FIRE_STATE.FIRE_COLUMN);
		}
	}

	private void OnExitIdle()
	{
	}

	private void OnEnterFireColumn()
	{
		this.ActivateColumnFX(true);
		this.UpdateStatusEffect(true);

		// The loop handle is kept so OnExitFireColumn and OnDestroy can stop it; the appear sound
		// plays once and is not tracked.
		this.m_SFXColumnLoop = MonoSingleton<GameAudioManager>.Instance.Play3DSound(ForbiddenGPIFire.SFX_COLUMN_LOOP, this.transform.position, 0f, 30f);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(ForbiddenGPIFire.SFX_COLUMN_APPEAR, this.transform.position, 0f, 30f);
	}

	private void OnUpdateFireColumn()
	{
		if(this.m_StateMachine.StateTimer >= this.TypedData.m_FireColumnDuration)
		{
			this.ChangeState(ForbiddenGPIFire.FORBIDDEN_GPI_FIRE_STATE.IDLE);
		}
	}

	private void OnExitFireColumn()
	{
		this.ActivateColumnFX(false);
		if(this.m_SFXColumnLoop != null)
		{
			// Fades the loop out over half a second instead of cutting it.
			this.m_SFXColumnLoop.Stop(0.5f);
		}

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(ForbiddenGPIFire.SFX_COLUMN_DOWN, this.transform.position, 0f, 30f);
	}

	/// <summary>
	/// The two particle sets work in opposition: true stops idle fire and starts the burst, false
	/// does the reverse. The mesh fades follow the burst object, so they run only when
	/// m_FXFireBurst is assigned.
	/// </summary>
	private void ActivateColumnFX(bool aActivate)
	{
		if(this.m_FXFireIdle != null)
		{
			if(aActivate)
			{
				MonoSingleton<FXManager>.Instance.StopParticleEmitters(this.m_FXFireIdle, false);
			}
			else
			{
				MonoSingleton<FXManager>.Instance.PlayParticleEmitters(this.m_FXFireIdle);
			}
		}

		if(this.m_FXFireBurst != null)
		{
			if(aActivate)
			{
				MonoSingleton<FXManager>.Instance.PlayParticleEmitters(this.m_FXFireBurst);
				// Only the fade-in handle is kept, because Burrow must cancel it before fading
				// out; otherwise both coroutines would write alpha on the same frames.
				m_ShowColumnMesh = StartCoroutine(this.ShowColumnMesh());
			}
			else
			{
				MonoSingleton<FXManager>.Instance.StopParticleEmitters(this.m_FXFireBurst, false);
				StartCoroutine(this.HideColumnMesh());
			}
		}
	}

	public override void Burrow()
	{
		base.Burrow();

		if(m_ShowColumnMesh != null)
		{
			StopCoroutine(m_ShowColumnMesh);
		}

		StartCoroutine(HideColumnMesh());
	}

	/// <summary>
	/// Alpha rises by 2 per second, so a fade from 0 to 1 takes about half a second. At 60 frames
	/// per second that is about 0.033 per frame, or roughly 30 frames. Starting from the material's
	/// current alpha lets an interrupted fade resume where it stopped.
	/// </summary>
	private IEnumerator ShowColumnMesh()
	{
		Color vertexColor = this.m_FXFireMesh.materials[0].GetColor("_VertexAxis");

		while(vertexColor.a < 1.0f)
		{
			vertexColor.a += Time.deltaTime * 2.0f;

			SetMaterialVertexColor(vertexColor);

			yield return null;
		}

		// The last step can overshoot past 1, so the value is pinned to exactly 1.
		vertexColor.a = 1.0f;
		SetMaterialVertexColor(vertexColor);
	}

	private IEnumerator HideColumnMesh()
	{
		Color vertexColor = this.m_FXFireMesh.materials[0].GetColor("_VertexAxis");

		while(vertexColor.a > 0.0f)
		{
			vertexColor.a -= Time.deltaTime * 2.0f;

			SetMaterialVertexColor(vertexColor);

			yield return null;
		}

		vertexColor.a = 0.0f;
		SetMaterialVertexColor(vertexColor);
	}

	/// <summary>
	/// Every material on the renderer gets the same colour, so multi-material meshes fade together.
	/// </summary>
	private void SetMaterialVertexColor(Color aColor)
	{
		for(int materialIndex = 0; materialIndex < this.m_FXFireMesh.materials.Length; ++materialIndex)
		{
			this.m_FXFireMesh.materials[materialIndex].SetColor("_VertexAxis", aColor);
		}
	}

    /// <summary>
    /// Requests for the current state are ignored, so enter and exit callbacks never run twice for
    /// the same state.
    /// </summary>
    private void ChangeState(Enum aState) 
	{
        if (this.m_StateMachine == null || this.m_StateMachine.CompareState(aState))
        {
            return;
        }

        this.m_StateMachine.SetState(aState);
    }

	/// <summary>
	/// The new percent is stored in the shared damage-over-time data and also written into every
	/// DamageOverTimeEffect already on characters listed in the zone. This means characters who are
	/// already inside feel the change at once. Characters with no status list are skipped.
	/// </summary>
	private void UpdateStatusEffect(bool aHasFireColumn)
	{
		// With the default multiplier of 2, the column doubles GENERIC_GPI_DAMAGE_PERCENT, and
		// idle uses the base value.
		float finalPercent = aHasFireColumn ? ForbiddenGPI.GENERIC_GPI_DAMAGE_PERCENT * this.TypedData.m_FireColumnDamageMultiplier : ForbiddenGPI.GENERIC_GPI_DAMAGE_PERCENT;

		this.m_GenericGPIDamageOverTimeData.m_DamagePercent = finalPercent;

		foreach (KeyValuePair<CharacterController, int> character in this.m_EffectZone.ListCharacterAffected)
		{
			if (this.m_EffectZone.StatusByGameCharacter.ContainsKey(character.Key))
			{
				List<StatusEffect> effectList = this.m_EffectZone.StatusByGameCharacter[character.Key];

				for (int i = 0; i < effectList.Count; i++)
				{
					if (effectList[i] is DamageOverTimeEffect)
					{
						(effectList[i] as DamageOverTimeEffect).DamagePercent = finalPercent;
					}
				}
			}
		}
	}

	private void OnDestroy()
	{
		if(this.m_SFXColumnLoop != null)
		{
			// Stops the loop with no fade when the object is destroyed.
			this.m_SFXColumnLoop.Stop(0.0f);
		}
	}
}
