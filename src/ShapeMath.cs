/*
 * Computes the output shapes of tensor operations from input shapes alone, never touching element
 * data, and throws ArgumentException naming the offending shapes when they are incompatible.
 * Matmul reuses Broadcast for its leading batch dimensions. The convolution and pooling methods
 * share SpatialOut for each spatial axis, while the transposed convolutions share TransposedOut.
 * The class holds no state, so calls are independent and may come in any order.
 */
using System;
using System.Collections.Generic;

namespace Axiom.Core;

/// <summary>Pure shape arithmetic for tensor operations.</summary>
internal static class ShapeMath {
    /// <summary>
    /// Aligns shapes from their trailing end and treats a missing leading dim as 1; for example,
    /// [3,1,5] with [4,5] gives 5 vs 5, then 1 vs 4, then 3 vs missing, producing [3,4,5].
    /// </summary>
    internal static long[] Broadcast(long[] left, long[] right) {
        int rank = Math.Max(left.Length, right.Length);
        var result = new long[rank];
        for (int k = 1; k <= rank; k++) {
            long a = k <= left.Length ? left[left.Length - k] : 1;
            long b = k <= right.Length ? right[right.Length - k] : 1;
            if (a != b && a != 1 && b != 1)
                throw new ArgumentException($"Shapes [{Join(left)}] and [{Join(right)}] are not broadcast-compatible.");
            // Picking b whenever a is 1 lets a 1 pair with any extent, including 0, so [1] with
            // [0] yields [0].
            result[rank - k] = a == 1 ? b : a;
        }
        return result;
    }

    /// <summary>
    /// A 1-D left operand becomes a row [1,k] and a 1-D right operand becomes a column [k,1], and
    /// that added axis is dropped again from the result; for example, [2,3,4] times [4] gives m=3,
    /// k=4, batch [2] and result [2,3].
    /// </summary>
    internal static long[] Matmul(long[] left, long[] right) {
        if (left.Length == 0 || right.Length == 0)
            throw new ArgumentException("matmul operands must be at least 1-D.");
        // Two vectors contract to a scalar, represented by the empty shape.
        if (left.Length == 1 && right.Length == 1) {
            RequireContraction(left[0], right[0], left, right);
            return Array.Empty<long>();
        }

        long[] a = left.Length == 1 ? new[] { 1L, left[0] } : left;
        long[] b = right.Length == 1 ? new[] { right[0], 1L } : right;
        long m = a[^2], k = a[^1], n = b[^1];
        RequireContraction(k, b[^2], left, right);

        // Everything before the last two dims is a batch dim and is broadcast; for promoted
        // vectors that slice is empty.
        var result = new List<long>(Broadcast(a[..^2], b[..^2]));
        if (left.Length != 1) result.Add(m);
        if (right.Length != 1) result.Add(n);
        return result.ToArray();
    }

    /// <summary>
    /// Negative dims count from the end; for shape [2,3,4] with dims {-1}, the result is [2,3], or
    /// [2,3,1] with keepdim. An empty dims span yields a rank-0 shape whatever keepdim is.
    /// </summary>
    internal static long[] Reduce(long[] shape, ReadOnlySpan<long> dims, bool keepdim) {
        if (dims.IsEmpty) return Array.Empty<long>();
        int rank = shape.Length;
        var reduce = new bool[rank];
        foreach (long dim in dims) {
            // Normalizes only once, so a dim of -rank-1 stays negative and is rejected below.
            long normalized = dim < 0 ? dim + rank : dim;
            if (normalized < 0 || normalized >= rank)
                throw new ArgumentException($"Reduction dim {dim} is out of range for rank {rank}.");
            // Duplicates are detected after normalization, so -1 and rank-1 count as the same dim.
            if (reduce[normalized]) throw new ArgumentException($"Reduction dim {dim} is specified more than once.");
            reduce[normalized] = true;
        }
        var result = new List<long>(rank);
        for (int d = 0; d < rank; d++) {
            if (!reduce[d]) result.Add(shape[d]);
            else if (keepdim) result.Add(1);
        }
        return result.ToArray();
    }

