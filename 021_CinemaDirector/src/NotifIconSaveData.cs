/*
 * Serializable holder for a saved list of ENotifIconFlow values, empty by default.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NotifIconSaveData
{
    public List<ENotifIconFlow> m_Flow = new List<ENotifIconFlow>();
}
