/*
 * Integer 3D grid coordinate with value equality, serialized to XML as a Cube element whose X, Y
 * and Z are attributes.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[XmlRoot("Cube")]
public class Vector : IEquatable<Vector>
{
    public Vector() {}

    public Vector(int dim) : this(dim, dim, dim)
    {
        
    }

    public Vector(int x, int y, int z) : this()
    {
        X = x; Y = y; Z = z;
    }

    public Vector(UnityEngine.Vector3 vect)
    {
        // Casts truncate toward zero: (2.7, -0.5, 1.9) becomes (2, 0, 1).
        X = (int) vect.x; Y = (int) vect.y; Z = (int) vect.z;
    }

    public UnityEngine.Vector3 AsVector3()
    {
        return new UnityEngine.Vector3(X, Y, Z);
    }

    /// <summary>
    /// Returns a new instance each time, so callers may change its fields freely.
    /// </summary>
    public static Vector zero
    {
        get { return new Vector(0, 0, 0); }
    }

    public static Vector one
    {
        get { return new Vector(1, 1, 1); }
    }

    public override int GetHashCode()
    {
        int hashCode = 1;
        // Equals ((31 + X) * 31 + Y) * 31 + Z; for (1, 2, 3) that is 30817.
        hashCode = 31 * hashCode + X.GetHashCode();
        hashCode = 31 * hashCode + Y.GetHashCode();
        hashCode = 31 * hashCode + Z.GetHashCode();

        return hashCode;
    }

    public override bool Equals(object obj)
    {
        if (obj is Vector)
        {
            return Equals(obj as Vector);
        }

        return false;
    }

    public bool Equals(Vector other)
    {
        return this == other;
    }

    public override string ToString()
    {
        return string.Format("[Vector: {0}, {1}, {2}]", X, Y, Z);
    }

    public static bool operator ==(Vector a, Vector b)
    {
        // Also covers both operands being null; the object casts below stop this operator from
        // calling itself.
        if (ReferenceEquals(a, b))
        {
            return true;
        }

        if ((object)a == null || (object)b == null)
        {
            return false;
        }

        return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    }

    public static bool operator !=(Vector a, Vector b)
    {
        return !(a == b);
    }

    /// <summary>
    /// Fields are public and mutable, and changing one changes the hash, so a Vector must not
    /// change while it is a key in a hashed collection.
    /// </summary>
    [XmlAttribute] public int X, Y, Z;
}
