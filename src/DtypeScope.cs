/*
 * Holds a thread-local, nestable ambient dtype that Dtype.Default reads; each scope captures the
 * current one as its parent and replaces it.
 */
namespace Axiom.Core;

public sealed class DtypeScope : System.IDisposable
{
    [System.ThreadStatic]
    private static DtypeScope? current;
    private readonly DtypeScope? parent;
    private bool disposed;

    public DtypeScope(Dtype dtype)
    {
        this.Dtype = dtype;
        this.parent = current;
        current = this;
    }

    public Dtype Dtype { get; }

    internal static Dtype? Current => current?.Dtype;

    public void Dispose()
    {
        // A second Dispose returns early, leaving current untouched.
        if (this.disposed)
        {
            return;
        }

        this.disposed = true;
        current = this.parent;
    }
}
