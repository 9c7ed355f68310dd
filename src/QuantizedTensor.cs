namespace Axiom.Core;

using Axiom.Memory;

/// <summary>
/// A quantized integer tensor paired with the scale and zero point that recover its real values.
/// The quantized values are <see cref="Dtype.Int8"/>. A per-group scheme instead packs two four-bit
/// values per <see cref="Dtype.UInt8"/> byte. The scales keep the source's floating-point dtype, and
/// the zero points are <see cref="Dtype.Int8"/> zeros shaped like the scales.
/// </summary>
/// <remarks>
/// <para>The result owns its tensors and disposes all three. The source tensor is read within a
/// <see cref="NoGradScope"/>, so quantizing a parameter does not put the computation on the
/// autograd tape.</para>
/// </remarks>
public sealed class QuantizedTensor : IDisposable
{
    /// <summary>The smallest scale quantization uses, so an all-zero group never divides by zero.</summary>
    private const double ScaleFloor = 1e-12;

    /// <summary>Initializes a new <see cref="QuantizedTensor"/> wrapping values and scheme metadata.</summary>
    /// <param name="values">Quantized integer tensor.</param>
    /// <param name="scales">Scale tensor.</param>
    /// <param name="zeroPoints">Zero-point tensor.</param>
    /// <param name="scheme">Quantization scheme used to interpret the tensors.</param>
    public QuantizedTensor(Tensor values, Tensor scales, Tensor zeroPoints, QuantScheme scheme)
    {
        ArgumentNullException.ThrowIfNull(values);
        ArgumentNullException.ThrowIfNull(scales);
        ArgumentNullException.ThrowIfNull(zeroPoints);
        this.Values = values;
        this.Scales = scales;
        this.ZeroPoints = zeroPoints;
        this.Scheme = scheme;
    }

    /// <summary>Gets the quantized integer tensor.</summary>
    public Tensor Values { get; }

    /// <summary>Gets the per-tensor, per-channel, per-group, or per-token scale tensor.</summary>
    public Tensor Scales { get; }

    /// <summary>Gets the zero-point tensor, shaped like <see cref="Scales"/>.</summary>
    public Tensor ZeroPoints { get; }

    /// <summary>Gets the quantization scheme used to interpret the tensors.</summary>
    public QuantScheme Scheme { get; }

    /// <summary>
    /// Quantizes a floating-point tensor: <c>q = clamp(round(x / s))</c> with
    /// <c>s = max(|x|) / qmax</c> over the scheme's reduction dimensions, and <c>zp = 0</c>.
    /// </summary>
    /// <param name="source">Floating-point tensor to quantize. Not modified.</param>
    /// <param name="scheme">Quantization scheme describing bit-width, signedness, and granularity.</param>
    public static QuantizedTensor Quantize(Tensor source, QuantScheme scheme)
    {
        ArgumentNullException.ThrowIfNull(source);
        if (!source.Dtype.IsFloatingPoint)
        {
            throw new ArgumentException($"Quantization requires a floating-point tensor, got {source.Dtype}.", nameof(source));
        }

        // Both the no-grad scope and the detach keep every intermediate below off the autograd
        // tape, so quantizing a trainable parameter records nothing.
        using var _ = new NoGradScope();
        using Tensor detached = source.Detach();
        // ReduceDims has no per-group case, so grouped weights must branch off before it is
        // called. The grouped path reshapes the weight into groups instead.
        if (scheme.Granularity == QuantGranularity.PerGroup)
        {
            return QuantizeGrouped(detached, scheme);
        }

        long[] reduce = ReduceDims(source.Rank, scheme);
        using Tensor magnitude = detached.Abs();
        using Tensor maxAbs = magnitude.Amax(reduce, keepDim: true);
        using Tensor scaleRaw = maxAbs.Div(scheme.QMax);
        // Keep hands ownership to the returned object rather than the dispose scope. The floor
        // turns an all-zero slice's scale into 1e-12, so 0 / s stays 0. For example, with qmax 127
        // and max|x| 2.54, s = 0.02 and x = -1.0 quantizes to -50.
        Tensor scales = Keep(scaleRaw.ClampMin(ScaleFloor));

        // scales broadcast along their size-1 dimensions against the full-rank source
        using Tensor divided = detached.Div(scales);
        using Tensor rounded = divided.Round();
        using Tensor lower = rounded.ClampMin(scheme.QMin);
        using Tensor bounded = lower.ClampMax(scheme.QMax);
        // Values are clamped to [QMin, QMax] before the narrowing cast.
        Tensor values = Keep(bounded.Cast(Dtype.Int8));
        // Zero points are always zero here. They are shaped like the scales so that dequantization
        // broadcasts both the same way.
        Tensor zeroPoints = Keep(Tensor.Zeros([.. scales.Shape], Dtype.Int8, source.Device));
        return new QuantizedTensor(values, scales, zeroPoints, scheme);
    }

