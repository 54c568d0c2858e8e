/*
 * Rock variant of the clapper enemy, inheriting all MagmaClapper behaviour unchanged.
 */
using BelmeZa;
using UnityEngine;

public class RockClapper : MagmaClapper
{

}