    /// <summary>
    /// At most one target entry may be -1, and it is filled so the element counts match; for
    /// example, [2,6] into [3,-1] gives known=3, count=12 and result [3,4].
    /// </summary>
    internal static long[] Reshape(long[] shape, long[] target) {
        long known = 1;
        int inferred = -1;
        for (int d = 0; d < target.Length; d++) {
            if (target[d] == -1) {
                if (inferred >= 0) throw new ArgumentException("At most one reshape dimension may be inferred with -1.");
                inferred = d;
            }
            else {
                if (target[d] < 0) throw new ArgumentException($"Reshape dimension {target[d]} is invalid.");
                known *= target[d];
            }
        }
        long count = 1;
        foreach (long dim in shape) count *= dim;
        // The clone keeps the caller's target array unchanged when the inferred entry is written.
        var result = (long[])target.Clone();
        if (inferred >= 0) {
            // A zero-sized known extent would make the division undefined, so inference is refused
            // in that case.
            if (known == 0 || count % known != 0)
                throw new ArgumentException($"Cannot reshape a tensor of {count} elements into [{Join(target)}].");
            result[inferred] = count / known;
        }
        else if (known != count) {
            throw new ArgumentException($"Cannot reshape a tensor of {count} elements into [{Join(target)}].");
        }
        return result;
    }

    /// <summary>
    /// Input is [N,C,H,W] and weight is [outChannels, C/groups, kH, kW]; index 0 of the option
    /// arrays applies to height and index 1 to width.
    /// </summary>
    internal static long[] Conv2d(
        long[] input,
        long[] weight,
        long[] stride,
        long[] padding,
        long[] dilation,
        long groups)
    {
        if (input.Length != 4 || weight.Length != 4)
            throw new ArgumentException($"conv2d expects 4-D input and weight, got [{Join(input)}] and [{Join(weight)}].");
        // For example, input channels 6, weight [4,3,…] and groups 2 pass, because 4 % 2 == 0 and
        // 3 * 2 == 6.
        if (groups < 1 || weight[0] % groups != 0 || input[1] != weight[1] * groups) {
            throw new ArgumentException(
                $"conv2d channel/group mismatch for input [{Join(input)}], weight [{Join(weight)}], groups {groups}.");
        }
        long outHeight = SpatialOut(input[2], padding[0], dilation[0], weight[2], stride[0], false);
        long outWidth = SpatialOut(input[3], padding[1], dilation[1], weight[3], stride[1], false);
        return new[] { input[0], weight[0], outHeight, outWidth };
    }

    /// <summary>
    /// Pooling keeps batch and channel counts and only recomputes the two spatial axes, passing
    /// ceilMode through to SpatialOut.
    /// </summary>
    internal static long[] Pool2d(
        long[] input,
        long[] kernel,
        long[] stride,
        long[] padding,
        long[] dilation,
        bool ceilMode)
    {
        if (input.Length != 4)
            throw new ArgumentException("max_pool2d expects a 4-D input, got [" + Join(input) + "].");
        long outHeight = SpatialOut(input[2], padding[0], dilation[0], kernel[0], stride[0], ceilMode);
        long outWidth = SpatialOut(input[3], padding[1], dilation[1], kernel[1], stride[1], ceilMode);
        return new[] { input[0], input[1], outHeight, outWidth };
    }

    /// <summary>
    /// Applies the Conv2d channel and group rules to a single spatial axis.
    /// </summary>
    internal static long[] Conv1d(
        long[] input,
        long[] weight,
        long[] stride,
        long[] padding,
        long[] dilation,
        long groups)
    {
        if (input.Length != 3 || weight.Length != 3)
            throw new ArgumentException($"conv1d expects 3-D input and weight, got [{Join(input)}] and [{Join(weight)}].");
        if (groups < 1 || weight[0] % groups != 0 || input[1] != weight[1] * groups) {
            throw new ArgumentException(
                $"conv1d channel/group mismatch for input [{Join(input)}], weight [{Join(weight)}], groups {groups}.");
        }
        long outLength = SpatialOut(input[2], padding[0], dilation[0], weight[2], stride[0], false);
        return new[] { input[0], weight[0], outLength };
    }

    /// <summary>
    /// The weight here is [inChannels, outChannels/groups, kH, kW], so the input channel count must
    /// equal weight[0] and the output channel count is weight[1] * groups.
    /// </summary>
    internal static long[] ConvTranspose2d(
        long[] input,
        long[] weight,
        long[] stride,
        long[] padding,
        long[] outputPadding,
        long[] dilation,
        long groups)
    {
        if (input.Length != 4 || weight.Length != 4)
            throw new ArgumentException(
                $"conv_transpose2d expects 4-D input and weight, got [{Join(input)}] and [{Join(weight)}].");
        if (groups < 1 || input[1] != weight[0] || weight[0] % groups != 0) {
            throw new ArgumentException(
                $"conv_transpose2d channel/group mismatch for input [{Join(input)}], weight [{Join(weight)}], groups {groups}.");
        }
        long outHeight = TransposedOut(input[2], padding[0], dilation[0], weight[2], stride[0], outputPadding[0]);
        long outWidth = TransposedOut(input[3], padding[1], dilation[1], weight[3], stride[1], outputPadding[1]);
        return new[] { input[0], weight[1] * groups, outHeight, outWidth };
    }

