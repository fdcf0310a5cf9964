// Stand-in for LibNoise's Perlin generator: seeded gradient noise summed over octaves, in own
// code (no package here serves it).
using UnityEngine;

namespace LibNoise.Unity.Generator
{
	public class Perlin
	{
		int seed;
		int[] permutation = GradientNoise.permutation(0);

		public double Frequency = 1;
		public int OctaveCount = 6;
		public double Persistence = 0.5;
		public double Lacunarity = 2;

		public int Seed
		{
			get { return seed; }
			set { seed = value; permutation = GradientNoise.permutation(value); }
		}

		/// <summary>
		/// Each octave samples at Lacunarity times the last one's frequency, weighted by Persistence
		/// times the last one's amplitude, starting from Frequency and 1.
		/// </summary>
		public double GetValue(Vector3 position)
		{
			double value = 0;
			double amplitude = 1;
			double x = position.x * Frequency, y = position.y * Frequency, z = position.z * Frequency;
			for (int octave = 0; octave < OctaveCount; octave++)
			{
				value += GradientNoise.value(permutation, x, y, z) * amplitude;
				x *= Lacunarity;
				y *= Lacunarity;
				z *= Lacunarity;
				amplitude *= Persistence;
			}
			return value;
		}
	}
}
