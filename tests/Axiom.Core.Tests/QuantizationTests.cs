/*
 * Exercises symmetric Int8 quantization per tensor, per channel and per token, Int4 per-group
 * packing, activation scales and a quantized matmul. It also covers the calibration observer and
 * fake quantization used during training. Inputs are picked so the scales come out round (2.54 /
 * 127 = 0.02) and the integer codes can be checked exactly. The rejection tests record which
 * inputs and scheme combinations are refused, and whether that happens when the scheme is built or
 * when it is used.
 */
using static Axiom.Core.Tests.Check;

namespace Axiom.Core.Tests;

public class QuantizationTests
{
    [Fact]
    public void QuantizesPerTensorPerChannelAndPerToken()
    {
        // max|x| 2.54 over 127 gives a scale of 0.02.
        using Tensor weight = F32([-1, 0.5, 2.54, 0], 2, 2);
        using QuantizedTensor perTensor = QuantizedTensor.Quantize(weight, QuantScheme.Int8PerTensor);
        using Tensor restored = perTensor.Dequantize();
        Assert.Equal(Dtype.Int8, perTensor.Values.Dtype);
        // Each code is value / scale, rounded: −1 / 0.02 = −50, 0.5 / 0.02 = 25, and the maximum
        // 2.54 maps to the top code 127.
        Assert.Equal([(sbyte)-50, (sbyte)25, (sbyte)127, (sbyte)0], perTensor.Values.ToArray<sbyte>());
        Values([1, 1], [0.02], perTensor.Scales, 1e-7);
        // The scheme is symmetric, so the zero point is 0.
        Values([1, 1], [0], perTensor.ZeroPoints);
        Values([2, 2], [-1, 0.5, 2.54, 0], restored, 1e-6);

        using Tensor rows = F32([2.54, -1, 0.127, -0.1], 2, 2);
        using QuantizedTensor perChannel = QuantizedTensor.Quantize(rows, QuantScheme.Int8PerChannel(0));
        using Tensor restoredRows = perChannel.Dequantize();
        // Axis 0 gives each row its own scale. Row 0's maximum 2.54 gives 0.02, and row 1's
        // maximum 0.127 gives 0.001, so −0.1 becomes −100.
        Assert.Equal([(sbyte)127, (sbyte)-50, (sbyte)127, (sbyte)-100], perChannel.Values.ToArray<sbyte>());
        Values([2, 1], [0.02, 0.001], perChannel.Scales, 1e-7);
        Values([2, 2], [2.54, -1, 0.127, -0.1], restoredRows, 1e-6);

        using Tensor tokens = F32([1, -4, 0.5, 0.25], 2, 2);
        using QuantizedTensor perToken = QuantizedTensor.Quantize(tokens, QuantScheme.Int8PerToken);
        // Per-token scales come from each row's absolute maximum, 4 and 0.5, divided by 127.
        Values([2, 1], [4 / 127.0, 0.5 / 127.0], perToken.Scales, 1e-7);
        // 1 / (4 / 127) = 31.75 rounds to 32, and 0.25 / (0.5 / 127) = 63.5 rounds to 64.
        Assert.Equal([(sbyte)32, (sbyte)-127, (sbyte)127, (sbyte)64], perToken.Values.ToArray<sbyte>());
    }

