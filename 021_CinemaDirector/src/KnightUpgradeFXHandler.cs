/*
 * Holds a serialized list of UpgradeFx components and has no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class KnightUpgradeFXHandler : MonoBehaviour
{
    public List<UpgradeFx> m_UpgradeFXs;

}
