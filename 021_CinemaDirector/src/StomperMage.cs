/*
 * Stomper mage: a lava sorcerer with no changes of its own.
 */
using UnityEngine;
using BelmeZa;

public class StomperMage : LavaSorcerer
{
}
