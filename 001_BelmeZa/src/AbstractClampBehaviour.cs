namespace BelmeZa
{
    using UnityEngine;

    /// <summary>
    /// Abstract Clamp Behaviour
    /// </summary>
    public abstract class AbstractClampBehaviour : AbstractScrolllistBehaviour, IClampBehaviour
    {
        #region public
        /// <summary>
        /// If checked, the process will not be run on the X coordinate
        /// </summary>
        [Tooltip("If checked, the process will not be run on the X coordinate")]
        public bool m_LockX;

        /// <summary>
        /// If checked, the process will not be run on the Y coordinate
        /// </summary>
        [Tooltip("If checked, the process will not be run on the Y coordinate")]
        public bool m_LockY;

        /// <summary>
        /// Default lower limits of negative infinity on both axes, so a subclass that doesn't
        /// override this imposes no lower bound.
        /// </summary>
        public virtual Vector2 LowClampBounds
        {
            get { return new Vector2(float.NegativeInfinity, float.NegativeInfinity); }
        }

        /// <summary>
        /// Default upper limits of positive infinity on both axes, mirroring LowClampBounds.
        /// </summary>
        public virtual Vector2 HighClampBounds
        {
            get { return new Vector2(float.PositiveInfinity, float.PositiveInfinity); }
        }
        #endregion // publics

        #region protected
        /// <summary>
        /// Item Container member cache.
        /// </summary>
        protected IVirtualScrollListItemContainer m_ItemContainer;

        /// <summary>
        /// Scroll Behaviour member cache.
        /// </summary>
        protected IScrollBehaviour m_ScrollBehaviour;

        /// <summary>
        /// Viewport cache; the clamp math reads its Left, Right, Top, Bottom, Width and Height.
        /// </summary>
        protected IScrollListViewport m_Viewport;
        #endregion // protected
        
        #region Public Methods
        /// <summary>
        /// Resolves the container, scroll behaviour and viewport from the config. Clamp must not
        /// run before this, because ClampHorizontal and ClampVertical dereference these caches
        /// without null checks.
        /// </summary>
        public override void Init(IVirtualScrollListConfig aConfig)
        {
            // Stores m_Config first, since the lookups below read it.
            base.Init(aConfig);

            m_ItemContainer = m_Config.ItemContainer<IVirtualScrollListItemContainer>();
            m_ScrollBehaviour = m_Config.GetBehaviour<IScrollBehaviour>();
            m_Viewport = m_Config.ViewPort<IScrollListViewport>();
        }

        /// <summary>
        /// Public entry point. Overriding Clamp_Internal changes both this and ClampIfRequired.
        /// </summary>
        public virtual Vector3 Clamp(Vector3 aValue)
        {
            // Each axis is handled on its own and the z component passes through unchanged.
            return Clamp_Internal(aValue);
        }
        #endregion // Publics

        #region Protected Methods

        /// <summary>
        /// Called when object is about to get Destroyed
        /// </summary>
        protected void OnDestroy()
        {
            // Clearing the caches drops references to the other list parts once this behaviour is
            // gone.
            m_ItemContainer = null;
            m_ScrollBehaviour = null;
            m_Viewport = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Clamps the position to within the constraints defined by the viewport and the item container
        /// </summary>
        /// <param name="aValue">Item container position</param>
        /// <returns>Clamped position</returns>
        protected virtual Vector3 Clamp_Internal(Vector3 aValue)
        {
            // The x and y results are independent, so the order of these two calls does not
            // matter.
            aValue.x = ClampHorizontal(aValue.x);
            aValue.y = ClampVertical(aValue.y);
            return aValue;
        }

        /// <summary>
        /// Clamp the provided value based on horizontal limits
        /// </summary>
        /// <param name="aX">value to clamp</param>
        /// <returns>Clamped value</returns>
        protected virtual float ClampHorizontal(float aX)
        {
            // A locked axis returns the input as is, with no limits applied.
            if (m_LockX) { return aX; }

            // The content is narrower than the viewport, so it is kept fully inside it.
            if (m_Viewport.Width > m_ItemContainer.MaxWidth)
            {
                float lMin = m_Viewport.Left - m_ItemContainer.MaxLeft;
                float lMax = m_Viewport.Right - m_ItemContainer.MaxRight;

                // The container's x stays between the offsets that line its left edge up with the
                // viewport's left edge and its right edge up with the viewport's right edge.
                aX = Mathf.Clamp(aX, lMin, lMax);
            }
            else
            {
                // The content is wider than the viewport. Example: viewport Left 0 and Right 100,
                // container MaxLeft 0 and MaxRight 300 give lMin 0 and lMax -200, so x is kept in
                // the range -200..0.
                float lMin = -(m_ItemContainer.MaxLeft - m_Viewport.Left);
                float lMax = -(m_ItemContainer.MaxRight - m_Viewport.Right);

                // This check runs first, so a value above lMin is capped at lMin before the lower
                // limit is checked.
                if (aX > lMin)
                {
                    aX = lMin;
                }
                // Stops the right edge of the content from moving inside the viewport's right
                // edge.
                if (aX < lMax)
                {
                    aX = lMax;
                }
            }

            return aX;
        }

        /// <summary>
        /// Clamp the provided value based on vertical limits
        /// </summary>
        /// <param name="aY">value to clamp</param>
        /// <returns>Clamped value</returns>
        protected virtual float ClampVertical(float aY)
        {
            // A locked axis returns the input as is, with no limits applied.
            if (m_LockY) { return aY; }
            
            // The content is shorter than the viewport, so it is kept fully inside it.
            if (m_Viewport.Height > m_ItemContainer.MaxHeight)
            {
                float lMax = m_Viewport.Top - m_ItemContainer.MaxTop;
                float lMin = m_Viewport.Bottom - m_ItemContainer.MaxBottom;

                aY = Mathf.Clamp(aY, lMin, lMax);
            }
            else
            {
                // The content is taller than the viewport. Example: viewport Top 0 and Bottom
                // -100, container MaxTop 0 and MaxBottom -300 give lMin 0 and lMax 200, so y is
                // kept in the range 0..200.
                float lMin = -(m_ItemContainer.MaxTop - m_Viewport.Top);
                if (aY < lMin)
                {
                    aY = lMin;

                }

                // This check runs after the lMin check, so if the two limits cross, lMax decides
                // the result.
                float lMax = -(m_ItemContainer.MaxBottom - m_Viewport.Bottom);
                if (aY > lMax)
                {
                    aY = lMax;
                }
            }

            return aY;
        }

        /// <summary>
        /// Returns true when the clamped position differs from the input. The result of Clamp is
        /// compared against aValue and then written back to it.
        /// </summary>
        public virtual bool ClampIfRequired(ref Vector3 aValue)
        {
            Vector3 lClamped = Clamp(aValue);
            bool lChanged = lClamped != aValue;
            aValue = lClamped;
            return lChanged;
        }
        #endregion // protected
    }
}
