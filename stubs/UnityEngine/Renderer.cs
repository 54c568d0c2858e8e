// Engine stand-in: Renderer keeping its materials and settings; material/materials give per-renderer copies like the engine.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_SharedMaterials = new Material[0];
		private bool m_Instanced;

		public bool enabled { get; set; } = true;
		/// <summary>
		/// True when enabled and active, unlike Unity, where it means a camera sees it.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; }
		/// <summary>
		/// Zero-size box at the position; Unity's encloses the rendered geometry.
		/// </summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set { m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = false; }
		}

		public Material material
		{
			get { var lMaterials = materials; return lMaterials.Length > 0 ? lMaterials[0] : null; }
			set { sharedMaterial = value; m_Instanced = true; }
		}

		public Material[] materials
		{
			get
			{
				if (!m_Instanced)
				{
					for (int i = 0; i < m_SharedMaterials.Length; i++)
					{
						if (m_SharedMaterials[i] != null)
						{
							m_SharedMaterials[i] = new Material(m_SharedMaterials[i]) { name = m_SharedMaterials[i].name + " (Instance)" };
						}
					}
					m_Instanced = true;
				}
				return (Material[])m_SharedMaterials.Clone();
			}
			set { sharedMaterials = value; m_Instanced = true; }
		}
	}
}
