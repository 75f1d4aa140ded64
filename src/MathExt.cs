/*
 * Static helpers for camera damping, circle geometry on the XZ plane, Bezier interpolation, time
 * formatting and centring rows or columns of items in normalised screen coordinates. The circle
 * functions ignore the y of their inputs and return points at the centre's height. Nothing here
 * keeps state; each method reads only its arguments plus Time, Screen or Localization.
 */
using System;
using UnityEngine;
using System.Linq;

public static class MathExt
{
    public const float DefaultLookAtDamping = 5f;

    public static void SmoothLookAt(Transform transform, Vector3 worldPosition)
    {
        SmoothLookAt(transform, worldPosition, DefaultLookAtDamping);
    }

    public static void SmoothLookAt(Transform transform, Vector3 worldPosition, float damping)
    {
        Quaternion rot = Quaternion.LookRotation(worldPosition - transform.position);
        // Moves a fraction deltaTime × damping of the way each frame: at 60 fps with damping 5
        // that is about 8%, so the turn slows as it closes in.
        transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * damping);
    }

    public static Vector3 CalculateThirdPoint(Vector3 pt1, Vector3 pt2, float lengthA, float lengthB)
    {
        return Vector3.zero;
    }

    // center : center of circle
    // radius : radius
    // external : exterior point
    public static Vector3 OssculationPointCCW(Vector3 center, float radius, Vector3 external)
    {
        // Works relative to the centre with y dropped, so only the horizontal offset matters.
        float radiusSqr = radius * radius;
        external.x = external.x - center.x;
        external.z = external.z - center.z;
        external.y = 0f;

        // A point on or inside the circle has no tangent point and falls through to the fallback
        // below.
        if(external.sqrMagnitude > radiusSqr)
        {
            float diffBtExXSqr = external.x * external.x;
            float diffBtExZSqr = external.z * external.z;
            // Square-root term of the solve for the tangent point's x offset. The CW variant
            // negates it, and that negation together with xsgn is how the two variants differ.
            float sqrt = Mathf.Sqrt((diffBtExXSqr) * (diffBtExZSqr) * (radiusSqr) + (diffBtExZSqr) * (diffBtExZSqr) * (radiusSqr) - (diffBtExZSqr) * ((radiusSqr) * (radiusSqr)));
            float xPoint, zPoint, zsgn, xsgn;

            // The sign choice depends on whether the point lies beyond the circle's x extent;
            // inside that band both signs follow z.
            if(Mathf.Abs(external.x) > radius)
            {
                zsgn = external.z < 0 ? -1 : 1;
                xsgn = external.x > 0 ? 1 : -1;
            }
            else
            {
                zsgn = external.z < 0 ? -1 : 1;
                xsgn = external.z < 0 ? -1 : 1;
            }

            xPoint = (external.x * radiusSqr - zsgn * sqrt) / (diffBtExXSqr + diffBtExZSqr);
            // z comes back from the circle equation; Max guards against a slightly negative
            // radicand caused by rounding.
            zPoint = xsgn * Mathf.Sqrt(Mathf.Max(radiusSqr - xPoint * xPoint, 0));

            return new Vector3(center.x + xPoint, center.y, center.z + zPoint);
        }

        // Fallback: the flattened external point at the centre's height, shifted one unit along
        // +z. For example, centre (0,2,0), external (0.5,9,0) and radius 1 give (0.5,2,1).
        return center + external + Vector3.forward;
    }

    public static Vector3 OssculationPointCW(Vector3 center, float radius, Vector3 external)
    {
        float radiusSqr = radius * radius;
        external.x = external.x - center.x;
        external.z = external.z - center.z;
        external.y = 0f;

        if (external.sqrMagnitude > radiusSqr)
        {
            float diffBtExXSqr = external.x * external.x;
            float diffBtExZSqr = external.z * external.z;
            // Same as the CCW solve except for the negated root and the flipped xsgn when |x|
            // exceeds the radius.
            float sqrt = -Mathf.Sqrt((diffBtExXSqr) * (diffBtExZSqr) * (radiusSqr) + (diffBtExZSqr) * (diffBtExZSqr) * (radiusSqr) - (diffBtExZSqr) * ((radiusSqr) * (radiusSqr)));
            float xPoint, zPoint, zsgn, xsgn;

            if (Mathf.Abs(external.x) > radius)
            {
                zsgn = external.z < 0 ? -1 : 1;
                xsgn = external.x > 0 ? -1 : 1;
            }
            else
            {
                zsgn = external.z < 0 ? -1 : 1;
                xsgn = external.z < 0 ? -1 : 1;
            }

            xPoint = (external.x * radiusSqr - zsgn * sqrt) / (diffBtExXSqr + diffBtExZSqr);
            zPoint = xsgn * Mathf.Sqrt(Mathf.Max(radiusSqr - xPoint * xPoint, 0));

            return new Vector3(center.x + xPoint, center.y, center.z + zPoint);
        }

        return center + external + Vector3.forward;
    }

    public static bool IntersectsCircle(Vector3 center, Vector3 external, float radius)
    {
        // Inclusive on the boundary and uses only x and z; the argument order differs from the
        // tangent functions.
        return Mathf.Pow((external.x - center.x), 2) + Mathf.Pow((external.z - center.z), 2) <= Mathf.Pow(radius, 2);
    }

    public static bool Affine(Vector3 v1, Vector3 v2, float coef)
    {
        return v1.Equals(v2);
    }

    public static int CompareNetworkViewID(NetworkViewID lhs, NetworkViewID rhs)
    {
        if (lhs.Equals(rhs))
            return 0;
        // IDs that are not equal are ordered by their text, ignoring case under the current
        // culture.
        return System.String.Compare(lhs.ToString(), rhs.ToString(), System.StringComparison.CurrentCultureIgnoreCase);
    }

    public static string TimeToString(float time)
    {
        int minutes = (int)Mathf.Floor(time / 60f);
        int secondes = (int)Mathf.Floor(time % 60f);
        // ms holds hundredths: 125.5 gives 2, "05" and "50" as format arguments 0, 1 and 2.
        int ms = (int)Mathf.Floor((time % 1f) * 100);
        return string.Format(Localization.TimeFormat, minutes.ToString(), secondes.ToString("0#"), ms.ToString("0#"));
    }

    public static string TimeToStringShort(float time)
    {
        int minutes = (int)Mathf.Floor(time / 60f);
        int secondes = (int)Mathf.Floor(time % 60f);
        return string.Format(Localization.TimeFormatShort, minutes.ToString(), secondes.ToString("0#"));
    }

    public static Vector3 PointOnCircle(Vector3 center, float radius, float rad)
    {
        // The angle is in radians on the XZ plane: 0 points along +x and π/2 along +z.
        return new Vector3(center.x + radius * Mathf.Cos(rad), center.y, center.z + radius * Mathf.Sin(rad));
    }

    public static Vector3 CalculateBezierPoint(Vector3 Pt0, Vector3 Pt1, float t)
    {
        t = Mathf.Clamp01(t);
        return (1f - t) * Pt0 + t * Pt1;
    }

    public static Vector3 CalculateBezierPoint(Vector3 Pt0, Vector3 Pt1, Vector3 Pt2, float t)
    {
        t = Mathf.Clamp01(t);
        // Quadratic curve built as a lerp of two lerps; t is clamped to 0–1 in all three
        // overloads.
        return (1f - t) * ((1f - t) * Pt0 + t * Pt1) + t * ((1f - t) * Pt1 + t * Pt2);
    }

    public static Vector3 CalculateBezierPoint(Vector3 Pt0, Vector3 Pt1, Vector3 Pt2, Vector3 Pt3, float t)
    {
        t = Mathf.Clamp01(t);
        // Cubic Bernstein form; t of 0 and 1 return Pt0 and Pt3 exactly.
        return Mathf.Pow(1f - t, 3) * Pt0 + 3f * t * (1f - t) * (1f - t) * Pt1 + 3f * t * t * (1f - t) * Pt2 + t * t * t * Pt3;
    }

    public static float[] arrangeHorizontally(int itemCount, float itemSize, float padding)
    {
        float[] arrangement = new float[itemCount];
        float length = itemCount * itemSize + (itemCount - 1) * padding;
        // Centre of the first item. For example, 3 items of size 100 with padding 20 on a
        // 1000-wide screen span 340, so the centres fall at 380, 500 and 620 and are returned as
        // 0.38, 0.5 and 0.62.
        float start = (Screen.width - length) / 2f + itemSize / 2f;

        for (int i = 0; i < itemCount; i++)
        {
            arrangement[i] = i * (itemSize + padding);
            arrangement[i] += start;
            arrangement[i] /= Screen.width;
        }
        return arrangement;
    }

    public static float[] arrangeVertically(int itemCount, float itemSize, float padding)
    {
        float[] arrangement = new float[itemCount];
        float length = itemCount * itemSize + (itemCount - 1) * padding;
        float start = (Screen.height - length) / 2f + itemSize / 2f;

        for (int i = 0; i < itemCount; i++)
        {
            arrangement[i] = i * (itemSize + padding);
            arrangement[i] += start;
            arrangement[i] /= Screen.height;
            // Flipped so the first item is at the top, with 0 at the bottom of the screen as in
            // viewport space.
            arrangement[i] = 1f - arrangement[i];
        }
        return arrangement;
    }
}
