// Engine stand-in: ParticleSystem keeping its module settings (the modules are views that write through). It plays
// from the start (play on awake) and holds its steady count of particles (rate x lifetime, up to maxParticles) at the
// emitter; Play/Simulate bring them, Stop/Clear take them away, Pause keeps them, with the children by default.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		internal MinMaxGradient m_StartColor = Color.white, m_ColorOverLifetime = Color.white;
		internal MinMaxCurve m_StartSize = 1f, m_StartSpeed = 5f, m_StartLifetime = 5f, m_StartDelay, m_StartRotation, m_Rate = 10f, m_Size = 1f, m_VelocityX, m_VelocityY, m_VelocityZ;
		internal int m_MaxParticles = 1000;
		internal bool m_Emitting = true, m_SizeOverLifetime, m_Alive = true;

		public uint randomSeed { get; set; }
		/// <summary>
		/// A plain value here: setting it does not seek playback, as Unity's does.
		/// </summary>
		public float time { get; set; }
		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
		public SizeOverLifetimeModule sizeOverLifetime { get { return new SizeOverLifetimeModule(this); } }
		public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

		public void Play(bool withChildren = true) { Each(withChildren, p => p.m_Alive = true); }
		/// <summary>
		/// Has an empty body and keeps no paused state, unlike Unity, which halts the simulation
		/// until Play.
		/// </summary>
		public void Pause(bool withChildren = true) { }
		/// <summary>
		/// Makes GetParticles report none at once; by default Unity only stops emitting and lets
		/// live particles run out their lifetime.
		/// </summary>
		public void Stop(bool withChildren = true) { Each(withChildren, p => p.m_Alive = false); }
		/// <summary>
		/// Also stops the system here until Play; in Unity a playing system keeps emitting after
		/// its particles are removed.
		/// </summary>
		public void Clear(bool withChildren = true) { Each(withChildren, p => p.m_Alive = false); }
		/// Fast-forwards by t seconds (paused there): particles exist once some time has run.
		public void Simulate(float t, bool withChildren = true) { Each(withChildren, p => p.m_Alive = t > 0f); }

		public int GetParticles(Particle[] particles)
		{
			// Reports the steady count, all at the origin, not simulated particles as Unity does.
			int lCount = !m_Alive || !m_Emitting ? 0 : Math.Min(Math.Min(particles.Length, m_MaxParticles), (int)Math.Ceiling(m_Rate.constantMax * m_StartLifetime.constantMax));
			for (int i = 0; i < lCount; i++) particles[i].position = Vector3.zero;
			return lCount;
		}

		void Each(bool withChildren, Action<ParticleSystem> action)
		{
			foreach (ParticleSystem lSystem in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) action(lSystem);
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
		}

		public struct MinMaxCurve
		{
			float m_Min, m_Max;
			ParticleSystemCurveMode m_Mode;

			public MinMaxCurve(float constant) { m_Min = m_Max = constant; m_Mode = ParticleSystemCurveMode.Constant; }
			/// <summary>
			/// Ignores the multiplier and curve, leaving both limits 0, while Unity keeps them.
			/// </summary>
			public MinMaxCurve(float multiplier, AnimationCurve curve) { m_Min = m_Max = 0f; m_Mode = ParticleSystemCurveMode.Curve; }
			public ParticleSystemCurveMode mode { get { return m_Mode; } }
			public float constant { get { return m_Max; } set { m_Min = m_Max = value; } }
			public float constantMin { get { return m_Min; } set { m_Min = value; } }
			public float constantMax { get { return m_Max; } set { m_Max = value; } }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			Color m_Color;

			public MinMaxGradient(Color color) { m_Color = color; }
			/// <summary>
			/// Ignores the gradient and holds white, while Unity keeps the gradient.
			/// </summary>
			public MinMaxGradient(Gradient gradient) { m_Color = Color.white; }
			public Color color { get { return m_Color; } set { m_Color = value; } }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
			public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
		}

		public struct MainModule
		{
			readonly ParticleSystem m_System;
			internal MainModule(ParticleSystem system) { m_System = system; }
			public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
			public MinMaxCurve startSize { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
			public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
			public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
			public MinMaxCurve startDelay { get { return m_System.m_StartDelay; } set { m_System.m_StartDelay = value; } }
			public MinMaxCurve startRotation { get { return m_System.m_StartRotation; } set { m_System.m_StartRotation = value; } }
			public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_System;
			internal EmissionModule(ParticleSystem system) { m_System = system; }
			public bool enabled { get { return m_System.m_Emitting; } set { m_System.m_Emitting = value; } }
			public MinMaxCurve rateOverTime { get { return m_System.m_Rate; } set { m_System.m_Rate = value; } }
		}

		public struct ColorOverLifetimeModule
		{
			readonly ParticleSystem m_System;
			internal ColorOverLifetimeModule(ParticleSystem system) { m_System = system; }
			public MinMaxGradient color { get { return m_System.m_ColorOverLifetime; } set { m_System.m_ColorOverLifetime = value; } }
		}

		public struct SizeOverLifetimeModule
		{
			readonly ParticleSystem m_System;
			internal SizeOverLifetimeModule(ParticleSystem system) { m_System = system; }
			public bool enabled { get { return m_System.m_SizeOverLifetime; } set { m_System.m_SizeOverLifetime = value; } }
			public MinMaxCurve size { get { return m_System.m_Size; } set { m_System.m_Size = value; } }
		}

		public struct VelocityOverLifetimeModule
		{
			readonly ParticleSystem m_System;
			internal VelocityOverLifetimeModule(ParticleSystem system) { m_System = system; }
			public MinMaxCurve x { get { return m_System.m_VelocityX; } set { m_System.m_VelocityX = value; } }
			public MinMaxCurve y { get { return m_System.m_VelocityY; } set { m_System.m_VelocityY = value; } }
			public MinMaxCurve z { get { return m_System.m_VelocityZ; } set { m_System.m_VelocityZ = value; } }
		}
	}

	public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
}
