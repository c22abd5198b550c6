/*
 * Static math helpers: component-wise vector lerp, clamping, rect overlap, a seeded integer pick,
 * and quadratic Bezier evaluation with point spacing along the curve.
 */
using UnityEngine;
using System.Collections.Generic;

public class PMath {
    private static int randomSeed = 1;

    public static Vector3 Lerp(Vector3 from, Vector3 to, float ratio)
    {
        return new Vector3(Mathf.Lerp(from.x, to.x, ratio), Mathf.Lerp(from.y, to.y, ratio), Mathf.Lerp(from.z, to.z, ratio));
    }

    public static float Between(float min, float check, float max) {
        // Clamps check to [min, max], e.g. Between(0, 5, 3) gives 3; if min exceeds max the result
        // is always min.
        return Mathf.Max(min, Mathf.Min(check, max));
    }

    public static bool Intersect(Rect r1, Rect r2) {
        if (r1.xMin > r2.xMax || r2.xMin > r1.xMax || r1.yMin > r2.yMax || r2.yMin > r1.yMax)
            return false;
        return true;
    }

    public static int InstantRandomSeed(int s) {
        randomSeed = Mathf.Abs(s * 22695477 + 1);
        return randomSeed;
    }

    public static int InstantRandom(int lim) {
        // Reads the seed without advancing it, so results repeat until InstantRandomSeed runs
        // again; after InstantRandomSeed(1) the seed is 22695478, so InstantRandom(10) gives 8 + 1
        // = 9.
        return (randomSeed % lim) + 1;
    }
    
    public static Vector3 Bezier3( Vector3 p1, Vector3 p2, Vector3 p3, float mu)
	{  
	    Vector3 p = Vector3.zero;
 
	    float mum1, mum12;
	    float mu2 = mu*mu;
 
	    mum1 = 1 - mu;
	    mum12 = mum1 * mum1;
	 
	    // Quadratic Bezier: mu 0 gives p1 and mu 1 gives p3, while p2 pulls the curve without
	    // lying on it.
	    p.x = p1.x * mum12 + 2 * p2.x * mum1 * mu + p3.x * mu2;  
	    p.y = p1.y * mum12 + 2 * p2.y * mum1 * mu + p3.y * mu2;  
        p.z = p1.z * mum12 + 2 * p2.z * mum1 * mu + p3.z * mu2;
       
    	return p;  
	}  

    public static Vector2 Bezier2(Vector2 p1, Vector2 p2, Vector2 p3, float mu)
    {
        Vector2 p = Vector2.zero;

        float  mum1, mum12;
        float mu2 = mu * mu;

        mum1 = 1 - mu;
        mum12 = mum1 * mum1;

        p.x = p1.x * mum12 + 2 * p2.x * mum1 * mu + p3.x * mu2;
        p.y = p1.y * mum12 + 2 * p2.y * mum1 * mu + p3.y * mu2;

        return p;
    }

    public static List<Vector2> CreateBezierCurvePoints(Vector2 p1, Vector2 p2, Vector2 p3, float gap)
    {
        return CreateBezierCurvePoints(p1, p2, p3, gap, 100);
    }

    public static List<Vector2> CreateBezierCurvePoints(Vector2 p1, Vector2 p2, Vector2 p3, float gap, int density)
    {
        List<Vector2> points = new List<Vector2>();
        Vector2 lastPoint = p1;
        float delta = 1.0f / (density + 1);
        for (float mu = delta; mu < 1.0f; mu += delta)
        {
            Vector2 pos = Bezier2(p1, p2, p3, mu);
            Vector2 diff = pos - lastPoint;
            float len = Mathf.Sqrt(Vector2.Dot(diff, diff));
            // The added point sits gap away from lastPoint toward the sample, but lastPoint then
            // jumps to the sample itself; endpoints are never emitted, and if no sample gets
            // farther than gap from p1 the list is empty.
            if (len > gap)
            {
                float linePos = gap / len;
                points.Add(lastPoint + diff * linePos);
                lastPoint = pos;
            }
        }

        return points;
    }
}
