namespace Axiom.Core;

/// <summary>
/// The numerical contract of one quantized surface: bit-width, scale
/// granularity, and — for group-wise weights — the axis/group layout. Built only through
/// <see cref="Int8PerTensor"/>, <see cref="Int8PerChannel"/>, <see cref="Int8PerToken"/>, or
/// <see cref="Int4PerGroup"/>; never positional magic numbers.
/// </summary>
/// <remarks>
/// <para>
/// <b>Symmetric, zero-point-free.</b> Every Axiom format is symmetric: the grid is
/// <c>q ∈ [-qMax, qMax]</c> with <c>qMax = 2^(bits-1) - 1</c>, and the correction is exactly
/// the dequantizing product <c>q · s</c>. This is the contract of per-tensor,
/// per-channel, per-token activation, and group-wise <c>QuantizedLinear</c> INT4 weights.
/// </para>
/// </remarks>
public readonly struct QuantScheme : System.IEquatable<QuantScheme>
{
    /// <summary>
    /// Axis and GroupSize are stored as given, but Equals and GetHashCode ignore them where the
    /// granularity has none. Keep the two in step so equal schemes hash equally.
    /// </summary>
    private QuantScheme(int bits, QuantGranularity granularity, int axis, int groupSize)
    {
        this.Bits = bits;
        this.Granularity = granularity;
        this.Axis = axis;
        this.GroupSize = groupSize;
    }

    /// <summary>
    /// The int8 per-tensor scheme: one scale over the whole weight or activation.
    /// </summary>
    public static QuantScheme Int8PerTensor => new(8, QuantGranularity.PerTensor, 0, 0);

    /// <summary>
    /// The int8 per-channel scheme along <paramref name="axis"/>: one scale per output channel.
    /// </summary>
    public static QuantScheme Int8PerChannel(int axis)
    {
        System.ArgumentOutOfRangeException.ThrowIfNegative(axis);

        // Eight bits give QMax = 2^7 - 1 = 127. The symmetric grid is [-127, 127] and never uses
        // -128.
        return new(8, QuantGranularity.PerChannel, axis, 0);
    }

    /// <summary>
    /// The int8 per-token <b>activation</b> scheme — one scale per token, its
    /// own shape <c>shape[:-1] + [1]</c> over the width axis.
    /// </summary>
    public static QuantScheme Int8PerToken => new(8, QuantGranularity.PerToken, 0, 0);

    /// <summary>
    /// The int4 group-wise <c>QuantizedLinear</c> weight scheme: scales over contiguous
    /// groups along <paramref name="axis"/>, two signed nibbles packed per byte.
    /// </summary>
    public static QuantScheme Int4PerGroup(int axis, int groupSize)
    {
        System.ArgumentOutOfRangeException.ThrowIfNegative(axis);
        System.ArgumentOutOfRangeException.ThrowIfNegativeOrZero(groupSize);
        // Two signed nibbles share one byte, so an odd group would split a byte across groups. For
        // example, 32 is accepted and 31 is rejected.
        if (groupSize % 2 != 0)
        {
            throw new System.ArgumentOutOfRangeException(
                nameof(groupSize),
                groupSize,
                "A group-wise int4 group size must be even so its values pack two to a byte.");
        }

        // Four bits give QMax = 2^3 - 1 = 7, a grid of [-7, 7] per group.
        return new(4, QuantGranularity.PerGroup, axis, groupSize);
    }

    /// <summary>Gets the symmetric bit-width (<c>8</c> for every scalar scheme, <c>4</c> for group-wise INT4).</summary>
    public int Bits { get; }

    /// <summary>Gets the scale granularity.</summary>
    public QuantGranularity Granularity { get; }

    /// <summary>
    /// Gets the scale-bearing axis: the output channel for per-channel, the
    /// weight axis for group-wise; <c>0</c> for per-tensor and per-token (whose activation
    /// reduces over the leading dimensions, the width axis kept — see <see cref="QuantizedTensor.ReduceDims"/>).
    /// </summary>
    public int Axis { get; }

    /// <summary>
    /// Gets the group size along <see cref="Axis"/> for group-wise schemes; <c>0</c> for
    /// per-tensor/per-channel/per-token.
    /// </summary>
    public int GroupSize { get; }

    /// <summary>Gets the largest signed integer magnitude of the symmetric grid: <c>2^(bits-1) - 1</c>.</summary>
    public double QMax => (1 << (this.Bits - 1)) - 1;

    /// <summary>The grid's negative bound: <c>-QMax</c> (symmetric, no asymmetric -1).</summary>
    public double QMin => -this.QMax;

    /// <summary>
    /// Equates two contracts. Equality follows the constructed layout rather than comparing
    /// inert fields under a different granularity: scalar schemes have no channel/group axis,
    /// and group size exists only for group-wise schemes. Consequently a parsed per-token
    /// descriptor matches the activation scheme even when its concrete stored axis is
    /// non-zero.
    /// </summary>
    public static bool operator ==(QuantScheme left, QuantScheme right) => left.Equals(right);

    /// <summary>Reports whether two contracts differ.</summary>
    public static bool operator !=(QuantScheme left, QuantScheme right) => !left.Equals(right);

    /// <inheritdoc />
    public bool Equals(QuantScheme other)
        => this.Bits == other.Bits
            && this.Granularity == other.Granularity
            && (this.Granularity is QuantGranularity.PerTensor or QuantGranularity.PerToken
                || this.Axis == other.Axis)
            && (this.Granularity != QuantGranularity.PerGroup || this.GroupSize == other.GroupSize);

    /// <inheritdoc />
    public override bool Equals(object? obj) => obj is QuantScheme other && this.Equals(other);

    /// <inheritdoc />
    public override int GetHashCode()
        => System.HashCode.Combine(
            this.Bits,
            this.Granularity,
            this.Granularity is QuantGranularity.PerTensor or QuantGranularity.PerToken ? 0 : this.Axis,
            this.Granularity == QuantGranularity.PerGroup ? this.GroupSize : 0);
}
