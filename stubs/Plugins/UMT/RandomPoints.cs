// Replacement for the UMT library's point helpers: uniform points in and on the unit disk, cube ([-1, 1] on each axis)
// and sphere, each drawn from the given generator.
using System;
using UnityEngine;

namespace UMT
{
    public static class RandomDisk
    {
        public static Vector2 Disk(ref MersenneTwister mt)
        {
            float r = Mathf.Sqrt(mt.NextSingle(true));
            float theta = mt.NextSingle(false) * 2f * Mathf.PI;
            return new Vector2(r * Mathf.Cos(theta), r * Mathf.Sin(theta));
        }
    }

    public static class RandomCube
    {
        public static Vector3 Volume(ref MersenneTwister mt)
        {
            return new Vector3(mt.NextSingle(true) * 2f - 1f, mt.NextSingle(true) * 2f - 1f, mt.NextSingle(true) * 2f - 1f);
        }

        public static Vector3 Surface(ref MersenneTwister mt)
        {
            // every face has the same area, so a face is picked uniformly
            int face = (int)(mt.NextSingle(false) * 6f);
            float u = mt.NextSingle(true) * 2f - 1f, v = mt.NextSingle(true) * 2f - 1f;
            float side = face % 2 == 0 ? 1f : -1f;
            switch (face / 2)
            {
                case 0: return new Vector3(side, u, v);
                case 1: return new Vector3(u, side, v);
                default: return new Vector3(u, v, side);
            }
        }
    }

    public static class RandomSphere
    {
        public static Vector3 Surface(ref MersenneTwister mt)
        {
            float z = mt.NextSingle(true) * 2f - 1f;
            float theta = mt.NextSingle(false) * 2f * Mathf.PI;
            float r = Mathf.Sqrt(Math.Max(0f, 1f - z * z));
            return new Vector3(r * Mathf.Cos(theta), r * Mathf.Sin(theta), z);
        }

        public static Vector3 Volume(ref MersenneTwister mt)
        {
            Vector3 dir = Surface(ref mt);
            return dir * Mathf.Pow(mt.NextSingle(true), 1f / 3f);
        }

        /// <summary>A point on the unit sphere within spotAngle (radians) of +z.</summary>
        public static Vector3 GetPointOnCap(float spotAngle, ref MersenneTwister mt)
        {
            return GetPointOnRing(0f, spotAngle, ref mt);
        }

        /// <summary>A point on the unit sphere between innerAngle and outerAngle (radians) from +z.</summary>
        public static Vector3 GetPointOnRing(float innerAngle, float outerAngle, ref MersenneTwister mt)
        {
            float zInner = Mathf.Cos(innerAngle), zOuter = Mathf.Cos(outerAngle);
            float z = zOuter + (zInner - zOuter) * mt.NextSingle(true);
            float theta = mt.NextSingle(false) * 2f * Mathf.PI;
            float r = Mathf.Sqrt(Math.Max(0f, 1f - z * z));
            return new Vector3(r * Mathf.Cos(theta), r * Mathf.Sin(theta), z);
        }
    }
}
