using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One timed event of a cutscene: an animation to play on an object and dialog lines to show.
/// </summary>
[System.Serializable]
public class CutsceneEventYo
{
    public GameObject m_Object;
    public string m_AnimName = string.Empty;
    public List<DialogTextData> m_Dialog = new List<DialogTextData>();
}
