/*
 * Mudspitter visual reference, identical to the webcrawler's mouth reference.
 */
using UnityEngine;

public class SpiderMudspitterVisualReference : SpiderWebcrawlerVisualReference
{
}
