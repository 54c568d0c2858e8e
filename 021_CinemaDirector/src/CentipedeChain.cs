/*
 * Pairs the start and end SimpleFollow objects of a chain, which CentipedePower returns to their
 * pools.
 */
using UnityEngine;

public class CentipedeChain : BelmeZa.UnityBehaviour {

    public SimpleFollow m_Start;
    public SimpleFollow m_End;
}
