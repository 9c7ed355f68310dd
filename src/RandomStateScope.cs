namespace Axiom.Core;

/// <summary>
/// Installs a <see cref="RandomState"/> as this thread's current random-state source for the lifetime
/// of the scope. Nested scopes form a per-thread stack and restore the previous state on dispose.
/// </summary>
public sealed class RandomStateScope : IDisposable
{
    /// <summary>
    /// Each thread has its own scope stack. A scope must be disposed on the thread that created it,
    /// because Dispose writes that thread's slot.
    /// </summary>
    [ThreadStatic]
    private static RandomStateScope? current;

    private readonly RandomStateScope? parent;
    private bool disposed;

    /// <summary>Initializes a new scope that installs <paramref name="state"/>.</summary>
    /// <param name="state">State to install while this scope is active.</param>
    public RandomStateScope(RandomState state)
    {
        ArgumentNullException.ThrowIfNull(state);
        this.State = state;
        // The parent is captured so Dispose can reinstall it.
        this.parent = current;
        current = this;
    }

    /// <summary>Initializes a new scope with an owned <see cref="RandomState"/> created from <paramref name="seed"/>.</summary>
    /// <param name="seed">Seed for the new state.</param>
    public RandomStateScope(long seed)
        : this(new RandomState(seed))
    {
    }

    /// <summary>Gets the state installed by this scope.</summary>
    public RandomState State { get; }

    /// <summary>
    /// Gets the current thread's active random state, or <c>null</c> when no scope is present.
    /// <see cref="RandomState.Default"/> falls back to the process default in that case.
    /// </summary>
    internal static RandomState? Current => current?.State;

    /// <inheritdoc/>
    public void Dispose()
    {
        // A repeated Dispose does nothing, so the parent is not restored a second time.
        if (this.disposed)
        {
            return;
        }

        this.disposed = true;
        // This sets the current scope to this scope's parent, regardless of what is current.
        // Nested scopes must therefore be disposed innermost first.
        current = this.parent;
    }
}
