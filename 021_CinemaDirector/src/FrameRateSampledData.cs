using UnityEngine;

/// <summary>
/// Histogram of per-second fps readings, indexed fps-1, with min, max and average recomputed on
/// each add.
/// </summary>
public class FrameRateSampledData
{
	// Tableau qui conserve en mémoire combien de fois le jeu a tourné dans les FPS correspondants. Par ex : A l'index 59 == A tourné 59 fois à 60 fps
	int[] m_FrameRateTable;

	// Framerate minimal atteint par le jeu sur le time frame donné
	int m_MinFrameRate;

	// Framerate maximal atteint par le jeu sur le time frame donné
	int m_MaxFrameRate;

	// Framerate moyen du jeu sur le time frame donné
	int m_AverageFrameRate;

	// Le framerate qu'on souhaite atteindre
	int m_TargetFrameRate = 30;
	public int TargetFrameRate
	{
		get
		{
			return m_TargetFrameRate;
		}
	}

	public int MinFrameRate
	{
		get
		{
			return m_MinFrameRate;
		}
	}

	public int MaxFrameRate
	{
		get
		{
			return m_MaxFrameRate;
		}
	}

	public int AverageFrameRate
	{
		get
		{
			return m_AverageFrameRate;
		}
	}

	public void Init(int aTargetFrameRate = 30)
	{
		m_TargetFrameRate = aTargetFrameRate;
		// Reuses the array when the size is unchanged, so existing counts survive a call to Init.
		if(m_FrameRateTable == null || m_FrameRateTable.Length != aTargetFrameRate)
		{
			m_FrameRateTable = new int[aTargetFrameRate];
		}
	}

	// Envoi des données pour comptabilisation des stats
	public void AddFrameRateToStats(int aFrameRate)
	{
		// Obligatoire pour ne pas sortir du tableau
		int cIndex = Mathf.Clamp(aFrameRate - 1, 0, m_TargetFrameRate - 1);
		// Readings above the target land in the top bucket; with a target of 30, a reading of 45
		// counts as 30.
		m_FrameRateTable[cIndex]++;

		ComputeStats();
	}

	// Reset les data de sampling
	public void ResetSampledData()
	{
		for (int i = 0; i < m_FrameRateTable.Length; i++)
		{
			m_FrameRateTable[i] = 0;
		}
	}

	// Détails
	void ComputeStats()
	{
		// MIN
		ComputeMinFrameRate();

		// MAX		
		ComputeMaxFrameRate();

		// AVERAGE
		ComputeAverageFrameRate();
	}

	void ComputeMinFrameRate()
	{
		// With no samples, min and max both report the target rate.
		m_MinFrameRate = m_TargetFrameRate;

		for (int i = 0; i < m_FrameRateTable.Length; i++)
		{
			int cNbFrames = m_FrameRateTable[i];
			if (cNbFrames != 0)
			{
				m_MinFrameRate = i + 1;
				break;
			}
		}
	}

	void ComputeMaxFrameRate()
	{
		m_MaxFrameRate = m_TargetFrameRate;

		for (int i = m_FrameRateTable.Length - 1; i > -1; i--)
		{
			int cNbFrames = m_FrameRateTable[i];
			if (cNbFrames != 0)
			{
				m_MaxFrameRate = i + 1;
				break;
			}
		}
	}

	void ComputeAverageFrameRate()
	{
		int cNbFramesCount = 0;
		int cTotalFps = 0;

		// On fait la somme du getFPS * par son scoring donc disons si y'a 3fois le 60 et 1 fois le 59 ca nous fait... 60*3+59
		for (int i = 0; i < m_FrameRateTable.Length; i++)
		{
			int cNbFrames = m_FrameRateTable[i];
			cNbFramesCount += cNbFrames;
			cTotalFps += cNbFrames * (i + 1);
		}

		// Leaves out one lowest reading. Counts {29:1, 30:3} give 119 - 29 = 90 over 3, for an
		// average of 30.
		cNbFramesCount--;
		cTotalFps -= m_MinFrameRate;

		// With a single sample the average is left at its previous value.
		if (cNbFramesCount > 0)
		{
			m_AverageFrameRate = cTotalFps / cNbFramesCount;
		}
	}
}
