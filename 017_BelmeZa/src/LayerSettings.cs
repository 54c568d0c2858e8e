/*
 * Stores the game's screen layers in an asset and keeps two lists in step. Unity serializes the
 * concrete m_Layers list, while code reads the interface-typed Layers property, which is rebuilt
 * from it after each load.
 */
namespace BelmeZa
{
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;
    using ISerializationCallbackReceiver = UnityEngine.ISerializationCallbackReceiver;

    // define screen layers available in the game
    public class LayerSettings : ScriptableObject, ISerializationCallbackReceiver
    {
        public override string ToString()
        {
            StringBuilder lStr = new StringBuilder();
            lStr.AppendLine($"LayerSettings:");
			if(this.m_Layers != null)
			{
				lStr.AppendLine($"\tLayers:");
				foreach(LayerInfos lLayerInfo in this.m_Layers)
				{
					lStr.AppendLine($"\t\t{lLayerInfo}");
				}
			}
            return lStr.ToString();
        }
        
        //---

		void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // When Layers is null, m_Layers is left unchanged, so the loaded data is written back.
            if(Layers != null)
			{
				this.m_Layers = new List<LayerInfos>();
				for(int i = 0; i < Layers.Count; i++)
				{
					// An entry whose runtime type isn't LayerInfos becomes null through the as
					// cast.
					this.m_Layers.Add(this.Layers[i] as LayerInfos);
				}
            }
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
			if(this.m_Layers != null)
			{
				// Layers stays null until a deserialization finds a non-null m_Layers.
				Layers = new List<CommonInterface.ScreenService.ILayerInfos>();
            	for(int i = 0; i < this.m_Layers.Count; i++)
				{
					Layers.Add(this.m_Layers[i]);
				}
			}
        }

		//---

		public List<CommonInterface.ScreenService.ILayerInfos> Layers { get; set; }

		public List<LayerInfos> m_Layers = new List<LayerInfos>();
    }
}