    internal static long[] ConvTranspose1d(
        long[] input,
        long[] weight,
        long[] stride,
        long[] padding,
        long[] outputPadding,
        long[] dilation,
        long groups)
    {
        if (input.Length != 3 || weight.Length != 3)
            throw new ArgumentException(
                $"conv_transpose1d expects 3-D input and weight, got [{Join(input)}] and [{Join(weight)}].");
        if (groups < 1 || input[1] != weight[0] || weight[0] % groups != 0) {
            throw new ArgumentException(
                $"conv_transpose1d channel/group mismatch for input [{Join(input)}], weight [{Join(weight)}], groups {groups}.");
        }
        long outLength = TransposedOut(input[2], padding[0], dilation[0], weight[2], stride[0], outputPadding[0]);
        return new[] { input[0], weight[1] * groups, outLength };
    }

    /// <summary>
    /// The output spatial size is taken directly from outputSize; the input's spatial extents are
    /// not checked against it.
    /// </summary>
    internal static long[] AdaptivePool2d(long[] input, long[] outputSize) {
        if (input.Length != 4)
            throw new ArgumentException("adaptive pool expects a 4-D input, got [" + Join(input) + "].");
        if (outputSize[0] < 1 || outputSize[1] < 1)
            throw new ArgumentException("adaptive pool output size [" + Join(outputSize) + "] must be positive on both axes.");
        return new[] { input[0], input[1], outputSize[0], outputSize[1] };
    }

    private static long TransposedOut(
        long input,
        long pad,
        long dilation,
        long kernel,
        long stride,
        long outputPadding)
    {
        if (stride < 1 || kernel < 1 || dilation < 1 || pad < 0 || outputPadding < 0)
            throw new ArgumentException("conv-transpose options must be positive with non-negative padding and output padding.");
        // Output padding is rejected only when it is not smaller than either stride or dilation;
        // being smaller than one of them is enough to pass.
        if (outputPadding >= stride && outputPadding >= dilation) {
            throw new ArgumentException(
                $"conv-transpose output padding {outputPadding} must be smaller than stride {stride} or dilation {dilation}.");
        }
        // For example, input 4, stride 2, pad 1, dilation 1, kernel 3 and output padding 1 give
        // 3*2 - 2 + 2 + 1 + 1 = 8.
        long output = (input - 1) * stride - 2 * pad + dilation * (kernel - 1) + outputPadding + 1;
        if (output < 1)
            throw new ArgumentException(
                $"conv-transpose configuration collapses spatial axis of size {input} to a non-positive output.");
        return output;
    }

    private static long SpatialOut(
        long input,
        long pad,
        long dilation,
        long kernel,
        long stride,
        bool ceil)
    {
        if (stride < 1 || kernel < 1 || dilation < 1 || pad < 0)
            throw new ArgumentException("conv/pool options must be positive with non-negative padding.");
        // span is the padded extent minus the dilated kernel reach; for example, input 5, kernel
        // 3, pad 0, dilation 1 and stride 2 give span 2 and output 2/2+1 = 2.
        long span = input + 2 * pad - dilation * (kernel - 1) - 1;
        long output = (ceil ? (span + stride - 1) / stride : span / stride) + 1;
        // In ceil mode the last window must start inside the input or the left padding; for
        // example, input 5, kernel 2, stride 2 and pad 1 first give 4, but 3*2 >= 6, so the result
        // drops to 3.
        if (ceil && (output - 1) * stride >= input + pad) output--;
        // The span check is needed because integer division truncates toward zero, so a span of -1
        // with stride 2 would otherwise yield output 1.
        if (span < 0 || output < 1) {
            throw new ArgumentException(
                $"conv/pool window collapses spatial axis of size {input} to a non-positive output.");
        }
        return output;
    }

    /// <summary>
    /// Both full shapes are passed only so the error message can show them.
    /// </summary>
    private static void RequireContraction(long left, long right, long[] leftShape, long[] rightShape) {
        if (left != right)
            throw new ArgumentException(
                $"matmul contracted dimensions do not match for shapes [{Join(leftShape)}] and [{Join(rightShape)}].");
    }

    /// <summary>
    /// Formats a shape as comma-separated extents for error messages.
    /// </summary>
    private static string Join(long[] shape) => string.Join(", ", shape);
}
