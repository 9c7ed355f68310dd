/*
 * Assertion helpers shared by the core tests. F32 builds a Float32 tensor from doubles and a
 * shape, and Values compares a tensor's shape exactly and each element within a tolerance.
 */
namespace Axiom.Core.Tests;

internal static class Check
{
    /// <summary>Asserts a tensor's shape and its values, each within a tolerance.</summary>
    internal static void Values(long[] shape, double[] expected, Tensor actual, double tolerance = 1e-4)
    {
        Assert.Equal(shape, actual.Shape);
        double[] values = actual.ToArray();
        // The lengths are compared before the loop, so indexing never runs past either array.
        Assert.Equal(expected.Length, values.Length);
        for (int i = 0; i < expected.Length; i++)
        {
            Assert.True(Math.Abs(expected[i] - values[i]) <= tolerance, $"element {i}: expected {expected[i]}, got {values[i]}");
        }
    }

    internal static Tensor F32(double[] data, params long[] shape) => Tensor.FromArray(data, shape, Dtype.Float32);
}
