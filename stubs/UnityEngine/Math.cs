// Part of the engine stand-in: stands in for Unity's math value types (mutable public fields, as in
// Unity), Mathf and Random.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public void Set(float newX, float newY) { x = newX; y = newY; }
		public static Vector2 zero => new Vector2(0, 0);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override string ToString() => $"({x:0.0}, {y:0.0})";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		internal float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
		{
			return new Vector3(Mathf.SmoothDamp(current.x, target.x, ref currentVelocity.x, smoothTime),
				Mathf.SmoothDamp(current.y, target.y, ref currentVelocity.y, smoothTime),
				Mathf.SmoothDamp(current.z, target.z, ref currentVelocity.z, smoothTime));
		}
		public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
	}

	// Keeps Euler angles (degrees, 0..360) instead of a real quaternion: only Euler/eulerAngles are used.
	public struct Quaternion
	{
		Vector3 e;
		public static Quaternion identity => new Quaternion();
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
		public Vector3 eulerAngles
		{
			get => e;
			set => e = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
		}
		static float Wrap(float a) => a - 360f * (float)Math.Floor(a / 360f);
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public static Color white => new Color(1, 1, 1);
		public static Color black => new Color(0, 0, 0);
		public static Color red => new Color(1, 0, 0);
		public static Color green => new Color(0, 1, 0);
		public static Color yellow => new Color(1, 0.92f, 0.016f);
		public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
		public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
		public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);
		public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
		public static bool operator !=(Color x, Color y) => !(x == y);
		public override bool Equals(object o) => o is Color c && this == c;
		public override int GetHashCode() => (r, g, b, a).GetHashCode();
		public override string ToString() => $"RGBA({r:0.000}, {g:0.000}, {b:0.000}, {a:0.000})";
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float left, float top, float width, float height) { x = left; y = top; this.width = width; this.height = height; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			float m = direction.magnitude;
			this.direction = m > 0 ? direction * (1f / m) : direction;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform => collider == null ? null : collider.transform;
	}

	public struct Resolution { public int width, height; }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;

		public static float PingPong(float t, float length)
		{
			float m = t - 2 * length * (float)Math.Floor(t / (2 * length));
			return length - Math.Abs(m - length);
		}

		// Critically damped spring towards target (angular frequency 2/smoothTime), advanced by Time.deltaTime.
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			// Unity's SmoothDamp also takes a maximum speed and clamps the result so it cannot
			// pass the target. This stub has neither, and it uses the exact exponential where
			// Unity uses a polynomial approximation of it.
			float dt = Time.deltaTime, w = 2f / Math.Max(0.0001f, smoothTime);
			if (dt <= 0) return current;
			float c = current - target, k = currentVelocity + w * c, e = (float)Math.Exp(-w * dt);
			currentVelocity = (currentVelocity - w * k * dt) * e;
			return target + (c + k * dt) * e;
		}
	}

	public static class Random
	{
		public static int Range(int min, int max) => max <= min ? min : Engine.rng.Next(min, max);
		/// <summary>
		/// NextDouble is below 1, so this never returns max, while Unity's float Range can return
		/// max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)Engine.rng.NextDouble() * (max - min);
	}
}
