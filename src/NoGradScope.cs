namespace Axiom.Core;

/// <summary>
/// A region in which no gradient is recorded: while one is open on this thread,
/// <see cref="GradMode.IsEnabled"/> is false and operations detach their results. Nested scopes form
/// a per-thread stack and must be disposed innermost first.
/// </summary>
public sealed class NoGradScope : IDisposable
{
    [ThreadStatic]
    private static NoGradScope? current;

    private readonly NoGradScope? parent;
    private bool disposed;

    public NoGradScope()
    {
        this.parent = current;
        current = this;
    }

    internal static bool IsOpen => current is not null;

    public void Dispose()
    {
        if (this.disposed)
        {
            return;
        }

        this.disposed = true;
        current = this.parent;
    }
}

/// <summary>
/// Whether operations on this thread record autograd history.
/// </summary>
public static class GradMode
{
    /// <summary>Gets a value indicating whether gradients are recorded: false inside a <see cref="NoGradScope"/>.</summary>
    public static bool IsEnabled => !NoGradScope.IsOpen;
}
