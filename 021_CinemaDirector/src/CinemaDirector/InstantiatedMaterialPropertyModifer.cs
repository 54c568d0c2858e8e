/*
 * Captures each renderer's materials under an actor, remembers the original value of one named
 * shader property, and then writes new values or the originals back.
 * InstantiatedMaterialPropertyModifer holds one MaterialPackage per renderer, at the same index as
 * its Renderer. Initialize fills both arrays and must come before ApplyValueToMaterialProperty and
 * ResetMaterialPackages, which each assign the edited package array back to its renderer.
 * MaterialPackage records the originals when built and switches on the property type to call the
 * matching float, int, Color or Vector4 setter or getter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector
{
	public class InstantiatedMaterialPropertyModifer<T>
	{
		string m_PropertyName;
		Renderer[] m_Renderers;
		MaterialPackage<T>[] m_MaterialPackages;

		public InstantiatedMaterialPropertyModifer(string aPropertyName)
		{
			m_PropertyName = aPropertyName;
		}

		public void Initialize(GameObject Actor, bool aRepresentInGame)
		{
			m_Renderers = Actor.GetComponentsInChildren<Renderer>();
			m_MaterialPackages = new MaterialPackage<T>[m_Renderers.Length];

		    for (var i = 0; i < m_Renderers.Length; i++)
		    {
			    // Reading materials, in play mode or when the in-game representation is asked for,
			    // gives per-renderer instances. Otherwise copies of the shared materials are made,
			    // so edits do not reach the shared assets.
			    if (Application.isPlaying || aRepresentInGame)
			    {
				    List<Material> tempMaterials = new List<Material>();
				    for (var k = 0; k < m_Renderers[i].materials.Length; k++)
				    {
					    if (m_Renderers[i].materials[k] == null)
					    {
						    continue;
					    }
					    // Null slots are skipped, so a package can hold fewer materials than the
					    // renderer has slots, and that shorter array is what later gets assigned
					    // back to the renderer.
					    tempMaterials.Add(m_Renderers[i].materials[k]);
				    }
				    m_MaterialPackages[i] = new MaterialPackage<T>(tempMaterials.ToArray(), m_PropertyName);
			    }
			    else
			    {
				    List<Material> tempMaterials = new List<Material>();
				    for (var k = 0; k < m_Renderers[i].sharedMaterials.Length; k++)
				    {
					    if (m_Renderers[i].sharedMaterials[k] == null)
					    {
						    continue;
					    }
					    tempMaterials.Add(new Material(m_Renderers[i].sharedMaterials[k]));
				    }
				    m_MaterialPackages[i] = new MaterialPackage<T>(tempMaterials.ToArray(), m_PropertyName);
			    }
		    }
		}

		public void ResetMaterialPackages()
		{
			// A null or empty property name makes both reset and apply do nothing.
			if (string.IsNullOrEmpty(m_PropertyName))
			{
				return;
			}

		    for (int i = 0; i < m_MaterialPackages.Length; i++)
		    {
				m_MaterialPackages[i].ResetMaterials(m_PropertyName);
				if (m_Renderers[i] == null || m_MaterialPackages[i] == null)
				{
					continue;
				}
				m_Renderers[i].materials = m_MaterialPackages[i].m_Materials;
			}
		}

		public void ApplyValueToMaterialProperty(T aValue)
		{
			if (string.IsNullOrEmpty(m_PropertyName))
			{
				return;
			}

			for (int i = 0; i < m_MaterialPackages.Length; i++)
			{
				m_MaterialPackages[i].ModifyPropertyInAllMaterials(m_PropertyName, aValue);
				m_Renderers[i].materials = m_MaterialPackages[i].m_Materials;
			}
		}

		/// <summary>
		/// Kill clears the name, both arrays and each package. Afterwards, apply and reset calls
		/// return at their name check.
		/// </summary>
		public void Kill()
		{
			m_PropertyName = null;
			if (m_Renderers != null)
			{
				for (var i = 0; i < m_Renderers.Length; i++)
				{
					m_Renderers[i] = null;
				}

				m_Renderers = null;
			}

			if (m_MaterialPackages != null)
			{
				for (var i = 0; i < m_MaterialPackages.Length; i++)
				{
					m_MaterialPackages[i].Kill();
					m_MaterialPackages[i] = null;
				}

				m_MaterialPackages = null;
			}
		}
	}

	[System.Serializable]
	public class MaterialPackage<T>
	{
		public Material[] m_Materials;
		T[] m_OriginalValues;

		public MaterialPackage(Material[] aMaterials, string aPropertyName)
		{
			m_Materials = aMaterials;
			SetOriginalValues(aPropertyName);
		}

		public void ResetMaterials(string aPropertyName)
		{
			// The originals line up with the materials by index, so a length mismatch or an empty
			// list skips the reset.
			if (m_Materials == null || m_Materials.Length == 0 || m_Materials.Length != m_OriginalValues.Length)
			{
				return;
			}

			for (var i = 0; i < m_Materials.Length; i++)
			{
				if (m_Materials[i].HasProperty(aPropertyName))
				{
					ModifyProperty(m_Materials[i], aPropertyName, m_OriginalValues[i]);
				}
			}
		}

		public void ModifyPropertyInAllMaterials(string aPropertyName, T aValue)
		{
			if (m_Materials == null || m_Materials.Length == 0)
			{
				return;
			}

			for (var i = 0; i < m_Materials.Length; i++)
			{
				if (m_Materials[i].HasProperty(aPropertyName))
				{
					ModifyProperty(m_Materials[i], aPropertyName, aValue);
				}
			}
		}

		void SetOriginalValues(string aPropertyName)
		{
			if (m_Materials == null || m_Materials.Length == 0)
			{
				return;
			}

			// A material without the property keeps default(T) here, and reset skips it through
			// the same HasProperty test.
			m_OriginalValues = new T[m_Materials.Length];
			for (var i = 0; i < m_Materials.Length; i++)
			{
				if (m_Materials[i].HasProperty(aPropertyName))
				{
					m_OriginalValues[i] = FetchProperty(m_Materials[i], aPropertyName);
				}
			}
		}

		void ModifyProperty(Material aMaterial, string aPropertyName, T aValue)
		{
			// Dispatch is on the runtime type of aValue, so a T other than float, int, Color or
			// Vector4 sets nothing.
			System.Type type = aValue.GetType();

			if (type == typeof(float))
			{
				aMaterial.SetFloat(aPropertyName, GenericCast<float>(aValue));
			}
			else if (type == typeof(int))
			{
				aMaterial.SetInt(aPropertyName, GenericCast<int>(aValue));
			}
			else if (type == typeof(Color))
			{
				aMaterial.SetColor(aPropertyName, GenericCast<Color>(aValue));
			}
			else if (type == typeof(Vector4))
			{
				aMaterial.SetVector(aPropertyName, GenericCast<Vector4>(aValue));
			}
		}

		T1 GenericCast<T1>(object input)
		{
			// Going through object lets a boxed value be unboxed as the concrete type or as T. The
			// cast succeeds only when the types match exactly, which the type checks around each
			// call ensure.
			return (T1)input;
		}

		T FetchProperty(Material aMaterial, string aPropertyName)
		{
			if (typeof(T) == typeof(float))
			{
				return GenericCast<T>(aMaterial.GetFloat(aPropertyName));
			}
			else if (typeof(T) == typeof(int))
			{
				return GenericCast<T>(aMaterial.GetInt(aPropertyName));
			}
			else if (typeof(T) == typeof(Color))
			{
				return GenericCast<T>(aMaterial.GetColor(aPropertyName));
			}
			else if (typeof(T) == typeof(Vector4))
			{
				return GenericCast<T>(aMaterial.GetVector(aPropertyName));
			}
			// Any other T records default(T) as the original.
			return default(T);
		}

		public void Kill()
		{
			if (m_OriginalValues != null)
			{
				for (var i = 0; i < m_OriginalValues.Length; i++)
				{
					m_OriginalValues[i] = default(T);
				}

				m_OriginalValues = null;
			}

			if (m_Materials != null)
			{
				for (var i = 0; i < m_Materials.Length; i++)
				{
					m_Materials[i] = null;
				}

				m_Materials = null;
			}
		}
	}
}