    [Fact]
    public void Int4PerGroupPacksTwoNibblesPerByte()
    {
        // Groups of two fan-in rows; each group and column gets its own scale.
        using Tensor weight = F32([7, -7, 3, 1, 1, 2, -1, 0], 4, 2);
        using QuantizedTensor grouped = QuantizedTensor.Quantize(weight, QuantScheme.Int4PerGroup(1, 2));
        using Tensor restored = grouped.Dequantize();
        // Values are stored as unsigned bytes that hold two 4-bit codes each, so four rows pack
        // into two.
        Assert.Equal(Dtype.UInt8, grouped.Values.Dtype);
        Assert.Equal([2L, 2L], grouped.Values.Shape);
        // byte = (q1 + 8) * 16 + (q0 + 8) for each pair of rows.
        Assert.Equal([(byte)191, (byte)145, (byte)31, (byte)143], grouped.Values.ToArray<byte>());
        // Group 0 is rows 0–1; its column maxima 7 and 7 give scale 1. Group 1 is rows 2–3; its
        // maxima 1 and 2 give 1/7 and 2/7 on the ±7 grid. Tracing the first byte: codes 7 (row 0)
        // and 3 (row 1) pack as (3 + 8) · 16 + (7 + 8) = 191.
        Values([2, 1, 2], [1, 1, 1 / 7.0, 2 / 7.0], grouped.Scales, 1e-6);
        // Every weight lies on its group's grid, so dequantizing returns it within 1e-5.
        Values([4, 2], [7, -7, 3, 1, 1, 2, -1, 0], restored, 1e-5);
    }

    [Fact]
    public void ActivationQuantizationAndQuantizedMatmul()
    {
        using Tensor activation = F32([-2.54, 1], 1, 2);
        using Tensor scale = QuantizedTensor.ActivationScale(activation, QuantScheme.Int8PerTensor);
        using Tensor quantized = QuantizedTensor.QuantizeActivation(activation, scale, QuantScheme.Int8PerTensor);
        // The per-tensor activation scale is the absolute maximum over 127.
        Values([1, 1], [0.02], scale, 1e-7);
        // −2.54 reaches the bottom code −127, and 1 / 0.02 = 50.
        Assert.Equal([(sbyte)-127, (sbyte)50], quantized.ToArray<sbyte>());

        // (1 * 3 + 2 * 4) * 0.25 * 0.5
        using Tensor activationValues = Tensor.FromArray<sbyte>([1, 2], [1, 2]);
        using Tensor activationScale = F32([0.5], 1, 1);
        using Tensor weightValues = Tensor.FromArray<sbyte>([3, 4], [2, 1]);
        using Tensor weightScale = F32([0.25], 1, 1);
        using Tensor weightZero = Tensor.Zeros([1, 1], Dtype.Int8);
        using Tensor product = QuantizedTensor.QuantizedMatmul(activationValues, activationScale, weightValues, weightScale, weightZero);
        // The integer dot product 3 + 8 = 11 times 0.125 gives 1.375; the zero weight zero point
        // adds nothing.
        Values([1, 1], [1.375], product);
    }

    [Fact]
    public void SchemesCompareByLayout()
    {
        // Schemes compare by value. The same kind, axis and group size are equal and hash alike,
        // even when built by separate calls.
        Assert.Equal(QuantScheme.Int8PerTensor, QuantScheme.Int8PerTensor);
        Assert.Equal(QuantScheme.Int8PerChannel(1), QuantScheme.Int8PerChannel(1));
        Assert.Equal(QuantScheme.Int8PerChannel(1).GetHashCode(), QuantScheme.Int8PerChannel(1).GetHashCode());
        Assert.NotEqual(QuantScheme.Int8PerChannel(0), QuantScheme.Int8PerChannel(1));
        Assert.NotEqual(QuantScheme.Int4PerGroup(1, 32), QuantScheme.Int4PerGroup(1, 64));
        Assert.True(QuantScheme.Int8PerTensor != QuantScheme.Int8PerToken);
        // Int8 tops out at 127 and Int4 bottoms out at −7, which matches the ±127 and ±7 codes
        // seen above.
        Assert.Equal(127, QuantScheme.Int8PerToken.QMax);
        Assert.Equal(-7, QuantScheme.Int4PerGroup(1, 2).QMin);
    }

