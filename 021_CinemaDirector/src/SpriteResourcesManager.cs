using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// Singleton which manage the reference for the effect sprites frame by frame by counting the number of reference.
/// If there is no more reference we release the texture of the FXSprite.
/// </summary>
public class SpriteResourcesManager : MonoSingleton<SpriteResourcesManager> {

	/// <summary>
	/// Holds either a sprite or a plain texture plus its reference count; each constructor starts
	/// the count at 1 for the caller that loaded it.
	/// </summary>
	public class TextureRefCountData
	{
		public Sprite m_Sprite;
		public Texture m_Texture;
		public int    m_RefCount;
		public TextureRefCountData(Sprite a_Sprite)
		{
			m_Sprite = a_Sprite;
			m_RefCount = 1;
		}
		
		public TextureRefCountData(Texture a_Texture) {
			m_Texture = a_Texture;
			m_RefCount = 1;
		}
		
		public Texture GetTexture {
			// Sprite entries report their atlas texture, so lookups by texture also match sprites.
			get { return m_Sprite != null ? m_Sprite.texture : m_Texture; }
		}
	}

	public const string POWERQUEST_PATH = "Screens/Quests/Sprite_SD/";
	
	private Dictionary<string, TextureRefCountData> m_TexturesReference;
    
    protected override void Init() {
        m_TexturesReference = new Dictionary<string, TextureRefCountData>();
    }

	public string PowerIconPath( string aPowerName ) 
	{
		return "Powers/" + aPowerName + "/UI/" + AssetBundleManager.Instance.CurrentRetinaValue + "/" + aPowerName + "Icon";
	}

	public TextureRefCountData GetTextureRefCountDataBySpriteName(string aPath)
    {
        return m_TexturesReference[aPath];
    }
	
	/// <summary>
	/// Method to be called when you get a sprite.
	/// This will increments the references for this sprite.
	/// If the texture is not already loaded, it will retieve and load it automatically.
	/// </summary>
	/// <param name="aPath"> Sprite's path. </param>
	/// <returns> Object's SPRITE or null if not found </returns>
	public Sprite AddSpriteReference(string aPath)
	{
		if(string.IsNullOrEmpty(aPath)){
			return null;
		}
		
		Sprite vSprite = null;
		TextureRefCountData vTexture;
		// An existing entry is reused and counted again instead of loading the asset a second
		// time.
		if(m_TexturesReference.TryGetValue(aPath, out vTexture)) {
			vTexture = GetTextureRefCountDataBySpriteName(aPath);
			vTexture.m_RefCount ++;
			vSprite = vTexture.m_Sprite;
		}
		else {
			// If the load fails, a null sprite is still stored with count 1, so later calls for
			// this path also return null without retrying.
			vSprite = Resources.Load<Sprite>(aPath);
			vTexture = new TextureRefCountData(vSprite);
			m_TexturesReference.Add(aPath, vTexture);
		}
		
		return vSprite;	
	}
	
	/// <summary>
	/// Method to be called when you get a texture.
	/// This will increments the references for this sprite.
	/// If the texture is not already loaded, it will retieve and load it automatically.
	/// </summary>
	/// <param name="aPath"> Sprite's path. </param>
	/// <returns> Object's TEXTURE or null if not found </returns>
	public Texture AddTextureReference(string aPath)
	{
		if(string.IsNullOrEmpty(aPath)){
			return null;
		}
		
		Texture vTexture = null;
		TextureRefCountData vSprite;
		if(m_TexturesReference.TryGetValue(aPath, out vSprite)) {
			vSprite.m_RefCount ++;
			// A path first added through AddSpriteReference has no m_Texture, so this returns null
			// for it.
			vTexture = vSprite.m_Texture;
		}
		else {
			vTexture = Resources.Load<Texture>(aPath);
			vSprite = new TextureRefCountData(vTexture);
			m_TexturesReference.Add(aPath, vSprite);
		}
		
		return vTexture;	
	}
	
	/// <summary>
	/// Method to be called when you delete a sprite in your fx.
	/// This will decrement the references of the sprite.
	/// If there is no more references and the sprite's texture is loaded, we will unload this sprite texture.
	/// </summary>
	/// <param name="aPath">Sprite's path.</param>
	public void DeleteReference(string aPath)
	{
		if(string.IsNullOrEmpty(aPath)){
			return;
		}
		
		TextureRefCountData vReference;
		if(m_TexturesReference.TryGetValue(aPath,out vReference)) {
			vReference = GetTextureRefCountDataBySpriteName(aPath);
			vReference.m_RefCount --;
			// The entry is removed only once the count reaches 0 and a texture exists; entries
			// with a null texture stay in the dictionary.
			if(vReference.m_RefCount == 0 && vReference.GetTexture != null) {
				Resources.UnloadAsset(vReference.GetTexture);
				m_TexturesReference.Remove(aPath);
			}
		}
	}
	
	/// <summary>
	/// Method to be called when you delete a sprite in your fx.
	/// This will decrement the references of the sprite.
	/// If there is no more references and the sprite's texture is loaded, we will unload this sprite texture.
	/// </summary>
	/// <param name="a_Texture">Sprite's texture.</param>
	public void DeleteReference(Texture a_Texture)
	{
		if(a_Texture == null){
			return;
		}
		
		string vPath = string.Empty;
		// The first entry whose texture matches is used; several sprites on one atlas share a
		// texture, so only one of their counts drops.
		foreach(KeyValuePair<string,TextureRefCountData> vPair in m_TexturesReference)
		{
			if(vPair.Value.GetTexture == a_Texture)
			{
				vPath = vPair.Key;
				break;
			}
		}
		
		if(string.IsNullOrEmpty(vPath)){
			return;
		}
		
		TextureRefCountData vReference = GetTextureRefCountDataBySpriteName(vPath);
		vReference.m_RefCount --;
		if(vReference.m_RefCount == 0 && vReference.GetTexture != null) {
			Resources.UnloadAsset(vReference.GetTexture);
			m_TexturesReference.Remove(vPath);
		}
	}
	
	/// <summary>
	/// Method to be called when you delete a sprite in your fx.
	/// This will decrement the references of the sprite.
	/// If there is no more references and the sprite's texture is loaded, we will unload this sprite texture.
	/// </summary>
	/// <param name="a_Sprite">Sprite.</param>
	public void DeleteReference(Sprite a_Sprite)
	{
		if(a_Sprite == null){
			return;
		}
		
		// Releases the entry holding this sprite; falls back to its texture when no entry holds it.
		foreach(KeyValuePair<string,TextureRefCountData> vPair in m_TexturesReference)
		{
			if(vPair.Value.m_Sprite == a_Sprite)
			{
				DeleteReference(vPair.Key);
				return;
			}
		}
		
		DeleteReference(a_Sprite.texture);
	}
}
