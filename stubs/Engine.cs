// Stand-in for the host game's engine (UnityEngine): the maths, random numbers and asset types
// that the mod calls.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static float Pow(float f, float p)
        {
            return (float)Math.Pow(f, p);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }
    }

    /// <summary>
    /// Draws from the host's one seedable generator (Verse.Rand). The int form leaves out max.
    /// </summary>
    public static class Random
    {
        public static float Range(float min, float max)
        {
            return Verse.Rand.Range(min, max);
        }

        public static int Range(int min, int max)
        {
            return Verse.Rand.Range(min, max);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// Only fields and a constructor here; Unity's Vector3 also has arithmetic operators and
    /// magnitude members.
    /// </summary>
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
    }

    /// <summary>
    /// Empty here, unlike Unity's Texture2D, which holds pixel data and has its own constructors
    /// and methods.
    /// </summary>
    public class Texture2D
    {
    }

    public class Shader
    {
    }
}
