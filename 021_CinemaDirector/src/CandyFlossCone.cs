/*
 * Exposes the cone's Animator and the child whose scale CandyFlossPower grows as floss is
 * collected.
 */
using UnityEngine;

public class CandyFlossCone : MonoBehaviour
{
    public Animator   m_Animator;
    public GameObject m_CandyScaler;
}
