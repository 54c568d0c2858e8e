/*
 * Mudspitter spider: inherits all webcrawler behaviour without any change.
 */
using UnityEngine;

public class SpiderMudspitter : SpiderWebcrawler
{
}
