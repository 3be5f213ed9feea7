/*
 * Extension methods that compare floats with a tolerance, 1e-6 by default: values closer than
 * epsilon count as equal, and strict comparisons need a gap wider than epsilon.
 */
using UnityEngine;

public static class FloatComparer
{
    public static bool IsApproximatelyEquals(this float a, float b, float epsilon = 1E-06f) => Mathf.Abs(a - b) < epsilon;

    public static bool IsLessThan(this float a, float b, float epsilon = 1E-06f) => a < b - epsilon;

    public static bool IsGreaterThan(this float a, float b, float epsilon = 1E-06f) => a > b + epsilon;

    public static bool IsLessThanOrEqual(this float a, float b, float epsilon = 1E-06f) => (a < b + epsilon || IsApproximatelyEquals(a, b, epsilon));

    public static bool IsGreaterThanOrEqual(this float a, float b, float epsilon = 1E-06f) => (a > b - epsilon || IsApproximatelyEquals(a, b, epsilon));
}
