using UnityEngine;

// Singleton pour garantir qu'on ne pourra pas créer plusieurs instances du FramerateProfiler et fausser les mesures
class FrameRateProfiler : BelmeZa.MonoSingleton<FrameRateProfiler>
{
	// Nb de frames rendues ce cycle-ci
	int m_CurrentFrameCount = 0;

	// Indique si on est en train de prélever des données pour les analyser
	bool m_IsSampling;

	// Permet de déclencher les prélèvements et la prise de mesures au moment voulu. Ex : en vidant le cache d'un niveau on déclenche un prélèvement (m_EnableSampling) et après ça on rapatrie les données avant de dégager le niveau
	bool m_EnableSampling;

	// Indique le temps écoulé depuis le début du dernier cycle
	float m_Dt;

	// La fréquence à laquelle on prélève des données sur le Framerate
	const float SAMPLING_RATE_IN_SECONDE = 1f;


	// Framerate actuel
	int m_CurrentFrameRate = 30;

	// Variable pour stocker toutes les infos du Framerate, en l'ocurrence le nb de fois ou le Framerate est tombé à x fps
	readonly FrameRateSampledData m_SampledData = new FrameRateSampledData();


	FrameCounterOverlay m_FrameCounterView;

	// Le framerate sur lequel on se base pour les calculs de % et autres stats. Si un jour le jeu passe à 60fps il suffira de changer cette valeur la
	public int TargetFrameRate
	{
		set
		{			
			m_SampledData.Init(value);
			Init();
		}
		get
		{
			return m_SampledData.TargetFrameRate;
		}
	}

	public FrameRateSampledData SampledData
	{
		get
		{
			return m_SampledData;
		}
	}

	// Framerate actuel
	public int CurrentFrameRate
	{
		get
		{
			return m_CurrentFrameRate;
		}
	}

	public bool EnableSampling
	{
		set
		{
			m_EnableSampling = value;
		}
		get
		{
			return m_EnableSampling;
		}
	}

	/// <summary>
	/// Keeps the target rate (30 until set) and starts sampling, which also clears any earlier samples.
	/// </summary>
	protected override void Init()
	{
		m_SampledData.Init(m_SampledData.TargetFrameRate);
		// Au démarrage on n'a pas encore commencé à prélever des données
		m_IsSampling = false;

		m_FrameCounterView = GetComponent<FrameCounterOverlay>();
		StartSampling();
	}

	// Update is called once per frame
	void Update()
	{
		// Si le temps écoulé est supérieur au temps nécessaire pour acter le FPS
		m_Dt += Time.unscaledDeltaTime;
		// Uses unscaled time so that pausing or slow motion does not distort the count.
		if (m_Dt >= SAMPLING_RATE_IN_SECONDE)
		{
			// Reset
			m_CurrentFrameRate = m_CurrentFrameCount;
			m_CurrentFrameCount = 0;

			// Gestion du prélèvement
			if (m_EnableSampling && m_IsSampling)
			{
				m_SampledData.AddFrameRateToStats(m_CurrentFrameRate);
			}

			// Dans tous les cas on reset le temps écoulé du cycle
			m_Dt = 0;
		}

		// The increment follows the check, so the frame that closes a cycle counts toward the next
		// one.
		m_CurrentFrameCount++;
	}

	// Début du prélèvement
	public void StartSampling()
	{
		// A second call while sampling is already running keeps the collected data rather than
		// clearing it.
		if (!m_IsSampling)
		{
			m_SampledData.ResetSampledData();
			m_IsSampling = true;
		}
	}

	// Arrêt du prélèvement
	public void StopSampling()
	{
		if (m_IsSampling)
		{
			m_IsSampling = false;
		}
	}

	// Envoi du sampling à la vue
	public void ReportSampledData(string aSceneName)
	{
		StopSampling();

		// Needs a FrameCounterOverlay on the same object; Init looks it up with GetComponent.
		m_FrameCounterView.ShowLastLevelSampledData(aSceneName, m_SampledData);
	}
}