    /// <summary>
    /// Reconstructs a floating-point tensor from quantized values, scales, and zero points:
    /// <c>x ≈ (q - zp) * s</c>.
    /// </summary>
    /// <param name="values">Quantized integer tensor.</param>
    /// <param name="scales">Scale tensor.</param>
    /// <param name="zeroPoints">Zero-point tensor.</param>
    public static Tensor Dequantize(Tensor values, Tensor scales, Tensor zeroPoints)
    {
        ArgumentNullException.ThrowIfNull(values);
        ArgumentNullException.ThrowIfNull(scales);
        ArgumentNullException.ThrowIfNull(zeroPoints);

        // Values and zero points are cast to the scale dtype, so the subtraction and multiply run
        // in floating point. For example, q = -50, zp = 0 and s = 0.02 give -1.0.
        using Tensor promoted = values.Cast(scales.Dtype);
        using Tensor zeroCast = zeroPoints.Cast(scales.Dtype);
        using Tensor centred = promoted.Sub(zeroCast);
        return centred.Mul(scales);
    }

    /// <summary>Reconstructs a floating-point tensor from this quantized tensor.</summary>
    public Tensor Dequantize()
    {
        // Goes through the scheme overload so a per-group weight's packed bytes are unpacked
        // before scaling.
        return Dequantize(this.Values, this.Scales, this.ZeroPoints, this.Scheme);
    }

    /// <summary>
    /// Reconstructs a floating-point tensor from quantized values, scales, and zero points under a
    /// scheme that says how they were stored. A per-group weight unpacks its four-bit values first,
    /// so its quantized values carry half the original rows. Every other scheme runs directly.
    /// </summary>
    /// <param name="values">Quantized integer tensor.</param>
    /// <param name="scales">Scale tensor.</param>
    /// <param name="zeroPoints">Zero-point tensor.</param>
    /// <param name="scheme">Quantization scheme the tensors were produced under.</param>
    public static Tensor Dequantize(Tensor values, Tensor scales, Tensor zeroPoints, QuantScheme scheme)
    {
        ArgumentNullException.ThrowIfNull(values);
        ArgumentNullException.ThrowIfNull(scales);
        ArgumentNullException.ThrowIfNull(zeroPoints);

        return scheme.Granularity == QuantGranularity.PerGroup
            ? DequantizeGrouped(values, scales, zeroPoints)
            : Dequantize(values, scales, zeroPoints);
    }

    /// <summary>
    /// Computes the per-tensor or per-token scale an activation tensor quantizes under:
    /// <c>max(|x|) / qmax</c> over every dimension for per-tensor, or over the innermost one for per-token.
    /// </summary>
    /// <param name="source">Floating-point activation tensor. Not modified.</param>
    /// <param name="scheme">Per-tensor or per-token activation scheme.</param>
    public static Tensor ActivationScale(Tensor source, QuantScheme scheme)
    {
        ArgumentNullException.ThrowIfNull(source);
        // Rejects per-channel and per-group schemes, whose scales are not a single per-tensor or
        // per-token value.
        RequireActivationScheme(source, scheme);

        using var _ = new NoGradScope();
        using Tensor detached = source.Detach();
        using Tensor magnitude = detached.Abs();
        using Tensor maxAbs = magnitude.Amax(ReduceDims(source.Rank, scheme), keepDim: true);
        using Tensor scaleRaw = maxAbs.Div(scheme.QMax);
        // Uses the same floor as Quantize, so QuantizeActivation never divides by a zero scale.
        return scaleRaw.ClampMin(ScaleFloor);
    }

