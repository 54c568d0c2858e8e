/*
 * Asset type holding an ordered list of dialog text entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogData : ScriptableObject {
	public List <DialogTextData> m_DialogList;
}
