/*
 * Shows a blueprint sprite on a UI Image: Init builds a resolution-specific path from the id and
 * takes a sprite reference for it, and DeleteReference releases that stored path once and then
 * clears it.
 */
using UnityEngine;
using BelmeZa;
using UnityEngine.UI;

/// <summary>
/// Blue print icon
/// </summary>
public class BluePrintIcon : UnityBehaviour
{
		private const string DEFAULT_BLUE_PRINT_PATH = "Screens/ResultScreen/Images/{R}/";

		public Image m_Image = null;
		private string m_CurrentPath = string.Empty;

		
		/// <summary>
		/// Init with specific id
		/// </summary>
		/// <param name="a_Id">Blue print image Id</param>
		public void Init(string a_Id)
		{
				// {R} becomes the upper-cased retina value, and the id is appended directly after
				// the trailing slash.
				m_CurrentPath = DEFAULT_BLUE_PRINT_PATH.Replace ("{R}", MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue.ToUpper ()) + a_Id;
						m_Image.sprite = MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.AddSpriteReference (m_CurrentPath);
		}

		public void DeleteReference()
		{	
				if ( !string.IsNullOrEmpty( m_CurrentPath ) )
						MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.DeleteReference(m_CurrentPath);

				m_CurrentPath = string.Empty;
		}
}
