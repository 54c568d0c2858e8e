using UnityEngine;
using BelmeZa;

public class BroccoliTornadoData : AbstractTornadoData
{
}
