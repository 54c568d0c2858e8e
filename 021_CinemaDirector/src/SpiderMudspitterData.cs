/*
 * Mudspitter data, identical in shape to the webcrawler data.
 */
using UnityEngine;
using BelmeZa;

public class SpiderMudspitterData : SpiderWebcrawlerData
{
}
