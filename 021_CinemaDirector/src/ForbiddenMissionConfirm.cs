/*
 * Shows a forbidden power's localized name and icon. The name is set at once, while the icon loads
 * in a coroutine and the image is shown only after the load finishes.
 */
using BelmeZa;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ForbiddenMissionConfirm : MonoBehaviour
{
    public RawImage m_ForbiddenImage = null;
    public TextMeshProUGUI m_Text = null;

    public void SetForbiddenPower(EForbiddenPower aPower)
    {
        GenericPowerData tGenericPowerData = EForbiddenPowerMap.GetForbiddenPowerData(aPower);
        // Powers with no data leave the text and image unchanged.
        if(tGenericPowerData != null)
        {
            m_Text.text = tGenericPowerData.m_PowerNameLocID.Text;
            StartCoroutine(ShowPowerTexture(tGenericPowerData.TextureIcon));
        }
    }

    IEnumerator ShowPowerTexture(BelmeZa.RData aTexture)
    {
        yield return aTexture.Load();
        // If the loaded target is not a Texture2D, the cast gives null and the image has no
        // texture.
        m_ForbiddenImage.texture = aTexture.target as Texture2D;
        m_ForbiddenImage.gameObject.SetActive(true);
        aTexture.Dispose();
    }
}
