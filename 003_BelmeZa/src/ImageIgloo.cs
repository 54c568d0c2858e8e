using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An Image showing the sprite named m_SpriteName of m_Atlas, for the current resolution tier. The
/// sprite shows once the atlas texture and the sprite are loaded; an unknown name clears it.
/// </summary>
public class ImageIgloo : Image, IImageOverride
{
	public AtlasIgloo m_Atlas;
	public string m_SpriteName;

	private SpriteDataController m_SpriteController;

	public AtlasIgloo Atlas
	{
		get { return m_Atlas; }
	}

	public IAtlasIgloo GetAtlas
	{
		get { return m_Atlas; }
	}

	public string SpriteName
	{
		get { return m_SpriteName; }
		set { ChangeSprite(value); }
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		OnAtlasChanged();
	}

	public void SetAtlas(IAtlasIgloo aAtlas)
	{
		if (ReferenceEquals(aAtlas, m_Atlas))
		{
			return;
		}

		m_Atlas = aAtlas as AtlasIgloo;
		OnAtlasChanged();
	}

	public void ChangeSprite(string aSpriteName)
	{
		if (m_SpriteName == aSpriteName)
		{
			return;
		}

		m_SpriteName = aSpriteName;
		Refresh();
	}

	public void ChangeAtlasAndSprite(IAtlasIgloo aAtlas, string aSpriteName)
	{
		m_SpriteName = aSpriteName;

		if (ReferenceEquals(aAtlas, m_Atlas))
		{
			Refresh();
		}
		else
		{
			SetAtlas(aAtlas);
		}
	}

	/// <summary>
	/// Loads the named sprite once the atlas texture is there; called again when it arrives.
	/// </summary>
	public void Refresh()
	{
		if (m_SpriteController == null || m_SpriteController.AtlasData == null || m_SpriteController.Texture == null)
		{
			return;
		}

		AtlasData lAtlasData = m_SpriteController.AtlasData;
		SpriteData lSpriteData = lAtlasData.FindSpriteData(m_SpriteName);

		if (lSpriteData == null)
		{
			m_SpriteController.ReleaseSprite();
			sprite = null;
			return;
		}

		m_SpriteController.LoadSprite(lSpriteData, m_SpriteController.Texture, lAtlasData.m_PixelUnits * ResolutionManager.CurrentResolutionRefRatio, false, false);
	}

	private void OnAtlasChanged()
	{
		if (m_Atlas == null)
		{
			if (m_SpriteController != null)
			{
				m_SpriteController.ReleaseAtlasTexture();
			}
			sprite = null;
			return;
		}

		if (m_SpriteController == null)
		{
			m_SpriteController = new SpriteDataController(Refresh, SetSprite, this);
		}
		m_SpriteController.LoadTexture(m_Atlas);
	}

	private void SetSprite(Sprite aSprite)
	{
		// The load can end after this image is destroyed.
		if (IsDestroyed())
		{
			return;
		}

		sprite = aSprite;
	}

	protected override void OnDestroy()
	{
		if (m_SpriteController != null)
		{
			m_SpriteController.Release();
			m_SpriteController = null;
		}

		base.OnDestroy();
	}
}
