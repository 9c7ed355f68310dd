using Axiom.Memory;

namespace Axiom.Core;

/// <summary>
/// Differentiable fake-quantization for quantization-aware training, decomposed into ordinary
/// graph operations over any tensor — each with its own autograd rule. The forward pass
/// quantizes floating-point values to the contract's integer grid and dequantizes them back,
/// so the loss sees the per-element rounding error inference will see
/// (<i>parameter-only weight QAT</i>; serving remains the real integer-grid path).
/// </summary>
/// <remarks>
/// <para>
/// <b>Contract, not declaration.</b> The simulation round-trips through the scheme's
/// integer grid: rounding (<see cref="RoundStraightThrough"/>), saturation to the scheme's
/// <c>[qmin, qmax]</c>, and the dequantizing product <c>q · s</c>. Marking a tensor as
/// quantized never rewrites it — models stay ordinary ops plus an optional contract.
/// </para>
/// <para>
/// <b>Derived scales.</b> The per-tensor/per-channel/per-group scale is derived from the live
/// values — <c>s = amax(|tensor|, reduce_dims) / qmax</c> (floored away from zero) — under a
/// gradient-suppressed scope from a detached view, so scales carry no autograd
/// history at all (no dead cross-iteration chain on the tape, no stale saved tensors across
/// optimizer updates). The division records nothing.
/// </para>
/// <para>
/// <b>STE on round, exact gradient elsewhere.</b> The chain is <c>v → v/s → round → clamp →
/// ·s</c>: the first and last steps are the ordinary graph ops <c>Div</c> and <c>Mul</c>,
/// whose rules carry gradient exactly (see <see cref="QuantizedLinear"/>); <c>round</c> uses
/// the straight-through estimator (<see cref="RoundStraightThrough"/>); <c>clamp</c> uses the
/// graph's piecewise-linear <c>ClampMin</c>/<c>ClampMax</c> rules. Net effect: gradient passes through
/// in-range elements unchanged and is exactly zero on saturated ones — the standard QAT
/// surrogate ("pass grad-out where q ∈ [qmin, qmax] and 0 where saturated"), derived from
/// existing rules rather than a hand-written backward.
/// </para>
/// <para>
/// <b>Design choice — QAT passthrough vs. value-substituting fake quant.</b> PyTorch's
/// <c>FakeQuantize</c> is a value-substituting transform with a hand-written STE backward.
/// Axiom's fake quant is the graph-owned STE composition instead: no opaque node is
/// introduced — which keeps save policies, checkpointing, metadata, and lowering intact on
/// tensors that merely carry a contract.
/// </para>
/// <para>
/// <b>Placement.</b> <see cref="Weight"/> takes a parameter's value (such as
/// <see cref="Parameter.Value"/>) and stays on the graph, so the parameter's gradient carries
/// through the round trip. <see cref="Activation"/> accepts any floating tensor under a
/// per-tensor or per-token scheme. There is no opaque fake-quant primitive.
/// </para>
/// </remarks>
public static class FakeQuant
{
    // Strictly positive floor for a derived scale, so an all-zero quantization unit never
    // produces a 0/0.
    private const double ScaleFloor = 1e-12;

    /// <summary>
    /// Fake-quantizes a parameter.
    /// </summary>
    /// <param name="source">The differentiable floating tensor being simulated.</param>
    /// <param name="scheme">The quantization contract bounding the simulation.</param>
    /// <returns>An ordinary differentiable dequantized image of <paramref name="source"/>.</returns>
    /// <exception cref="System.ArgumentException"><paramref name="source"/> is not
    /// floating-point, or a group-wise scheme does not fit a rank-two weight kept along axis 1
    /// or its group size does not divide the fan-in.
    /// </exception>
    public static Tensor Weight(Tensor source, QuantScheme scheme)
    {
        System.ArgumentNullException.ThrowIfNull(source);
        if (!source.Dtype.IsFloatingPoint)
        {
            throw new System.ArgumentException(
                $"Fake quantization requires a floating-point tensor, got {source.Dtype}.",
                nameof(source));
        }

        // Group-wise schemes branch off before ReduceDims, because their scale is computed over a
        // reshaped view rather than the source's own axes.
        if (scheme.Granularity == QuantGranularity.PerGroup)
        {
            return WeightGrouped(source, scheme);
        }

        var reduceDims = QuantizedTensor.ReduceDims(source.Rank, scheme);
        using var scale = DerivedScale(source, reduceDims, scheme);
        return FakeQuantize(source, scale, scheme);
    }

