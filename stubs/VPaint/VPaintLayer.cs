// Stand-in for the VPaint vertex-painting library: a paint layer (its data is not used at run time).
using System;

[Serializable]
public class VPaintLayer
{
}
