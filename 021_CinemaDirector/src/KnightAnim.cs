/*
 * Holds the three effect resources that one knight hologram plays: portal, travel trail and rise
 * trail.
 */
using UnityEngine;
using BelmeZa;

public class KnightAnim
{
    public RData Portal;
    public RData Trail;
    public RData RiseTrail;

    public KnightAnim(RData aPortal, RData aTrail, RData aRiseTrail)
    {
        Portal = aPortal;
        Trail = aTrail;
        RiseTrail = aRiseTrail;
    }
}