    [Fact]
    public void QuantizationRejectsWhatItCannotRepresent()
    {
        using Tensor ints = Tensor.FromArray<int>([1, 2], [1, 2]);
        using Tensor weight = F32([1, 2, 3, 4, 5, 6], 6, 1);
        // Only floating-point tensors are quantized.
        Assert.Throws<ArgumentException>(() => QuantizedTensor.Quantize(ints, QuantScheme.Int8PerTensor));
        // Axis 2 doesn't exist on a 2-D weight.
        Assert.Throws<ArgumentException>(() => QuantizedTensor.Quantize(weight, QuantScheme.Int8PerChannel(2)));
        // A group size of 3 fails as soon as the scheme is built.
        Assert.Throws<ArgumentOutOfRangeException>(() => QuantScheme.Int4PerGroup(1, 3));
        // A group size of 4 is accepted by the scheme but refused for this 6×1 weight.
        Assert.Throws<ArgumentException>(() => QuantizedTensor.Quantize(weight, QuantScheme.Int4PerGroup(1, 4)));
        // Activation scales refuse a per-channel scheme.
        Assert.Throws<ArgumentException>(() => QuantizedTensor.ActivationScale(weight, QuantScheme.Int8PerChannel(0)));
    }

    [Fact]
    public void ObserverFreezesTheRunningAbsMax()
    {
        // The observer keeps a running absolute maximum across calls, and the two inputs here have
        // different shapes.
        var observer = new ActivationObserver(QuantScheme.Int8PerTensor);
        using Tensor first = F32([-2.54, 1], 1, 2);
        using Tensor second = F32([1, 0.5, -0.5], 3);
        observer.Observe(first);
        observer.Observe(second);
        using Tensor scale = observer.FreezeScale();
        // 2.54 from the first input outlasts the second input's maximum of 1.
        Assert.Equal(2.54, observer.AbsMax, 5);
        Assert.Equal(Dtype.Float32, scale.Dtype);
        // The frozen scale is a one-element Float32 tensor holding 2.54 / 127.
        Values([1], [0.02], scale, 1e-7);
    }

    [Fact]
    public void ObserverRejectsMisuse()
    {
        var observer = new ActivationObserver(QuantScheme.Int8PerTensor);
        using Tensor ints = Tensor.FromArray<int>([1], [1]);
        // The observer accepts a per-tensor scheme but rejects a per-token one at construction.
        Assert.Throws<ArgumentException>(() => new ActivationObserver(QuantScheme.Int8PerToken));
        // Freezing before any observation throws.
        Assert.Throws<InvalidOperationException>(() => observer.FreezeScale());
        Assert.Throws<ArgumentException>(() => observer.Observe(ints));
    }

    [Fact]
    public void FakeQuantRoundTripsThroughTheGrid()
    {
        using Tensor weight = F32([2.54, -1, 0.011], 3);
        weight.RequiresGrad = true;
        using Tensor simulated = FakeQuant.Weight(weight, QuantScheme.Int8PerTensor);
        // Fake quantization rounds onto the grid and scales back: 0.011 / 0.02 = 0.55 rounds to 1,
        // which gives 0.02.
        Values([3], [2.54, -1, 0.02], simulated, 1e-6);

        // The rounding is straight-through, so every in-range element passes its gradient.
        using Tensor total = simulated.Sum();
        total.Backward();
        using Tensor grad = weight.Grad();
        Values([3], [1, 1, 1], grad);

        using Tensor tokens = F32([1, -4, 0.5, 0.26], 2, 2);
        using Tensor activation = FakeQuant.Activation(tokens, QuantScheme.Int8PerToken);
        // Row 0 keeps the per-token codes 32 and −127 on scale 4/127. On row 1's scale of 0.5/127,
        // 0.26 becomes 66.04 codes and rounds to 66.
        Values([2, 2], [32 * 4 / 127.0, -4, 0.5, 66 * 0.5 / 127.0], activation, 1e-6);
        // Activations refuse a per-channel scheme here as well.
        Assert.Throws<ArgumentException>(() => FakeQuant.Activation(tokens, QuantScheme.Int8PerChannel(0)));
    }
}
