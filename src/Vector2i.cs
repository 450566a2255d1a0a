/*
 * An immutable pair of ints with explicit conversion to Unity's float vectors, component-wise
 * addition and subtraction, scaling by an int, and value equality.
 */
using UnityEngine;


public struct Vector2i {

    public readonly int x;
    public readonly int y;

    public static readonly Vector2i zero = new Vector2i(0, 0);

    public Vector2i(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static explicit operator Vector2(Vector2i vec)
    {
        return new Vector2(vec.x, vec.y);
    }

    public static explicit operator Vector3(Vector2i vec)
    {
        // Missing components are zero: (2, 3) becomes (2, 3, 0).
        return new Vector3(vec.x, vec.y);
    }

    public static explicit operator Vector4(Vector2i vec)
    {
        return new Vector4(vec.x, vec.y);
    }

    public static Vector2i operator +(Vector2i a, Vector2i b)
    {
        return new Vector2i(a.x + b.x, a.y + b.y);
    }

    public static Vector2i operator -(Vector2i a, Vector2i b)
    {
        return new Vector2i(a.x - b.x, a.y - b.y);
    }

    public static Vector2i operator *(Vector2i a, int b)
    {
        return new Vector2i(a.x * b, a.y * b);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        if (object.ReferenceEquals(this, obj))
            return true;
        // Only an exact Vector2i can match; a Vector2 with the same values compares unequal.
        if (obj.GetType() != typeof(Vector2i))
            return false;

        var other = ((Vector2i)obj);

        return (x == other.x && y == other.y);
    }

    public override int GetHashCode()
    {
        // An int's hash is its own value, so (3, 5) hashes to 3 ^ 5 = 6.
        return x.GetHashCode() ^ y.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("[{0}, {1}]", x, y);
    }
}
