/*
 * Goose bumps settings, taking every field from StampedeData and adding none.
 */
using UnityEngine;

public class GooseBumpsData : StampedeData
{
}
