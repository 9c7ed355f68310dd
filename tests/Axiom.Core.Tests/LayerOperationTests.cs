/*
 * Checks convolution, transposed convolution, pooling, scaled dot-product attention and CTC loss
 * against results small enough to work out by hand. It also checks the argument validation that
 * rejects geometry these layers cannot produce. Each case builds tiny tensors, calls one operation
 * and compares the result's shape and elements with the expected values. Every tensor is disposed
 * through a using declaration.
 */
using static Axiom.Core.Tests.Check;

namespace Axiom.Core.Tests;

public class LayerOperationTests
{
    /// <summary>
    /// Builds a Float32 tensor holding 1, 2, …, count in row-major order, so count must equal the
    /// product of the shape; Counting(9, 1, 1, 3, 3) is a 3×3 image of 1 to 9.
    /// </summary>
    private static Tensor Counting(int count, params long[] shape)
        => F32(Enumerable.Range(1, count).Select(i => (double)i).ToArray(), shape);

    [Fact]
    public void ConvolutionsOnASmallInput()
    {
        using Tensor signal = F32([1, 2, 3, 4], 1, 1, 4);
        using Tensor pair = F32([1, 1], 1, 1, 2);
        using Tensor bias = F32([1], 1);
        using Tensor conv1d = signal.Conv1d(pair, bias);
        // A valid 1-D convolution gives 4 − 2 + 1 = 3 outputs. Each output sums two neighbours and
        // adds the bias: 1 + 2 + 1 = 4, 2 + 3 + 1 = 6, 3 + 4 + 1 = 8.
        Values([1, 1, 3], [4, 6, 8], conv1d);

        using Tensor image = Counting(9, 1, 1, 3, 3);
        using Tensor ones = F32([1, 1, 1, 1], 1, 1, 2, 2);
        using Tensor conv2d = image.Conv2d(ones);
        // Each output sums one 2×2 window of the values 1 to 9; the top-left window gives 1 + 2 +
        // 4 + 5 = 12.
        Values([1, 1, 2, 2], [12, 16, 24, 28], conv2d);

        using Tensor twoChannels = Counting(8, 1, 2, 2, 2);
        using Tensor perChannel = F32([1, 2], 2, 1, 1, 1);
        using Tensor grouped = twoChannels.Conv2d(perChannel, groups: 2);
        // With as many groups as channels, each channel meets only its own one-element filter, so
        // channel 0 is copied and channel 1 (5 to 8) is doubled.
        Values([1, 2, 2, 2], [1, 2, 3, 4, 10, 12, 14, 16], grouped);

        using Tensor short1d = F32([1, 2], 1, 1, 2);
        using Tensor upsampled = short1d.ConvTranspose1d(pair, stride: [2]);
        // Stride 2 places each input's copy of the kernel two positions apart, which gives (2 − 1)
        // · 2 + 2 = 4 outputs with no overlap.
        Values([1, 1, 4], [1, 1, 2, 2], upsampled);
        // Output padding below the dilation is accepted even when it reaches the stride.
        using Tensor dilated = short1d.ConvTranspose1d(pair, dilation: [2], outputPadding: [1]);
        // Dilation 2 puts the kernel taps at offsets 0 and 2, so input 1 lands at positions 0 and
        // 2 and input 2 at positions 1 and 3. The output padding adds the trailing zero, for a
        // length of 5.
        Values([1, 1, 5], [1, 2, 1, 2, 0], dilated);

        using Tensor pixel = F32([3], 1, 1, 1, 1);
        using Tensor kernel = F32([1, 2, 3, 4], 1, 1, 2, 2);
        using Tensor transposed = pixel.ConvTranspose2d(kernel);
        // A single input pixel scatters the whole kernel, scaled by 3.
        Values([1, 1, 2, 2], [3, 6, 9, 12], transposed);
    }

    [Fact]
    public void PoolingOnASmallInput()
    {
        using Tensor image = Counting(16, 1, 1, 4, 4);
        using Tensor max = image.MaxPool2d([2]);
        using Tensor average = image.AvgPool2d([2]);
        using Tensor adaptiveAverage = image.AdaptiveAvgPool2d([1]);
        using Tensor adaptiveMax = image.AdaptiveMaxPool2d([2, 2]);
        // The stride defaults to the kernel size here, so the 2×2 windows don't overlap and each
        // maximum is the window's bottom-right value.
        Values([1, 1, 2, 2], [6, 8, 14, 16], max);
        // These are the averages of the same windows, for example (1 + 2 + 5 + 6) / 4 = 3.5.
        Values([1, 1, 2, 2], [3.5, 5.5, 11.5, 13.5], average);
        // A 1×1 adaptive output is the mean of 1 to 16.
        Values([1, 1, 1, 1], [8.5], adaptiveAverage);
        // An adaptive 2×2 output over a 4×4 input uses the same windows as the fixed 2×2 pool.
        Values([1, 1, 2, 2], [6, 8, 14, 16], adaptiveMax);

        // Ceil mode counts the partial last window; with padding, a window that would start in
        // the right padding is dropped.
        using Tensor odd = Counting(25, 1, 1, 5, 5);
        using Tensor ceil = odd.MaxPool2d([2], ceilMode: true);
        using Tensor padded = odd.MaxPool2d([2], padding: [1], ceilMode: true);
        // Without ceil mode, 5 rows give 2 windows; the partial window at row 4 adds a third, so
        // the last row of outputs is 22, 24, 25.
        Values([1, 1, 3, 3], [7, 9, 10, 17, 19, 20, 22, 24, 25], ceil);
        // Padding 1 shifts the windows to rows −1..0, 1..2 and 3..4, so each maximum is the
        // element at an even row and even column (1, 3, 5, 11, …). A fourth window would start at
        // row 5, inside the padding, so the output stays 3×3.
        Values([1, 1, 3, 3], [1, 3, 5, 11, 13, 15, 21, 23, 25], padded);
    }

