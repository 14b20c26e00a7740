// Replacement for the UMT library's distribution helpers: reshape a uniform value in [0, 1].
using System;
using UnityEngine;

namespace UMT
{
    public static class NormalDistribution
    {
        /// <summary>
        /// Maps a uniform value to a normally distributed one around 0.5 (inverse of the normal CDF),
        /// spread by temperature and clamped to [0, 1].
        /// </summary>
        public static double Normalize(float value, float temperature)
        {
            double p = Math.Min(Math.Max(value, 1e-9), 1 - 1e-9);
            // Box-Muller's radius for one draw gives |z|; the side of 0.5 gives its sign
            double q = p < 0.5 ? p : 1 - p;
            double z = Math.Sqrt(-2.0 * Math.Log(2.0 * q)) * (p < 0.5 ? -1 : 1);
            return Math.Min(1.0, Math.Max(0.0, 0.5 + z * temperature / 6.0));
        }
    }

    public static class PowerLaw
    {
        /// <summary>
        /// Inverse CDF of a power law with exponent temperature on [min, max].
        /// </summary>
        public static double Normalize(float value, float temperature, float min, float max)
        {
            double n1 = temperature + 1.0;
            double lo = Math.Pow(min, n1), hi = Math.Pow(max, n1);
            return Math.Pow((hi - lo) * value + lo, 1.0 / n1);
        }
    }

    public static class WaveToRgb
    {
        /// <summary>Maps [0, 1] to the visible wavelengths 380..780 nm and returns that light's colour.</summary>
        public static Color LinearToRgb(float value)
        {
            double w = 380.0 + Mathf.Clamp01(value) * 400.0;
            double r = 0, g = 0, b = 0;
            if (w < 440) { r = -(w - 440) / 60; b = 1; }
            else if (w < 490) { g = (w - 440) / 50; b = 1; }
            else if (w < 510) { g = 1; b = -(w - 510) / 20; }
            else if (w < 580) { r = (w - 510) / 70; g = 1; }
            else if (w < 645) { r = 1; g = -(w - 645) / 65; }
            else { r = 1; }
            double f = w < 420 ? 0.3 + 0.7 * (w - 380) / 40 : (w > 700 ? 0.3 + 0.7 * (780 - w) / 80 : 1.0);
            return new Color((float)(r * f), (float)(g * f), (float)(b * f), 1f);
        }
    }
}
