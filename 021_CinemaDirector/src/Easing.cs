/*
 * Quadratic easing from start b by change c over duration d; t past d is clamped, so results stop
 * at b + c.
 */
using UnityEngine;

public class Easing
{
	public static float QuadEaseOut(float t,float b , float c, float d) {
		t=(t>d)?d:t;
		return -c *(t/=d)*(t-2) + b;
	}
	
	public static float QuadEaseInOut(float t,float b , float c, float d) {
		t=(t>d)?d:t;
		if ((t/=d/2) < 1) return c/2*t*t + b;
		return -c/2 * ((--t)*(t-2) - 1) + b;
	}
}
