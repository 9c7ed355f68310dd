using Scorch.Bindings;

namespace Axiom.Memory;

/// <summary>
/// Owns one runtime address and releases it once, when disposed; disposing again is harmless. A
/// handle minted while a <see cref="DisposeScope"/> is open on this thread is also held by that
/// scope, which disposes it unless it is moved out first.
/// </summary>
public sealed class ScorchHandle : IDisposable
{
    private readonly Action<nint> release;
    private bool disposed;

    /// <summary>Owns a tensor address, releasing it through the runtime.</summary>
    public ScorchHandle(nint value)
        : this(value, ScorchRuntime.FreeTensor)
    {
    }

    /// <summary>Owns an address, releasing it through <paramref name="release"/>.</summary>
    public ScorchHandle(nint value, Action<nint> release)
    {
        this.Value = value;
        this.release = release;
        DisposeScope.Current?.Hold(this);
    }

    /// <summary>Gets the runtime address.</summary>
    public nint Value { get; }

    public void Dispose()
    {
        if (this.disposed)
        {
            return;
        }

        this.disposed = true;
        this.release(this.Value);
    }
}
