/*
 * Smooths a polyline with Catmull-Rom splines: CatmullRom samples each interior segment through
 * PointOnCurve.
 */
using System.Collections.Generic;
using UnityEngine;

public class CatMullRom
{
    public static bool CatmullRom( Vector3[] inCoordinates, out Vector3[] outCoordinates, int samples )
    {
        // Each segment needs one neighbouring point on both sides, so fewer than four points give
        // false and a null array.
        if( inCoordinates.Length < 4 )
        {
            outCoordinates = null;
            return false;
        }

        List<Vector3> smoothCoordinates = new List<Vector3>();

        for( int i = 1; i < inCoordinates.Length - 2; i++ )
        {
            for( int j = 0; j < samples; j++ )
            {
                // Segment i runs from inCoordinates[i] to inCoordinates[i + 1] with t = j /
                // samples, so four points and samples 2 give t = 0 and 0.5.
                smoothCoordinates.Add( PointOnCurve( inCoordinates[i - 1], inCoordinates[i], inCoordinates[i + 1], inCoordinates[i + 2], 1f / samples * j ) );
            }
        }

        // t never reaches 1, so the end of the last segment is added here.
        smoothCoordinates.Add( inCoordinates[inCoordinates.Length - 2] );

        outCoordinates = smoothCoordinates.ToArray();

        return true;
    }

    public static Vector3 PointOnCurve( Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t )
    {
        Vector3 c;

        // At t = 0 only b1 is 1, returning p1; at t = 1 only b2 is 1, returning p2.
        float b0 = ( ( -t + 2 ) * t - 1 ) * t * 0.5f;
        float b1 = ( ( 3 * t - 5 ) * t * t + 2 ) * 0.5f;
        float b2 = ( ( -3 * t + 4 ) * t + 1 ) * t * 0.5f;
        float b3 = ( t - 1 ) * t * t * 0.5f;

        c.x = p0.x * b0 + p1.x * b1 + p2.x * b2 + p3.x * b3;
        c.y = p0.y * b0 + p1.y * b1 + p2.y * b2 + p3.y * b3;
        c.z = p0.z * b0 + p1.z * b1 + p2.z * b2 + p3.z * b3;

        return c;
    }
}
