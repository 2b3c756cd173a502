// Stand-in for Unity's math and frame state (UnityEngine): Vector2, Vector3, Quaternion, Mathf,
// and Time, Random and Input as the host drives them. Not Unity: only what the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero => default;
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    internal float this[int i] => i == 0 ? x : i == 1 ? y : z;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);

    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        var t = Vector3.Cross(u, v) * 2;
        return v + t * q.w + Vector3.Cross(u, t);
    }

    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    static Quaternion Turn(float degrees, float ax, float ay, float az)
    {
        float half = degrees * Mathf.Deg2Rad / 2, sin = MathF.Sin(half);
        return new Quaternion(ax * sin, ay * sin, az * sin, MathF.Cos(half));
    }

    /// <summary>Rotates about z, then x, then y.</summary>
    public static Quaternion Euler(Vector3 euler) => Turn(euler.y, 0, 1, 0) * Turn(euler.x, 1, 0, 0) * Turn(euler.z, 0, 0, 1);

    static float Degrees(float radians)
    {
        float d = radians * Mathf.Rad2Deg % 360;
        return d < 0 ? d + 360 : d;
    }

    public Vector3 eulerAngles => new Vector3(
        Degrees(MathF.Asin(Mathf.Clamp(2 * (w * x - y * z), -1, 1))),
        Degrees(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
        Degrees(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        t = Mathf.Clamp(t, 0, 1);
        float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w, sign = dot < 0 ? -1 : 1;
        float wa = 1 - t, wb = t * sign;
        if (dot * sign < 0.9995f)
        {
            float angle = MathF.Acos(dot * sign), sin = MathF.Sin(angle);
            wa = MathF.Sin((1 - t) * angle) / sin;
            wb = MathF.Sin(t * angle) / sin * sign;
        }
        var q = new Quaternion(wa * a.x + wb * b.x, wa * a.y + wb * b.y, wa * a.z + wb * b.z, wa * a.w + wb * b.w);
        float n = 1 / MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
        return new Quaternion(q.x * n, q.y * n, q.z * n, q.w * n);
    }
}

public static class Mathf
{
    public const float Infinity = float.PositiveInfinity, Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
    public static float Round(float f) => MathF.Round(f);
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
}

public static class Time
{
    /// <summary>Game time: the frames run so far, each of deltaTime.</summary>
    public static float time { get; internal set; }
    /// <summary>
    /// Fixed at 1/30 here, so every frame has the same length and Time.time is always frames ×
    /// 1/30. Unity measures each frame's real duration.
    /// </summary>
    public static float deltaTime => 1 / 30f;
}

/// <summary>One generator with a fixed seed, so the same input gives the same run.</summary>
public static class Random
{
    static readonly System.Random generator = new System.Random(1);

    public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    public static int Range(int min, int max) => generator.Next(min, max);

    public static Vector3 insideUnitSphere
    {
        get
        {
            Vector3 v;
            do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
            while (v.sqrMagnitude > 1);
            return v;
        }
    }
}

public static class Input
{
    /// <summary>Set by the host: the buttons pressed for the next frame, and the axes held.</summary>
    public static readonly HashSet<string> pressed = new HashSet<string>();
    public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

    /// <summary>
    /// Here an unknown name gives false or 0. Unity throws for a button or axis not set up in its
    /// Input Manager.
    /// </summary>
    public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);
    /// <summary>
    /// Returns the held value at once, whereas Unity smooths keyboard axes toward the held value
    /// over several frames.
    /// </summary>
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
}