    [Fact]
    public void ConvolutionAndPoolingRejectBadGeometry()
    {
        using Tensor threeChannels = F32(new double[48], 1, 3, 4, 4);
        using Tensor weight = F32(new double[18], 2, 1, 3, 3);
        using Tensor small = F32(new double[4], 1, 1, 2, 2);
        using Tensor single = F32(new double[9], 1, 1, 3, 3);
        // Three input channels cannot be split into two groups.
        Assert.Throws<ArgumentException>(() => threeChannels.Conv2d(weight, groups: 2));
        // A 3×3 kernel does not fit a 2×2 input without padding.
        Assert.Throws<ArgumentException>(() => small.Conv2d(single));
        // A pooling window larger than the input is refused the same way.
        Assert.Throws<ArgumentException>(() => small.MaxPool2d([3]));
        // With stride and dilation both at their default of 1, an output padding of 1 is below
        // neither, so it is rejected.
        Assert.Throws<ArgumentException>(() => small.ConvTranspose2d(single, outputPadding: [1]));
        // Three stride values don't match a 2-D convolution.
        Assert.Throws<ArgumentException>(() => single.Conv2d(single, stride: [1, 1, 1]));
    }

    [Fact]
    public void ScaledDotProductAttention()
    {
        using Tensor query = Tensor.FromArray([1.0, 0, 0, 1], [2, 2], Dtype.Float64);
        using Tensor value = Tensor.FromArray([1.0, 2, 3, 4], [2, 2], Dtype.Float64);
        using Tensor mask = Tensor.FromArray<bool>([true, false, true, true], [2, 2]);

        using Tensor scaled = query.ScaledDotProductAttention(query, value, scale: Math.Log(3));
        // The key is the identity query, so the scores are ln 3 on the diagonal and 0 elsewhere.
        // Softmax turns a row into 3/4 and 1/4, which gives 0.75 · [1, 2] + 0.25 · [3, 4] = [1.5,
        // 2.5] for row 0.
        Values([2, 2], [1.5, 2.5, 2.5, 3.5], scaled);

        // Without an explicit scale the scores are divided by √2, the square root of the feature
        // size, so the diagonal weight is e^(1/√2) / (e^(1/√2) + 1).
        double weight = Math.Exp(1 / Math.Sqrt(2)) / (Math.Exp(1 / Math.Sqrt(2)) + 1);
        using Tensor unscaled = query.ScaledDotProductAttention(query, value);
        Values([2, 2], [1 + 2 * (1 - weight), 2 + 2 * (1 - weight), 1 + 2 * weight, 2 + 2 * weight], unscaled);

        using Tensor masked = query.ScaledDotProductAttention(query, value, mask, Math.Log(3));
        // The mask is true where a query may attend. Row 0 sees only key 0 and returns value row
        // [1, 2], while row 1 is unmasked and matches the scaled result.
        Values([2, 2], [1, 2, 2.5, 3.5], masked);
    }

    [Fact]
    public void CtcLossWithArrayAndTensorLengths()
    {
        // Two frames, blank and one label; the paths (1,1), (1,b) and (b,1) sum to 0.88.
        using Tensor logProbs = F32([Math.Log(0.4), Math.Log(0.6), Math.Log(0.3), Math.Log(0.7)], 2, 1, 2);
        using Tensor targets = Tensor.FromArray<long>([1], [1, 1]);
        using Tensor inputLengths = Tensor.FromArray<long>([2], [1]);
        using Tensor targetLengths = Tensor.FromArray<long>([1], [1]);

        using Tensor fromArrays = logProbs.CtcLoss(targets, [2L], [1L]);
        using Tensor fromTensors = logProbs.CtcLoss(targets, inputLengths, targetLengths);
        // The layout is (frames, batch, classes) with class 0 as the blank. The path products are
        // 0.6·0.7 + 0.6·0.3 + 0.4·0.7 = 0.88, and both overloads return a rank-0 loss of −ln 0.88.
        Values([], [-Math.Log(0.88)], fromArrays);
        Values([], [-Math.Log(0.88)], fromTensors);
    }
}
