using UnityEngine;

public class DrawUtil
{
	/// <summary>
    /// Draws an axis aligned cross
	/// </summary>
	/// <param name="aPos">starting position</param>
	/// <param name="aColor">color of the ray</param>
    /// <param name="aDuration">seconds to display the cross</param>
    /// <param name="aRadius">half length of each branch</param>
	public static void DrawPos(Vector3 aPos, Color aColor, float aDuration = 0, float aRadius = 0.5f)
    {
        Vector3 aPos1 = aPos;
        Vector3 aPos2 = aPos;

        aPos1.x += aRadius;
        aPos2.x -= aRadius;
        DrawLine(aPos1, aPos2, aColor, aDuration);

        aPos1 = aPos;
        aPos2 = aPos;
        aPos1.y += aRadius;
        aPos2.y -= aRadius;
        DrawLine(aPos1, aPos2, aColor, aDuration);

        aPos1 = aPos;
        aPos2 = aPos;
        aPos1.z += aRadius;
        aPos2.z -= aRadius;
        DrawLine(aPos1, aPos2, aColor, aDuration);
    }

    /// <summary>
    /// Draws a local oriented cross
    /// </summary>
    /// <param name="aPos">starting position</param>
    /// <param name="aOri">orientation of the cross</param>
    /// <param name="aDuration">seconds to display the cross</param>
    /// <param name="aRadius">length of each branch</param>
    public static void DrawOrientedPos(Vector3 aPos, Quaternion aOri, float aDuration = 0, float aRadius = 0.5f)
    {
        // The axes are rotated by aOri. Red is right, green is up and blue is forward. Each branch
        // runs one way only, aRadius from aPos.
        Vector3 aVec1 = aOri * (Vector3.right * aRadius);
        Vector3 aVec2 = aOri * (Vector3.up * aRadius);
        Vector3 aVec3 = aOri * (Vector3.forward * aRadius);

        Vector3 aPos1 = aPos;
        Vector3 aPos2 = aPos + aVec1;
        DrawLine(aPos1, aPos2, Color.red, aDuration);

        aPos1 = aPos;
        aPos2 = aPos + aVec2;
        DrawLine(aPos1, aPos2, Color.green, aDuration);

        aPos1 = aPos;
        aPos2 = aPos + aVec3;
        DrawLine(aPos1, aPos2, Color.blue, aDuration);
    }

    /// <summary>
    /// Draw Line
    /// </summary>
    /// <param name="aStartPos">starting position</param>
    /// <param name="aEndPos">ending position</param>
    /// <param name="aColor">color of the line</param>
    /// <param name="aDuration">seconds to display the line</param>
    /// <param name="aDepthTest">use depth test</param>
#pragma warning disable 0618
    public static void DrawLine(Vector3 aStartPos, Vector3 aEndPos, Color aColor, float aDuration = 0, bool aDepthTest = true)
    {
    }

    /// <summary>
    /// Draws a directional line (ray)
    /// </summary>
    /// <param name="aStartPos">starting position</param>
    /// <param name="aDirection">direction to follow</param>
    /// <param name="aColor">color of the ray</param>
    /// <param name="aDuration">seconds to display the ray</param>
    /// <param name="aDepthTest">use depth test</param>
    public static void DrawRay(Vector3 aStartPos, Vector3 aDirection, Color aColor, float aDuration = 0, bool aDepthTest = true)
    {
    }
#pragma warning restore 0618

    /// <summary>
    /// Draws a directional arrow
    /// </summary>
    /// <param name="aPos">starting position</param>
    /// <param name="aDirection">direction to follow</param>
    /// <param name="aColor">color of the ray</param>
    /// <param name="aDuration">seconds to display the arrow</param>
    /// <param name="aDepthTest">use depth test</param>
    /// <param name="arrowHeadLength">arrow's head lenght</param>
    /// <param name="arrowHeadAngle">arrow's head angle</param>
    public static void DrawArrowDirection(Vector3 aPos, Vector3 aDirection, Color aColor, float aDuration = 0, bool aDepthTest = true, float arrowHeadLength = 0.5f, float arrowHeadAngle = 20.0f)
    {
        DrawRay(aPos, aDirection, aColor, aDuration, aDepthTest);
        DrawArrowEnd(aPos, aDirection, aColor, aDuration, aDepthTest, arrowHeadLength, arrowHeadAngle);
    }

