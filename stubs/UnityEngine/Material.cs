// Engine stand-in: Material keeping the property values it is given, by property id.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

		public Shader shader { get; set; }
		/// <summary>
		/// Starts at 0 and ignores the shader here; Unity reports the shader's queue until one is
		/// set.
		/// </summary>
		public int renderQueue { get; set; }

		// A material asset loaded from its file.
		private Material() : this((Shader)null) { }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : string.Empty;
		}

		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			m_Values = new Dictionary<int, object>(source.m_Values);
		}

		/// The stand-in's shaders have every property.
		public bool HasProperty(string name) { return true; }

		private T Get<T>(int aId)
		{
			object lValue;
			return m_Values.TryGetValue(aId, out lValue) && lValue is T ? (T)lValue : default(T);
		}

		public void SetFloat(string name, float value) { m_Values[Shader.PropertyToID(name)] = value; }
		public void SetFloat(int nameID, float value) { m_Values[nameID] = value; }
		public float GetFloat(string name) { return Get<float>(Shader.PropertyToID(name)); }
		public void SetInt(string name, int value) { SetFloat(name, value); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetColor(string name, Color value) { m_Values[Shader.PropertyToID(name)] = value; }
		public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
		public void SetVector(string name, Vector4 value) { m_Values[Shader.PropertyToID(name)] = value; }
		/// <summary>
		/// A colour stored under this name reads as zero here; Unity converts between colour and
		/// vector properties.
		/// </summary>
		public Vector4 GetVector(string name) { return Get<Vector4>(Shader.PropertyToID(name)); }
		public void SetTexture(string name, Texture value) { m_Values[Shader.PropertyToID(name)] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name)); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetVector("_MainTex_Offset"); } set { SetVector("_MainTex_Offset", value); } }
	}
}
