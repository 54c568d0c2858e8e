using UnityEngine;
using BelmeZa;

public class BonkersBeansData : PowerData
{
}