    /// <summary>
    /// Draws Line with an Arrow at the end of it
    /// </summary>
    /// <param name="aStartPos">A start position.</param>
    /// <param name="aEndPos">A end position.</param>
    /// <param name="aColor">A color.</param>
    /// <param name="aDuration">A duration.</param>
    /// <param name="aDepthTest">If set to <c>true</c> a depth test.</param>
    /// <param name="arrowHeadLength">Arrow head length.</param>
    /// <param name="arrowHeadAngle">Arrow head angle.</param>
    public static void DrawArrowEndPos(Vector3 aStartPos, Vector3 aEndPos, Color aColor, float aDuration = 0, bool aDepthTest = true, float arrowHeadLength = 0.5f, float arrowHeadAngle = 20.0f)
    {
        DrawLine(aStartPos, aEndPos, aColor, aDuration, aDepthTest);

        // The full vector is passed on, so the head is drawn at aStartPos + direction, which is
        // aEndPos.
        Vector3 direction = aEndPos - aStartPos;

        DrawArrowEnd(aStartPos, direction, aColor, aDuration, aDepthTest, arrowHeadLength, arrowHeadAngle);
    }

    /// <summary>
    /// Draws an arrow
    /// </summary>
    /// <param name="aPos">starting position</param>
    /// <param name="aDirection">direction to follow</param>
    /// <param name="aColor">color of the ray</param>
    /// <param name="aDuration">seconds to display the arrow</param>
    /// <param name="aDepthTest">use depth test</param>
    /// <param name="arrowHeadLength">arrow's head lenght</param>
    /// <param name="arrowHeadAngle">arrow's head angle</param>
    private static void DrawArrowEnd(Vector3 aPos, Vector3 aDirection, Color aColor, float aDuration, bool aDepthTest, float arrowHeadLength = 0.5f, float arrowHeadAngle = 20.0f)
    {
        // Vector3.back is tilted by ±angle about the direction's local x and y axes, giving four
        // barbs that point back from the tip. With 20 degrees and length 0.5, each barb reaches
        // about 0.47 back and 0.17 sideways.
        Vector3 right = Quaternion.LookRotation(aDirection) * Quaternion.Euler(arrowHeadAngle, 0, 0) * Vector3.back;
        Vector3 left = Quaternion.LookRotation(aDirection) * Quaternion.Euler(-arrowHeadAngle, 0, 0) * Vector3.back;

        Vector3 up = Quaternion.LookRotation(aDirection) * Quaternion.Euler(0, arrowHeadAngle, 0) * Vector3.back;
        Vector3 down = Quaternion.LookRotation(aDirection) * Quaternion.Euler(0, -arrowHeadAngle, 0) * Vector3.back;

        // All barbs start at the tip, aPos + aDirection.
        DrawRay(aPos + aDirection, right * arrowHeadLength, aColor, aDuration, aDepthTest);
        DrawRay(aPos + aDirection, left * arrowHeadLength, aColor, aDuration, aDepthTest);

        DrawRay(aPos + aDirection, up * arrowHeadLength, aColor, aDuration, aDepthTest);
        DrawRay(aPos + aDirection, down * arrowHeadLength, aColor, aDuration, aDepthTest);
    }

    /// <summary>
    /// Draws a circle
    /// </summary>
    /// <param name="aPos">center position</param>
    /// <param name="aRadius">circle's radius</param>
    /// <param name="aColor">color of the circle</param>
    /// <param name="aFaces">polygon's faces</param>
    /// <param name="aDuration">seconds to display the circle</param>
    /// <param name="aDepthTest">use depth test</param>
    public static void DrawCircle(Vector3 aPos, float aRadius, Color aColor, int aFaces = 16, float aDuration = 0, bool aDepthTest = true)
    {
        // Sets the step per face. For example, 16 faces give 22.5 degrees.
        float angle = 360f / aFaces;
        float currentAngle = 0;
        Vector3 start = aPos;
        Vector3 end = aPos;
        // Loops aFaces + 1 times so that the last point lands on 360 degrees and closes the
        // circle. The first pass only seeds end, which is why i == 0 draws nothing.
        for (int i = 0; i <= aFaces; i++)
        {
            start = end;
            // The circle lies in the XZ plane, and y stays at aPos.y.
            end.x = aPos.x + Mathf.Cos(currentAngle * Mathf.Deg2Rad) * aRadius;
            end.z = aPos.z + Mathf.Sin(currentAngle * Mathf.Deg2Rad) * aRadius;

            currentAngle += angle;

            if (i != 0)
            {
                DrawLine(start, end, aColor, aDuration, aDepthTest);
            }
        }
    }
}
