using Axiom.Memory;

namespace Axiom.Core;

/// <summary>
/// Running abs-max tracker that freezes a per-tensor activation scale for post-training
/// quantization calibration.
/// </summary>
/// <remarks>
/// <para>
/// <b>What this is.</b> Activation-range calibration, the
/// <c>observe → freeze-scale → static-simulate</c> protocol borrowed from
/// Brevitas, <c>torch.ao.quantization</c>, TensorRT PTQ, and ORT static
/// quantization. Feed the observer successive representative activations; once every needed
/// module has seen them, <see cref="FreezeScale"/> emits one <c>[1]</c>-shaped scale captured
/// by reference into later <see cref="QuantizedLinear"/> forwards, which then simulate so
/// every sample consumes one fixed dynamic range during calibration validation and test.
/// </para>
/// <para>
/// <b>Structurally not a <see cref="Module"/>.</b> <see cref="Observe"/> moves data out
/// of the autograd graph (abs and amax run under a gradient-suppressed scope), so the
/// observer is a stateful calibration side channel, not a graph participant — the same
/// shape as <see cref="Autocast"/>, which is a scoped context rather than an expression.
/// Calibration materializes per batch (one amax copy-to-scalar per <see cref="Observe"/>) because the running max is host-side lifetime state spanning
/// many batches; the per-batch sync is the documented calibration cost and is paid once at
/// calibration, never on the serving path.</para>
/// <para>
/// <b>The scale is dtype- and device-faithful.</b> <see cref="FreezeScale"/> mints the scale
/// in the dtype and on the device of the last observed activation: a BFloat16 / CUDA model
/// freezes a BFloat16 / CUDA scale, so a low-precision observe-and-freeze cycle keeps its
/// dtype rather than silently widening to fp32 in the freeze.</para>
/// </remarks>
public sealed class ActivationObserver
{
    // A strictly positive scale floor so an all-zero calibration window still freezes a
    // valid (degenerate) scale rather than 0/0.
    private const double ScaleFloor = 1e-12;
    /// <summary>
    /// Must be per-tensor, as the constructor enforces; FreezeScale divides by its QMax, so int8
    /// gives scale = absMax / 127.
    /// </summary>
    private readonly QuantScheme scheme;
    private double absMax;
    /// <summary>
    /// Dtype and device follow only the most recent Observe call. If batches differ in dtype or
    /// device, FreezeScale mints the scale for whichever batch came last.
    /// </summary>
    private Dtype dtype;
    private Device? device;

    /// <summary>
    /// Opens an observer for a static activation scheme.
    /// </summary>
    /// <param name="scheme">A <b>per-tensor</b> numerical contract — one scale for the
    /// whole calibration window. Other granularities have no single freezable scale.</param>
    /// <exception cref="System.ArgumentException"><paramref name="scheme"/> is not per-tensor.</exception>
    public ActivationObserver(QuantScheme scheme)
    {
        if (scheme.Granularity != QuantGranularity.PerTensor)
        {
            throw new System.ArgumentException(
                $"Static activation calibration freezes a single scale and requires a "
                + $"per-tensor scheme, got {scheme.Granularity}.",
                nameof(scheme));
        }

        this.scheme = scheme;
    }

    /// <summary>
    /// Gets the static activation contract being calibrated.
    /// </summary>
    public QuantScheme Scheme => scheme;

    /// <summary>
    /// Gets a value indicating whether at least one
    /// calibration batch has been observed.
    /// </summary>
    public bool HasObservations { get; private set; }

    /// <summary>
    /// Gets the largest absolute value observed across every calibration batch
    /// (<c>0</c> before the first observation).
    /// </summary>
    public double AbsMax => this.absMax;

    /// <summary>
    /// Folds one activation batch into the running abs-max.
    /// </summary>
    /// <param name="activation">A floating-point activation of any shape; the window's
    /// abs-max is the running max of the per-batch abs-max. Observed under a
    /// gradient-suppressed scope, so it records into neither the active tape nor the
    /// caller's parameter gradient slots.</param>
    /// <exception cref="System.ArgumentException"><paramref name="activation"/> is not
    /// floating-point.</exception>
    public void Observe(Tensor activation)
    {
        System.ArgumentNullException.ThrowIfNull(activation);
        if (!activation.Dtype.IsFloatingPoint)
        {
            throw new System.ArgumentException(
                $"Activation calibration requires a floating-point tensor, got {activation.Dtype}.",
                nameof(activation));
        }

        // Gradient recording is suppressed before Abs and Amax run, so calibration adds nothing to
        // the tape or to parameter gradients.
        using var noGrad = new NoGradScope();
        using var scope = new DisposeScope();
        // Reducing over every axis leaves one element. A rank-3 activation gives allDims [0, 1,
        // 2], which is why element [0] is read below.
        var allDims = new long[activation.Rank];
        for (var d = 0; d < allDims.Length; d++)
        {
            allDims[d] = d;
        }

        using var magnitude = activation.Abs();
        using var batchMax = magnitude.Amax(allDims, keepDim: false);
        // ToArray copies to the host. This is the per-batch sync the class accepts as its
        // calibration cost.
        var observed = batchMax.ToArray()[0];
        // The first batch seeds the running max instead of comparing against the initial 0.
        // Batches with abs-max 2.5 and then 1.0 leave 2.5.
        this.absMax = this.HasObservations ? System.Math.Max(this.absMax, observed) : observed;
        this.dtype = activation.Dtype;
        this.device = activation.Device;
        this.HasObservations = true;
    }

    /// <summary>
    /// Freezes the calibrated per-tensor scale — one <c>[1]</c>-shaped tensor
    /// <c>scale = absMax / qMax</c> minted in the dtype and on the device of the observed
    /// activations — for a <see cref="QuantizedLinear"/> to capture by reference.
    /// </summary>
    /// <exception cref="System.InvalidOperationException">No activation has been observed
    /// yet.</exception>
    public Tensor FreezeScale()
    {
        // Before any Observe, dtype and device are still unset, so freezing is refused rather than
        // minting a tensor from them.
        if (!this.HasObservations)
        {
            throw new System.InvalidOperationException(
                "Cannot freeze an activation scale before observing at least one calibration batch.");
        }

        // Example: absMax 12.7 with int8 gives 12.7 / 127 = 0.1. An all-zero window is floored
        // first, giving 1e-12 / 127 instead of 0. Float16 would round that to 0, so its scale is
        // floored at the smallest Float16 above 0.
        var scale = System.Math.Max(this.absMax, ScaleFloor) / this.scheme.QMax;
        if (this.dtype == Dtype.Float16)
        {
            scale = System.Math.Max(scale, (double)System.Half.Epsilon);
        }

        return Tensor.Full([1], scale, this.dtype, this.device);
    }
}
