/*
 * Shows one named sprite from an atlas on the sibling SpriteRenderer. SetAtlas or OnEnable loads
 * the atlas texture through a SpriteDataController, which is created on first use and given
 * Refresh and RefreshSprite as callbacks. Refresh looks the name up in the atlas data and has the
 * controller build the sprite, using pixel units scaled by the resolution ratio and a pivot taken
 * from m_Alignment. When the atlas or sprite is missing, a shared invisible 4x4 sprite is shown in
 * its place. A sprite name set before the atlas data exists is kept and only resolved by a later
 * Refresh.
 */
using System;
using BelmeZa.Extension.Dotnet;
using BelmeZa.Extension.Unity;
using UnityEngine;

namespace BelmeZa
{
	[ExecuteInEditMode]
	[RequireComponent (typeof (SpriteRenderer))]
	public abstract class AbstractSpriteRendererIgloo<T> : UnityBehaviour, IImageOverride
		where T : class, IAtlasIgloo
	{
		//////////////////////////////
		// LOG
		private static readonly Logging.TaggedLogger m_Logger = Logging.TaggedLogger.Get (typeof(AbstractSpriteRendererIgloo<T>).ToString ());
	
		//////////////////////////////
		// TYPE
		public abstract T Atlas { get; protected set; }
		/// <summary>
		/// Static in a generic class, so one invisible sprite is shared per closed type T and built
		/// lazily by InvisibleSprite.
		/// </summary>
		private static Sprite m_InvisibleSprite;

		//////////////////////////////
		// MEMEBER
		public string m_SpriteName;
		public Vector2 m_Pivot;
		public SpriteAlignment m_Alignment;
		/// <summary>
		/// Result of the last lookup by name; reset to null whenever the atlas changes or the
		/// sprite is cleared.
		/// </summary>
		protected SpriteData m_SpriteData;
		
		/// Returns the sprite used to draw this renderer.
		public Sprite Sprite {
			get;
			set;
		}
		
		/// Sprite assciated with the renderer
		public string SpriteName {
			get {
				return m_SpriteName;
			}
			set {
				// Same-value assignments are ignored; other values go through ChangeSprite, which
				// repeats the check and resolves the sprite.
				if (m_SpriteName != value ) {
					ChangeSprite ( value );
				}
			}
		}
		
		public bool FlipVertical {
			get;
			set;
		}

		public bool FlipHorizontal {
			get;
			set;
		}
		
		public IAtlasIgloo GetAtlas {
			get {
				return Atlas;
			}
		}

		private SpriteDataController m_SpriteController;
		/// <summary>
		/// Both AtlasData and Texture stay null until GetSpriteController has created the
		/// controller.
		/// </summary>
		private AtlasData AtlasData
		{
			get
			{
				return m_SpriteController.IsNotNull() ? m_SpriteController.AtlasData : null;
			}
		}

		private Texture2D Texture
		{
			get
			{
				return m_SpriteController.IsNotNull() ? m_SpriteController.Texture : null;
			}
		}
		
		private static Sprite InvisibleSprite
		{
			get
			{
				if (m_InvisibleSprite.IsNull())
				{
					m_InvisibleSprite = ImageIglooUtils.CreateInvisibleSprite(4, 4);
				}

				return m_InvisibleSprite;
			}
		}
		
		//////////////////////////////
		// METHOD
		
		private void Awake()
		{
			// Starts with the invisible sprite so the renderer draws nothing until a real sprite
			// has been loaded.
			RefreshSprite(InvisibleSprite);
		}

		private void OnEnable ()
		{
			OnAtlasChanged ();
		}
		
		public void SetAtlas(IAtlasIgloo aAtlas)
		{
			// The same atlas instance causes no reload; an atlas that is not a T becomes null
			// through the as cast, which clears the sprite.
			if (ReferenceEquals(aAtlas, Atlas))
			{
				return;
			}

			Atlas = aAtlas as T;

			m_SpriteData = null;
			OnAtlasChanged();
		}

		private void ClearSprite()
		{
			// A real sprite is released and swapped for the invisible one; the name and data are
			// then reset, so SpriteName reads null afterwards.
			if (Sprite.IsNotNull() && Sprite != InvisibleSprite)
			{
				if (m_SpriteController.IsNotNull())
					m_SpriteController.ReleaseSprite();
				
				RefreshSprite(InvisibleSprite);
			}
			
			m_SpriteName = null;
			m_SpriteData = null;
		}
		
		private void OnAtlasChanged ()
		{
			if ( Atlas.IsNull())
			{
				ClearSprite();

			    // The atlas texture is released only after the sprite that uses it has been
			    // cleared.
			    if (m_SpriteController.IsNotNull())
				    m_SpriteController.ReleaseAtlasTexture();
				
				return;
			}
			LoadAtlasTexture();
		}
		
		private void OnSpriteChanged ()
		{			
			// Without atlas data nothing is loaded yet; the name stays in m_SpriteName for a later
			// Refresh.
			if ( AtlasData.IsNotNull () ) {
				
				m_SpriteData = AtlasData.FindSpriteData ( m_SpriteName );
				if (m_SpriteData.IsNull()) {
					ClearSprite ();
					return;
				}
				
				LoadSprite ( m_SpriteData );
			} 
		}
		public virtual void Refresh()
		{			
			//Atlas has not been initialized, probably because Refresh is called in OnRebuildRequested
			//before Awake/Start etc.  This can happen when we have animated sub sprites.
			if ( AtlasData.IsNull() || Texture.IsNull() ) {
				return;	
			}			
			
			// An empty or null name clears whatever sprite is shown.
			if ( String.IsNullOrEmpty(SpriteName) ) {
				ClearSprite();
				return;
			}
						
			m_SpriteData = AtlasData.FindSpriteData( SpriteName );
			if (m_SpriteData.IsNull()) {
				m_Logger.Log ( String.Format( "{0}::Refresh -- Couldn't load spritedata for sprite {1}", GetType(), SpriteName ) );
				ClearSprite ();
				return;
			}			
			
			LoadSprite ( m_SpriteData );
		}

		/// <summary>
		/// Maps an alignment to a normalized pivot, e.g. RightTop gives (1, 1) and Bottom gives
		/// (0.5, 0); any value not listed, such as Custom, leaves the pivot as it was, so a
		/// hand-set m_Pivot survives.
		/// </summary>
		private void CalculatePivotFromAlignment(SpriteAlignment aAlignment, ref Vector2 aPivot)
		{
			switch (aAlignment)
			{
				case SpriteAlignment.Center:
					aPivot.Set(0.5f, 0.5f);
					break;
				case SpriteAlignment.LeftTop:
					aPivot.Set(0f, 1f);
					break;
				case SpriteAlignment.Top:
					aPivot.Set(0.5f, 1f);
					break;
				case SpriteAlignment.RightTop:
					aPivot.Set(1f, 1f);
					break;
				case SpriteAlignment.Left:
					aPivot.Set(0f, 0.5f);
					break;
				case SpriteAlignment.Right:
					aPivot.Set(1f, 0.5f);
					break;
				case SpriteAlignment.LeftBottom:
					aPivot.Set(0f, 0f);
					break;	
				case SpriteAlignment.RightBottom:
					aPivot.Set(1f, 0f);
					break;
				case SpriteAlignment.Bottom:
					aPivot.Set(0.5f, 0f);
					break;
			}
		}

		private void RefreshSprite(Sprite aSprite)
		{
			// Also reached as a controller callback, so the guard stops a destroyed component from
			// being touched.
			if (this.IsDestroyed()) return;
			
			Sprite = aSprite;
			var spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer.IsNull()) return;
			spriteRenderer.sprite = aSprite;
		}
		