    /// <summary>
    /// Quantizes an activation tensor against a precomputed scale, broadcasting the scale along its
    /// size-one dimensions against the full-rank source exactly as <see cref="Quantize"/> does.
    /// </summary>
    /// <param name="source">Floating-point activation tensor. Not modified.</param>
    /// <param name="scales">Broadcast-compatible scale from <see cref="ActivationScale"/>.</param>
    /// <param name="scheme">Per-tensor or per-token activation scheme.</param>
    public static Tensor QuantizeActivation(Tensor source, Tensor scales, QuantScheme scheme)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(scales);
        RequireActivationScheme(source, scheme);

        using var _ = new NoGradScope();
        using Tensor detached = source.Detach();
        using Tensor divided = detached.Div(scales);
        using Tensor rounded = divided.Round();
        using Tensor lower = rounded.ClampMin(scheme.QMin);
        using Tensor bounded = lower.ClampMax(scheme.QMax);
        return bounded.Cast(Dtype.Int8);
    }

    /// <summary>
    /// Computes the scaled product of a quantized activation and a quantized weight:
    /// <c>(aValues &#183; (wValues - wZeroPoints)) * wScales * aScales</c>. The arithmetic runs in
    /// the weight scale's dtype. Wrap the call in <see cref="NoGradScope"/> to compute it without
    /// extending the autograd tape.
    /// </summary>
    /// <param name="activationValues">Quantized activation, in <see cref="Dtype.Int8"/>.</param>
    /// <param name="activationScales">Per-tensor or per-token activation scale.</param>
    /// <param name="weightValues">Quantized weight, in <see cref="Dtype.Int8"/>.</param>
    /// <param name="weightScales">Per-tensor or per-output-channel weight scale.</param>
    /// <param name="weightZeroPoints">Per-tensor or per-output-channel weight zero point.</param>
    public static Tensor QuantizedMatmul(
        Tensor activationValues,
        Tensor activationScales,
        Tensor weightValues,
        Tensor weightScales,
        Tensor weightZeroPoints)
    {
        ArgumentNullException.ThrowIfNull(activationValues);
        ArgumentNullException.ThrowIfNull(activationScales);
        ArgumentNullException.ThrowIfNull(weightValues);
        ArgumentNullException.ThrowIfNull(weightScales);
        ArgumentNullException.ThrowIfNull(weightZeroPoints);

        // Everything, including the multiply by the activation scale, runs in the weight scale's
        // dtype.
        Dtype compute = weightScales.Dtype;
        using Tensor activationCast = activationValues.Cast(compute);
        using Tensor weightCast = weightValues.Cast(compute);
        using Tensor weightZeroCast = weightZeroPoints.Cast(compute);
        using Tensor weightCorrection = weightCast.Sub(weightZeroCast);
        using Tensor product = activationCast.Matmul(weightCorrection);
        using Tensor weighted = product.Mul(weightScales);
        return weighted.Mul(activationScales);
    }

    /// <summary>Releases the values, scale, and zero point tensors.</summary>
    public void Dispose()
    {
        // The constructor takes ownership of all three tensors, so callers must not dispose them
        // separately.
        this.Values.Dispose();
        this.Scales.Dispose();
        this.ZeroPoints.Dispose();
    }

    /// <summary>
    /// Confirms a scheme and tensor pair for activation quantization, whose scale is always a single
    /// per-tensor or per-token value rather than a per-channel vector along one dimension.
    /// </summary>
    /// <param name="source">Activation tensor.</param>
    /// <param name="scheme">Proposed activation scheme.</param>
    private static void RequireActivationScheme(Tensor source, QuantScheme scheme)
    {
        if (!source.Dtype.IsFloatingPoint)
        {
            throw new ArgumentException($"Activation quantization requires a floating-point tensor, got {source.Dtype}.", nameof(source));
        }

        if (scheme.Granularity is not (QuantGranularity.PerTensor or QuantGranularity.PerToken))
        {
            throw new ArgumentException($"Activation quantization requires a per-tensor or per-token scheme, got {scheme.Granularity}.", nameof(scheme));
        }
    }

    /// <summary>
    /// Quantizes a rank-two <c>[fanIn, fanOut]</c> weight with one scale per fan-in group per output
    /// column. The fan-in splits into groups that are <see cref="QuantScheme.GroupSize"/> wide, and
    /// the scales come out <c>[fanIn / groupSize, 1, fanOut]</c>. The quantized values are packed two
    /// four-bit values per byte along the fan-in, so they carry half the original rows.
    /// </summary>
    /// <param name="detached">The weight, detached from the tape.</param>
    /// <param name="scheme">A symmetric scheme over a rank-two, fan-in-axis weight.</param>
    private static QuantizedTensor QuantizeGrouped(Tensor detached, QuantScheme scheme)
    {
        // Axis 1 keeps one scale per output column within each fan-in group.
        if (detached.Rank != 2 || scheme.Axis != 1)
        {
            throw new ArgumentException("Group-wise quantization is defined for a rank-two [fanIn, fanOut] weight kept along axis 1.", nameof(scheme));
        }

        long fanIn = detached.Shape[0];
        long fanOut = detached.Shape[1];
        if (fanIn % scheme.GroupSize != 0)
        {
            throw new ArgumentException($"Group size {scheme.GroupSize} does not divide the fan-in {fanIn}.", nameof(scheme));
        }

        // For example, a fanIn of 128 with a group size of 32 gives 4 groups, a grouped view of
        // [4, 32, fanOut] and scales of [4, 1, fanOut].
        long groups = fanIn / scheme.GroupSize;
        using Tensor grouped = detached.Reshape([groups, scheme.GroupSize, fanOut]);
        using Tensor magnitude = grouped.Abs();
        using Tensor maxAbs = magnitude.Amax([1], keepDim: true);
        using Tensor scaleRaw = maxAbs.Div(scheme.QMax);
        Tensor scales = Keep(scaleRaw.ClampMin(ScaleFloor));

        using Tensor divided = grouped.Div(scales);
        using Tensor rounded = divided.Round();
        using Tensor lower = rounded.ClampMin(scheme.QMin);
        using Tensor bounded = lower.ClampMax(scheme.QMax);
        using Tensor ungrouped = bounded.Reshape([fanIn, fanOut]);
        // Packing pairs consecutive fan-in rows, so values come out [fanIn / 2, fanOut] in UInt8.
        Tensor values = Keep(PackNibbles(ungrouped));
        Tensor zeroPoints = Keep(Tensor.Zeros([.. scales.Shape], Dtype.Int8, detached.Device));
        return new QuantizedTensor(values, scales, zeroPoints, scheme);
    }

    /// <summary>
    /// Unpacks a group-wise weight's nibbles and multiplies back through its group-wise scales,
    /// returning the rank-two real-valued weight the group-wise quantization stands for.
    /// </summary>
    /// <param name="values">Packed quantized values, in <see cref="Dtype.UInt8"/>.</param>
    /// <param name="scales">Group-wise scales, <c>[groups, 1, fanOut]</c>.</param>
    /// <param name="zeroPoints">Group-wise zero points, also <c>[groups, 1, fanOut]</c>.</param>
    private static Tensor DequantizeGrouped(Tensor values, Tensor scales, Tensor zeroPoints)
    {
        // The number of groups comes from the scales. The fan-in is recovered after unpacking,
        // because the packed values hold half the rows.
        long groups = scales.Shape[0];
        long fanOut = scales.Shape[2];
        using Tensor cast = values.Cast(scales.Dtype);
        using Tensor unpacked = UnpackNibbles(cast);
        long fanIn = unpacked.Shape[0];
        // For example, 64 packed rows unpack to 128, and with 4 groups each group is 32 rows wide.
        using Tensor grouped = unpacked.Reshape([groups, fanIn / groups, fanOut]);
        using Tensor zeroCast = zeroPoints.Cast(scales.Dtype);
        using Tensor recentred = grouped.Sub(zeroCast);
        using Tensor rescaled = recentred.Mul(scales);
        return rescaled.Reshape([fanIn, fanOut]);
    }

    /// <summary>
    /// Packs a quantized weight's two consecutive rows into one byte per output column, low nibble
    /// first: <c>byte = (q1 + 8) * 16 + (q0 + 8)</c>, where <c>q0</c> and <c>q1</c> are the even and
    /// odd rows. The arithmetic stays on the float tensors the quantizer already produced.
    /// </summary>
    /// <param name="flat">Rank-two quantized weight, with an even fanIn.</param>
    private static Tensor PackNibbles(Tensor flat)
    {
        // fanIn must be even for the [fanIn / 2, 2, fanOut] reshape.
        long fanIn = flat.Shape[0];
        long fanOut = flat.Shape[1];
        using Tensor offset = Tensor.Full([1], 8f, flat.Dtype, flat.Device);
        using Tensor sixteen = Tensor.Full([1], 16f, flat.Dtype, flat.Device);
        using Tensor shifted = flat.Add(offset);
        using Tensor paired = shifted.Reshape([fanIn / 2, 2, fanOut]);
        using Tensor low = paired.Select(1, 0);
        using Tensor high = paired.Select(1, 1);
        using Tensor weighted = high.Mul(sixteen);
        using Tensor packedByte = weighted.Add(low);
        // The float holds an exact integer in 0..255, so the cast loses nothing.
        return packedByte.Cast(Dtype.UInt8);
    }

    /// <summary>
    /// Unpacks a nibble-packed quantized weight back into its two rows per output column, low nibble
    /// first. The shift divides instead: <c>high = floor(byte / 16)</c> and
    /// <c>low = byte - high * 16 - 8</c>, which is exact because every byte is an integer value held
    /// in a float.
    /// </summary>
    /// <param name="packed">Packed quantized values, <c>[fanIn / 2, fanOut]</c>.</param>
    private static Tensor UnpackNibbles(Tensor packed)
    {
        long byteCount = packed.Shape[0];
        long fanOut = packed.Shape[1];
        using Tensor offset = Tensor.Full([1], 8f, packed.Dtype, packed.Device);
        using Tensor sixteen = Tensor.Full([1], 16f, packed.Dtype, packed.Device);
        // For example, 93 / 16 floors to 5. The remainder is 93 - 80 = 13, so low = 5 and high =
        // -3.
        using Tensor quotient = packed.Div(16f);
        using Tensor high = quotient.Floor();
        using Tensor scaledHigh = high.Mul(sixteen);
        using Tensor remainder = packed.Sub(scaledHigh);
        using Tensor low = remainder.Sub(offset);
        using Tensor shiftedHigh = high.Sub(offset);
        // Stacking on dim 1 gives [byteCount, 2, fanOut]. The reshape then interleaves low before
        // high, restoring the even/odd row order PackNibbles used.
        using Tensor stacked = Tensor.Stack([low, shiftedHigh], dim: 1);
        return stacked.Reshape([byteCount * 2, fanOut]);
    }

    /// <summary>
    /// Computes the dimensions a quantization scheme reduces over when taking its maximum magnitude.
    /// Per-tensor reduces over every dimension. Per-channel reduces over every dimension except its
    /// channel axis. Per-token reduces over the innermost dimension only.
    /// </summary>
    /// <param name="rank">Number of dimensions in the tensor being quantized.</param>
    /// <param name="scheme">Quantization scheme providing the granularity and, for per-channel, the axis.</param>
    internal static long[] ReduceDims(int rank, QuantScheme scheme)
    {
        // Any granularity other than per-tensor or per-token takes the per-channel path below.
        if (scheme.Granularity == QuantGranularity.PerTensor)
        {
            long[] all = new long[rank];
            for (int i = 0; i < rank; i++)
            {
                all[i] = i;
            }

            return all;
        }

        if (scheme.Granularity == QuantGranularity.PerToken)
        {
            // Per-token keeps every leading dimension, so the scale has shape [..., 1].
            return [rank - 1];
        }

        if (scheme.Axis >= rank)
        {
            throw new ArgumentException($"Per-channel axis {scheme.Axis} is out of range for rank {rank}.", nameof(scheme));
        }

        // A valid axis is excluded exactly once, which fills all rank - 1 slots.
        long[] others = new long[rank - 1];
        int slot = 0;
        for (int i = 0; i < rank; i++)
        {
            if (i != scheme.Axis)
            {
                others[slot++] = i;
            }
        }

        return others;
    }

    /// <summary>
    /// Detaches a tensor from the current dispose scope, if one is active, so the returned
    /// <see cref="QuantizedTensor"/> owns it instead of the scope.
    /// </summary>
    /// <param name="tensor">Tensor to keep.</param>
    private static Tensor Keep(Tensor tensor)
    {
        // Without an active scope, the tensor is returned unchanged.
        DisposeScope.Current?.Detach(tensor.Handle);
        return tensor;
    }

}
