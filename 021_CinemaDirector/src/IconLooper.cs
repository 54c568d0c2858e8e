/*
 * Keeps pooled icon FX under an anchor and shows only one at a time, rotating to the next each
 * second while two or more exist. The dictionary and list hold the same icons, and IconAnchor must
 * be set before AddIcon parents new icons to it.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class IconLooper : MonoBehaviour
{
  private Transform mIconAnchor;

  private Dictionary<EFX, PlayingFX> mIconByEFX = new Dictionary<EFX, PlayingFX>();
  private List<PlayingFX> mIconList = new List<PlayingFX>();
  private int mCurrentIconIndex;
  /// <summary>
  /// Zero stops rotation; a positive value counts down to the next switch.
  /// </summary>
  private float mNextIconDelay = 0f;

  ///////////////////////////////////////////////////////////////////////////

  public Transform IconAnchor
  {
    get
    {
      return mIconAnchor;
    }
    set
    {
      mIconAnchor = value;
    }
  }

  ///////////////////////////////////////////////////////////////////////////

  public bool ContainIcon(EFX aIcon)
  {
    return mIconByEFX.ContainsKey(aIcon);
  }

  public void AddIcon(EFX aIcon, string aPoolGroupName)
  {
    // Adding an icon already present spawns no second FX; it shows the existing one and restarts
    // the one-second wait.
    if (mIconByEFX.ContainsKey(aIcon))
    {
      mCurrentIconIndex = mIconList.IndexOf(mIconByEFX[aIcon]);
      if (mIconList.Count >= 2)
      {
        mNextIconDelay = 1f;
      }
      UpdateCurrentIcon();
      return;
    }

    PlayingFX iconFx = MonoSingleton<FXManager>.Instance.PlayFX(aIcon,
                                                                Vector3.zero,
                                                                Vector3.forward,
                                                                0,
                                                                aPoolGroupName);
    iconFx.transform.parent = mIconAnchor.transform;
    iconFx.transform.localPosition = Vector3.zero;
    iconFx.transform.localScale = Vector3.one;
    mIconList.Add(iconFx);
    mIconByEFX[aIcon] = iconFx;
    mCurrentIconIndex = mIconList.Count - 1;
    if (mIconList.Count >= 2)
    {
      mNextIconDelay = 1f;
    }
    UpdateCurrentIcon();
  }

  public void RemoveIcon(EFX aIcon, string aPoolGroupName)
  {
    if (!mIconByEFX.ContainsKey(aIcon))
    {
      return;
    }

    PlayingFX iconFx = mIconByEFX[aIcon];

    iconFx.transform.localScale = Vector3.one;

    int iconIndex = mIconList.IndexOf(iconFx);
    mIconList.RemoveAt(iconIndex);

    mIconByEFX.Remove(aIcon);

    // Tap fast octopus on fortrex while collecting loot.
    // FxManager may be already destroyed.
    if ((MonoSingleton<FXManager>.IsInstantiated) && (iconFx != null))
    {
      iconFx.AddToPool();
      iconFx = null;
    }

    if (mIconList.Count <= 1)
    {
      mNextIconDelay = 0f;
    }
    // If the shown index fell off the end it wraps to 0, e.g. showing index 2 of three and
    // removing one leaves two icons and shows index 0.
    mCurrentIconIndex = mCurrentIconIndex >= mIconList.Count ? 0 : mCurrentIconIndex;
    UpdateCurrentIcon();
  }

  private void UpdateCurrentIcon()
  {
    // Hides every icon, then shows the current one.
    for (int i = 0; i < mIconList.Count; i++)
    {
      mIconList[i].gameObject.SetActive(false);
    }

    if (mIconList.Count > 0)
    {
      mIconList[mCurrentIconIndex].gameObject.SetActive(true);
    }
  }

  private void Update()
  {
    if (mNextIconDelay > 0f)
    {
      mNextIconDelay -= Time.deltaTime;
      if (mNextIconDelay <= 0f)
      {
        mNextIconDelay = 1f;
        // Wraps to the first icon after the last, e.g. index 2 of three becomes 0.
        mCurrentIconIndex = mCurrentIconIndex + 1 >= mIconList.Count ? 0 : mCurrentIconIndex + 1;
        UpdateCurrentIcon();
      }
    }
  }
}