		public void ChangeSprite (string aSpriteName)
		{
			if (m_SpriteName == aSpriteName)
				return;

			m_SpriteName = aSpriteName;
			OnSpriteChanged ();
		}

		protected void OnDestroy()
		{
			StopAllCoroutines();
			ReleaseControllers();
			base.OnDestroy();
		}
		
		protected virtual void ReleaseControllers()
		{
			// Outside play mode the controller is kept.
			if (Application.isPlaying &&
			    m_SpriteController.IsNotNull())
			{
				m_SpriteController.Release();
				m_SpriteController = null;
			}
		}	
		
		private SpriteDataController GetSpriteController()
		{
			if (m_SpriteController.IsNull())
			{
				// The controller calls back Refresh and RefreshSprite with the sprite it builds.
				m_SpriteController = new SpriteDataController(Refresh, RefreshSprite, this);
			}

			return m_SpriteController;
		}
		
		protected void LoadAtlasTexture()
		{
			if (!GetSpriteController().LoadTexture(Atlas) )
			{
				m_Logger.LogError("Unable to load atlas texture, see previous error logs.");
			}
		}
		
		protected void LoadSprite ( SpriteData aSpriteData )
		{
			CalculatePivotFromAlignment(m_Alignment, ref m_Pivot);

			GetSpriteController()
				.LoadSprite(aSpriteData, Texture, (AtlasData.m_PixelUnits * ResolutionManager.CurrentResolutionRefRatio), m_Pivot);
		}	
	}
}
