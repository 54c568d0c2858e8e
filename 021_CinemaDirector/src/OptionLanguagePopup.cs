/*
 * Fills a generic popup from a positional object array. Title, dynamic description and description
 * are required. Callback, buttons, back button and close callback at indexes 3 to 6 are optional.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OptionLanguagePopup : GenericPopupInfo
{
    public Text DynamicDescription;

    public override void InitInfos(object a_Infos)
    {
        object[] infos = (object[])a_Infos;

        Title.text = (string)infos[0];
        DynamicDescription.text = (string)infos[1];
        Description.text = (string)infos[2];
        // A 4-element array sets the callback, passes null buttons, defaults back to CANCEL and
        // leaves the close callback null.
        mCallback = infos.Length > 3 ? (System.Action)infos[3] : null;
        ActivateButtons(infos.Length > 4 ? (EButtonId[])infos[4] : null);
        InitBack(infos.Length > 5 ? (EButtonId)infos[5] : EButtonId.CANCEL);
        m_CloseCallback = infos.Length > 6 ? (System.Action)infos[6] : null;
    }
}
