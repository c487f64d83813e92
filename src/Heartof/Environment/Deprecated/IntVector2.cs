/*
 * Integer 2D vector serializable by Unity, with conversions to and from Vector2 and Vector3 and
 * component-wise arithmetic; equality compares both components.
 */
using UnityEngine;

[System.Serializable]
public struct IntVector2
{
    #region static / const
    /// <summary>
    /// The default constructor gives (0, 0).
    /// </summary>
    public static readonly IntVector2 zero = new IntVector2();

    public static readonly IntVector2 one = new IntVector2(1, 1);
    public static readonly IntVector2 up = new IntVector2(0, 1);
    public static readonly IntVector2 down = new IntVector2(0, -1);
    public static readonly IntVector2 left = new IntVector2(-1, 0);
    public static readonly IntVector2 right = new IntVector2(1, 0);
    #endregion

    public int x, y;
    public IntVector2(int _x, int _y) {
        x = _x;
        y = _y;
    }
    public IntVector2(Vector2 _vec)
    {
        // The int cast truncates toward zero, so (1.7, -1.7) becomes (1, -1).
        x = (int)_vec.x;
        y = (int)_vec.y;
    }
    public override bool Equals(object obj)
    {
        return this == (IntVector2)obj;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    public static IntVector2 Scale(IntVector2 _vec1, IntVector2 _vec2)
    {
        return new IntVector2(_vec1.x * _vec2.x, _vec1.y * _vec2.y);
    }
    public static IntVector2 Clamp(IntVector2 _vec, int _min, int _max)
    {
        // The same bounds apply to both axes: (5, -3) clamped to 0..4 gives (4, 0).
        return new IntVector2(Mathf.Clamp(_vec.x, _min, _max), Mathf.Clamp(_vec.y, _min, _max));
    }
    public Vector2 ToVector2()
    {
        return new Vector2((float)x, (float)y);
    }
    public Vector3 ToVector3()
    {
        // z is always 0.
        return new Vector3((float)x, (float)y, 0.0f);
    }
    public static implicit operator IntVector2(Vector2 _vec)
    {
        return new IntVector2(_vec);
    }
    /// <summary>
    /// z is dropped, and x and y are truncated as in the Vector2 constructor.
    /// </summary>
    public static implicit operator IntVector2(Vector3 _vec)
    {
        return new IntVector2((Vector2)_vec);
    }
    public static IntVector2 operator+(IntVector2 _vec1, IntVector2 _vec2)
    {
        return new IntVector2(_vec1.x + _vec2.x, _vec1.y + _vec2.y);
    }
    public static IntVector2 operator -(IntVector2 _vec1, IntVector2 _vec2)
    {
        return new IntVector2(_vec1.x - _vec2.x, _vec1.y - _vec2.y);
    }
    /// <summary>
    /// _vec is a copy, so changing its fields leaves the caller's value untouched.
    /// </summary>
    public static IntVector2 operator *(IntVector2 _vec, int _val) 
    {
        _vec.x *= _val;
        _vec.y *= _val;
        return _vec;
    }
    public static IntVector2 operator /(IntVector2 _vec, int _val)
    {
        // Integer division truncates toward zero: (7, -7) / 2 gives (3, -3); a zero divisor throws
        // DivideByZeroException.
        _vec.x /= _val;
        _vec.y /= _val;
        return _vec;
    }
    /// <summary>
    /// Component-wise product, the same result as Scale.
    /// </summary>
    public static IntVector2 operator *(IntVector2 _vec, IntVector2 _val)
    {
        _vec.x *= _val.x;
        _vec.y *= _val.y;
        return _vec;
    }
    public static bool operator ==(IntVector2 _vec1, IntVector2 _vec2)
    {
        return _vec1.x == _vec2.x && _vec1.y == _vec2.y;
    }
    public static bool operator !=(IntVector2 _vec1, IntVector2 _vec2)
    {
        return !(_vec1 == _vec2);
    }
}
