/*
 * A serialisable three-float value that converts to and from Unity's Vector3 and Color. As a
 * colour, x, y and z carry r, g and b. Alpha is dropped, so ToColor always gives alpha 1.
 */
using UnityEngine;

/// <summary>
/// JSON-safe stand-in for Vector3 (plain fields only); also carries colours as r, g, b.
/// </summary>
[System.Serializable]
public struct CustomVector3
{
    public static readonly CustomVector3 Zero = new CustomVector3(0, 0, 0);
    public static readonly CustomVector3 One = new CustomVector3(1, 1, 1);

    public float x;
    public float y;
    public float z;

    /// <summary>
    /// z defaults to 0, so a two-argument value lies on the z = 0 plane.
    /// </summary>
    public CustomVector3(float x, float y, float z = 0f)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public CustomVector3(Vector3 v) : this(v.x, v.y, v.z) {}

    public CustomVector3(Color c) : this(c.r, c.g, c.b) {}

    public Vector3 ToVector3()
    {
        return new Vector3(x, y, z);
    }

    public Color ToColor()
    {
        return new Color(x, y, z);
    }

    public static CustomVector3 operator -(CustomVector3 a, CustomVector3 b)
    {
        return new CustomVector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }
}
