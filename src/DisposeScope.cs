namespace Axiom.Memory;

/// <summary>
/// Holds every <see cref="ScorchHandle"/> minted on this thread while it is open, and disposes those
/// it still holds when it is disposed. Nested scopes form a per-thread stack and must be disposed
/// innermost first.
/// </summary>
public sealed class DisposeScope : IDisposable
{
    [ThreadStatic]
    private static DisposeScope? current;

    private readonly DisposeScope? parent;
    private readonly List<ScorchHandle> handles = [];
    private bool disposed;

    public DisposeScope()
    {
        this.parent = current;
        current = this;
    }

    /// <summary>Gets the innermost scope open on this thread, or <c>null</c> when none is.</summary>
    public static DisposeScope? Current => current;

    /// <summary>Hands <paramref name="handle"/> over to the enclosing scope, or to no scope.</summary>
    public void MoveToParent(ScorchHandle handle)
    {
        this.handles.Remove(handle);
        this.parent?.Hold(handle);
    }

    /// <summary>Takes <paramref name="handle"/> out of this scope; its owner disposes it.</summary>
    public void Detach(ScorchHandle handle) => this.handles.Remove(handle);

    public void Dispose()
    {
        if (this.disposed)
        {
            return;
        }

        this.disposed = true;
        current = this.parent;
        foreach (ScorchHandle handle in this.handles)
        {
            handle.Dispose();
        }

        this.handles.Clear();
    }

    internal void Hold(ScorchHandle handle) => this.handles.Add(handle);
}
