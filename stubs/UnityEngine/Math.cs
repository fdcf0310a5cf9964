// Stand-in for the Unity engine's math types: only the members the project calls, computed as
// Unity does (left-handed axes, angles in degrees, Euler angles applied z, then x, then y).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public static float Distance(Vector2 a, Vector2 b)
		{
			return Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z); } }

		public Vector3 normalized
		{
			get { float m = magnitude; return m > 1e-5f ? this / m : zero; }
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return a + (b - a) * Mathf.Clamp01(t);
		}

		/// <summary>
		/// Unity's Vector3.Cross is public; this stub makes it internal, so only code in the stub's
		/// own assembly can call it.
		/// </summary>
		internal static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion Euler(float x, float y, float z)
		{
			return angleAxis(y, new Vector3(0, 1, 0)) * angleAxis(x, new Vector3(1, 0, 0)) * angleAxis(z, Vector3.forward);
		}

		static Quaternion angleAxis(float degrees, Vector3 axis)
		{
			float half = degrees * Mathf.Deg2Rad / 2;
			Vector3 v = axis * Mathf.Sin(half);
			return new Quaternion(v.x, v.y, v.z, Mathf.Cos(half));
		}

		/// <summary>
		/// The rotation whose local x, y and z axes are the given orthonormal vectors.
		/// </summary>
		internal static Quaternion fromAxes(Vector3 right, Vector3 up, Vector3 forward)
		{
			float trace = right.x + up.y + forward.z;
			float s;
			if (trace > 0)
			{
				s = Mathf.Sqrt(trace + 1) * 2;
				return new Quaternion((up.z - forward.y) / s, (forward.x - right.z) / s, (right.y - up.x) / s, s / 4);
			}
			if (right.x > up.y && right.x > forward.z)
			{
				s = Mathf.Sqrt(1 + right.x - up.y - forward.z) * 2;
				return new Quaternion(s / 4, (up.x + right.y) / s, (forward.x + right.z) / s, (up.z - forward.y) / s);
			}
			if (up.y > forward.z)
			{
				s = Mathf.Sqrt(1 + up.y - right.x - forward.z) * 2;
				return new Quaternion((up.x + right.y) / s, s / 4, (forward.y + up.z) / s, (forward.x - right.z) / s);
			}
			s = Mathf.Sqrt(1 + forward.z - right.x - up.y) * 2;
			return new Quaternion((forward.x + right.z) / s, (forward.y + up.z) / s, s / 4, (right.y - up.x) / s);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}
	}

	/// <summary>
	/// An affine matrix kept as its three axis columns and its translation column.
	/// </summary>
	public struct Matrix4x4
	{
		internal Vector3 xAxis;
		internal Vector3 yAxis;
		internal Vector3 zAxis;
		internal Vector3 translation;

		public static Matrix4x4 identity
		{
			get { return TRS(Vector3.zero, Quaternion.identity, Vector3.one); }
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Matrix4x4 m;
			m.xAxis = q * new Vector3(s.x, 0, 0);
			m.yAxis = q * new Vector3(0, s.y, 0);
			m.zAxis = q * new Vector3(0, 0, s.z);
			m.translation = pos;
			return m;
		}

		/// <summary>
		/// Unity's MultiplyPoint also applies the fourth row and divides by the resulting w, so it
		/// handles projective matrices; this stub has no fourth row and no divide, which gives the
		/// same point only for affine matrices such as those TRS builds.
		/// </summary>
		public Vector3 MultiplyPoint(Vector3 point)
		{
			return xAxis * point.x + yAxis * point.y + zAxis * point.z + translation;
		}
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		/// <summary>
		/// The box around the points; empty bounds when there are none.
		/// </summary>
		internal static Bounds enclosing(IEnumerable<Vector3> points)
		{
			bool any = false;
			Vector3 min = Vector3.zero;
			Vector3 max = Vector3.zero;
			foreach (Vector3 p in points)
			{
				min = any ? new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z)) : p;
				max = any ? new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z)) : p;
				any = true;
			}
			return new Bounds((min + max) / 2, max - min);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1;
		}

		public static Color black { get { return new Color(0, 0, 0); } }
		public static Color blue { get { return new Color(0, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1); } }
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public static class Mathf
	{
		public const float PI = (float)System.Math.PI;
		/// <summary>
		/// Deg2Rad, Min and Clamp01 are public in Unity's Mathf but internal in this stub.
		/// </summary>
		internal const float Deg2Rad = PI / 180;

		public static float Abs(float f) { return System.Math.Abs(f); }
		public static float Sqrt(float f) { return (float)System.Math.Sqrt(f); }
		public static float Sin(float f) { return (float)System.Math.Sin(f); }
		public static float Cos(float f) { return (float)System.Math.Cos(f); }
		public static int Max(int a, int b) { return System.Math.Max(a, b); }
		public static float Max(float a, float b) { return System.Math.Max(a, b); }
		internal static float Min(float a, float b) { return System.Math.Min(a, b); }
		internal static float Clamp01(float t) { return t < 0 ? 0 : (t > 1 ? 1 : t); }

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		/// <summary>
		/// Lerp between angles in degrees, taking the short way round.
		/// </summary>
		public static float LerpAngle(float a, float b, float t)
		{
			float delta = ((b - a) % 360 + 360) % 360;
			if (delta > 180)
				delta -= 360;
			return a + delta * Clamp01(t);
		}

		/// <summary>
		/// Smooth 2D gradient noise, about 0 to 1.
		/// </summary>
		public static float PerlinNoise(float x, float y)
		{
			// Unity's Mathf.PerlinNoise has its own implementation; this stub uses GradientNoise
			// with the seed-0 table at z = 0, which gives exactly 0.5 at whole-number inputs, so
			// its values need not match Unity's for the same x and y.
			return 0.5f + 0.5f * (float)GradientNoise.value(GradientNoise.unseeded, x, y, 0);
		}
	}

	/// <summary>
	/// Gradient noise on the integer lattice, shared by Mathf.PerlinNoise and the LibNoise stand-in:
	/// a seeded permutation picks a gradient at each corner, blended with a quintic fade. It is zero
	/// at lattice points and about -1 to 1 between them.
	/// </summary>
	internal static class GradientNoise
	{
		internal static readonly int[] unseeded = permutation(0);

		internal static int[] permutation(int seed)
		{
			int[] p = new int[512];
			System.Random random = new System.Random(seed);
			for (int i = 0; i < 256; i++)
				p[i] = i;
			for (int i = 255; i > 0; i--)
			{
				int j = random.Next(i + 1);
				int t = p[i]; p[i] = p[j]; p[j] = t;
			}
			for (int i = 0; i < 256; i++)
				p[256 + i] = p[i];
			return p;
		}

		internal static double value(int[] p, double x, double y, double z)
		{
			int X = (int)System.Math.Floor(x) & 255, Y = (int)System.Math.Floor(y) & 255, Z = (int)System.Math.Floor(z) & 255;
			x -= System.Math.Floor(x);
			y -= System.Math.Floor(y);
			z -= System.Math.Floor(z);
			double u = fade(x), v = fade(y), w = fade(z);
			int A = p[X] + Y, AA = p[A] + Z, AB = p[A + 1] + Z, B = p[X + 1] + Y, BA = p[B] + Z, BB = p[B + 1] + Z;
			return lerp(w,
				lerp(v, lerp(u, grad(p[AA], x, y, z), grad(p[BA], x - 1, y, z)), lerp(u, grad(p[AB], x, y - 1, z), grad(p[BB], x - 1, y - 1, z))),
				lerp(v, lerp(u, grad(p[AA + 1], x, y, z - 1), grad(p[BA + 1], x - 1, y, z - 1)), lerp(u, grad(p[AB + 1], x, y - 1, z - 1), grad(p[BB + 1], x - 1, y - 1, z - 1))));
		}

		static double fade(double t) { return t * t * t * (t * (t * 6 - 15) + 10); }
		static double lerp(double t, double a, double b) { return a + t * (b - a); }

		static double grad(int hash, double x, double y, double z)
		{
			int h = hash & 15;
			double u = h < 8 ? x : y;
			double v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
			return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
		}
	}
}
