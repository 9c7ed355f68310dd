namespace Axiom.Core;

/// <summary>
/// Axiom-owned mixed-precision policy. Wraps a region where eligible dense and convolution
/// operations execute in a chosen compute dtype. Generated bindings remain unchanged; forward
/// and backward casts remain ordinary, differentiable graph nodes.
/// </summary>
/// <remarks>
/// The policy is a managed mode, not a native scorch context. Layers that consult
/// <see cref="Autocast"/> materialize compute-dtype operands, whose creating casts route
/// incoming gradients back to the parameter. The ambient policy
/// is thread-local and nestable; raw generated tensor calls deliberately ignore it.
/// </remarks>
public static partial class Autocast
{
    /// <summary>
    /// The compute dtype in effect on this thread, or <c>null</c> outside autocast. Stores and
    /// operations that must remain single-precision &#8212; normalization, softmax, and
    /// reductions &#8212; consult this and <see cref="FullPrecision"/> rather than redoing
    /// policy checks.
    /// </summary>
    public static Dtype? ComputeDtype => AutocastScope.Current;

    /// <summary>
    /// Whether an <see cref="AutocastScope"/> is open on this thread.
    /// </summary>
    public static bool IsEnabled => AutocastScope.Current is not null;

    /// <summary>
    /// Casts a floating-point tensor to the present autocast compute dtype, returning it
    /// unchanged when no autocast scope is open. Non-floating tensors are never cast. The cast
    /// is a differentiable node: incoming gradients are cast back to the tensor's dtype.
    /// </summary>
    public static Tensor Cast(Tensor tensor)
    {
        System.ArgumentNullException.ThrowIfNull(tensor);
        var scope = AutocastScope.Current;
        // Only floating tensors whose dtype differs from the scope's are cast. Otherwise the
        // argument itself is returned, so disposing the result disposes the input.
        if (scope is { } target && tensor.Dtype.IsFloatingPoint && tensor.Dtype != target)
        {
            return tensor.Cast(target);
        }

        return tensor;
    }

    /// <summary>
    /// Returns <see cref="float"/> storage for reductions and normalization, preserving the
    /// tensor's own dtype when autocast is inactive or the tensor is already Float32.
    /// </summary>
    public static Tensor FullPrecision(Tensor tensor)
    {
        System.ArgumentNullException.ThrowIfNull(tensor);

        // Every early return hands back the same instance, with no new graph node and no new
        // tensor to dispose.
        if (!IsEnabled || !tensor.Dtype.IsFloatingPoint || tensor.Dtype == Dtype.Float32)
        {
            return tensor;
        }

        return tensor.Cast(Dtype.Float32);
    }
}

/// <summary>
/// A nestable autocast region with a chosen low-precision compute dtype.
/// </summary>
public sealed class AutocastScope : System.IDisposable
{
    /// <summary>
    /// Each thread keeps its own scope chain, so a scope opened on one thread has no effect on work
    /// running on another.
    /// </summary>
    [System.ThreadStatic]
    private static AutocastScope? current;
    private readonly AutocastScope? parent;
    private bool disposed;

    /// <summary>
    /// Opens an autocast region.
    /// </summary>
    /// <param name="computeDtype"><see cref="Dtype.Float16"/> or <see cref="Dtype.BFloat16"/>.</param>
    /// <exception cref="System.ArgumentException">The dtype is not a reduced-precision floating
    /// type.</exception>
    public AutocastScope(Dtype computeDtype)
    {
        // Float32 and Float64 are rejected, so an open scope always means a narrowing compute
        // dtype.
        if (computeDtype != Dtype.Float16 && computeDtype != Dtype.BFloat16)
        {
            throw new System.ArgumentException(
                $"Autocast requires a reduced-precision floating dtype (Float16 or BFloat16), got {computeDtype}.",
                nameof(computeDtype));
        }

        this.ComputeDtype = computeDtype;
        // The parent is captured at open time. Scopes must therefore be disposed in reverse order
        // of opening, or Dispose restores a stale parent.
        this.parent = current;
        current = this;
    }

    /// <summary>
    /// Gets the reduced-precision compute dtype active in this scope.
    /// </summary>
    public Dtype ComputeDtype { get; }

    internal static Dtype? Current => current?.ComputeDtype;

    /// <summary>
    /// Restores the enclosing autocast scope.
    /// </summary>
    public void Dispose()
    {
        // A repeated Dispose returns early. Otherwise it would reset current to this parent again
        // and drop any scope opened since.
        if (this.disposed)
        {
            return;
        }

        this.disposed = true;
        current = this.parent;
    }
}
