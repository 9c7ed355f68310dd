using Axiom.Memory;

namespace Axiom.Core;

/// <summary>
/// The parameter owns its value tensor and disposes it. The override gradient is held by reference
/// and is never disposed here.
/// </summary>
public sealed class Parameter : IParameterSource, System.IDisposable
{
    private readonly Tensor value;
    private Tensor? overrideGradient;

    public Parameter(Tensor value)
    {
        System.ArgumentNullException.ThrowIfNull(value);
        // The flag is set on the caller's tensor itself, so the passed tensor becomes trainable
        // too.
        value.RequiresGrad = true;
        this.value = value;
    }

    public Tensor Value => this.value;

    public System.Collections.Generic.IReadOnlyList<Parameter> Parameters() => [this];

    // A clone of the override gradient when one is set; otherwise the binding's grad getter
    // hands over the native tensor wrapper. No accumulation happens here.
    internal Tensor Gradient()
    {
        // A set override always takes precedence over the native gradient. Callers receive a
        // clone, so disposing it leaves the stored override intact.
        if (this.overrideGradient is null)
        {
            return this.value.GradientOrNull();
        }

        return this.overrideGradient.Clone();
    }

    // In place: keeps the wrapper, its identity, and its saved-tensor references intact.
    internal void ZeroGradient() => this.value.ZeroGradientInPlace();

    internal void SubtractScaled(Tensor other, double factor)
        => this.value.SubtractScaledInPlace(other, factor);

    internal void OverrideGradient(Tensor gradient) => this.overrideGradient = gradient;

    internal void SyncValueFrom(Parameter source)
    {
        System.ArgumentNullException.ThrowIfNull(source);
        // No gradient is recorded, so copying another parameter's value adds no node to the tape.
        using var noGrad = new NoGradScope();
        this.value.CopyFromInPlace(source.value);
    }

    public void Dispose() => this.value.Dispose();
}
