/*
 * Forwards crash-reporting breadcrumbs to a controller chosen once in Init by runtime platform:
 * Android, iOS, or the editor controller everywhere else.
 */
using BelmeZa;
using UnityEngine;

/// <summary>
/// Crash reporting: breadcrumbs go to the platform's reporting controller (the editor's one on
/// other platforms).
/// </summary>
public class CrittercismManager : MonoSingleton<CrittercismManager>
{
    /// <summary>
    /// Passed unchanged to whichever controller is chosen.
    /// </summary>
    public string m_AppID = string.Empty;
    public string m_CutSceneBC = "Cutscene: ";
    public string m_SwitchLocalizationTransaction = "SwitchLocalization: ";

    private ICrittercism m_Controller;

    protected override void Init()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            m_Controller = new CrittercismAndroidController();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_Controller = new CrittercismIOSController();
        }
        else
        {
            m_Controller = new CrittercismEditorController();
        }
        // Init must have run before LoggingBreadcrumbs, which calls the controller without a null
        // check.
        m_Controller.Init(m_AppID);
    }

    public void LoggingBreadcrumbs(string aBreadcrumb)
    {
        m_Controller.LoggingBreadcrumbs(aBreadcrumb);
    }
}