    /// <summary>
    /// Fake-quantizes an activation for activation calibration.
    /// </summary>
    /// <param name="source">A floating activation of any shape.</param>
    /// <param name="scheme">A per-tensor or per-token activation contract.</param>
    /// <returns>A differentiable image of <paramref name="source"/> over the activation's
    /// quantization grid.</returns>
    /// <exception cref="System.ArgumentException"><paramref name="source"/> is not
    /// floating-point, or the scheme's granularity does not fit an activation.</exception>
    public static Tensor Activation(Tensor source, QuantScheme scheme)
    {
        System.ArgumentNullException.ThrowIfNull(source);
        if (!source.Dtype.IsFloatingPoint)
        {
            throw new System.ArgumentException(
                $"Fake quantization requires a floating-point tensor, got {source.Dtype}.",
                nameof(source));
        }

        // Per-channel and group-wise schemes are rejected here because they describe weight
        // layouts.
        if (scheme.Granularity is not (QuantGranularity.PerTensor or QuantGranularity.PerToken))
        {
            throw new System.ArgumentException(
                $"Activation fake quantization requires a per-tensor or per-token scheme, got {scheme.Granularity}.",
                nameof(scheme));
        }

        var reduceDims = QuantizedTensor.ReduceDims(source.Rank, scheme);
        using var scale = DerivedScale(source, reduceDims, scheme);
        return FakeQuantize(source, scale, scheme);
    }

    // Group-wise weight: split the fan-in axis into (numGroups, groupSize), give each group its
    // own [numGroups, 1, F] sub-grid, quantize under it, then restore the original shape. Axis
    // must be 1 — the rank-two weight's [fanIn, fanOut] layout.
    private static Tensor WeightGrouped(Tensor source, QuantScheme scheme)
    {
        if (source.Rank != 2 || scheme.Axis != 1)
        {
            throw new System.ArgumentException(
                "Group-wise fake quantization is defined for a rank-two [fanIn, fanOut] weight kept along axis 1.",
                nameof(scheme));
        }

        var fanIn = source.Shape[0];
        var fanOut = source.Shape[1];
        // Example: fanIn 64 with group size 32 gives 2 groups, while fanIn 48 with group size 32
        // throws, since no partial group is allowed.
        if (fanIn % scheme.GroupSize != 0)
        {
            throw new System.ArgumentException(
                $"Group size {scheme.GroupSize} does not divide the fan-in {fanIn}.",
                nameof(scheme));
        }

        var groups = fanIn / scheme.GroupSize;
        // The split reshape is differentiable, so the per-group fake-quant round
        // trip below threads its gradient back through unchanged before it is flattened.
        using var grouped = source.Reshape([groups, scheme.GroupSize, fanOut]);
        // Reducing axis 1 with keepDim yields one scale per group and output column. A [64, 10]
        // weight with group size 32 becomes [2, 32, 10] with a [2, 1, 10] scale.
        using var derived = DerivedScale(grouped, [1], scheme);
        using var round = FakeQuantize(grouped, derived, scheme);
        // The reshape back to [fanIn, fanOut] is also a graph op, so the caller gets the source's
        // shape with the gradient path intact.
        return round.Reshape([fanIn, fanOut]);
    }

    // s = amax(|value|, reduceDims) / qMax floored: a positive scale of shape
    // [1 | numGroups, 1, F]. Computed under a gradient-suppressed scope from a detached
    // view of the source, so the scale carries NO autograd history — neither a dead
    // cross-iteration chain on the tape nor stale Amax/Abs/Div saved-tensor snapshots.
    // This is the boundary PyTorch and Brevitas use: the quantization-unit min/max is not a
    // differentiated quantity.
    private static Tensor DerivedScale(Tensor source, long[] reduceDims, QuantScheme scheme)
    {
        using (new NoGradScope())
        {
            // Detaching and suppressing gradients together keep Abs, Amax and Div from saving
            // tensors or extending the tape across optimizer steps.
            using var detached = source.Detach();
            using var abs = detached.Abs();
            using var amax = abs.Amax(reduceDims, keepDim: true);
            using var raw = amax.Div(scheme.QMax);
            // The floor only matters for an all-zero unit: amax 0 gives 0 / qMax = 0, which is
            // lifted to 1e-12 so the Div below never computes 0/0.
            return raw.ClampMin(ScaleFloor);
        }
    }

    // The actual QAT round trip, with the derived scale already materialized: Div → STE-round →
    // clamp → Mul. Div and Mul keep their exact rules; the round sits between them in the
    // straight-through form, so gradient survives in range and vanishes on saturated elements.
    private static Tensor FakeQuantize(Tensor source, Tensor scale, QuantScheme scheme)
    {
        // The keepDim scale broadcasts against the source, one value per reduced unit.
        using var normalized = source.Div(scale);
        using var rounded = RoundStraightThrough(normalized);
        using var floored = rounded.ClampMin(scheme.QMin);
        // Example with int8 and scale 0.1: 13.0 becomes 130, rounds to 130, saturates to 127 and
        // dequantizes to 12.7. Its gradient is zero because the clamp is flat there.
        using var clamped = floored.ClampMax(scheme.QMax);
        return clamped.Mul(scale);
    }

    // v + detach(round(v) - v): the forward value is rounded while the gradient passes
    // through unchanged.
    private static Tensor RoundStraightThrough(Tensor source)
    {
        using var rounded = source.Round();
        using var offset = rounded.Sub(source);
        using var detachedOffset = offset.Detach();
        // The detached offset makes the forward value equal round(v) while d/dv stays 1. Example:
        // 2.6 plus a detached 0.4 gives 3.0.
        return source.Add(detachedOffset);
    }
}
