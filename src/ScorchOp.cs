/*
 * Wraps the raw tensor addresses a native op returns in ScorchHandle objects as soon as the op
 * returns. Each public overload passes ScorchRuntime.FreeTensor as the release callback to an
 * internal overload. Every multi-result overload goes through AdoptAll, which either wraps all the
 * addresses or releases all of them before rethrowing, so no address is left without an owner once
 * the op has returned.
 */
using Axiom.Memory;
using Scorch.Bindings;

namespace Axiom.Core;

/// <summary>
/// The single place the runtime mints an owning handle for a tensor a native op
/// returned, so every address is owned the moment the op hands it back.
/// </summary>
public static class ScorchOp
{
    /// <summary>
    /// Runs a Scorch op and returns an owned handle for the tensor it produced.
    /// The handle releases the tensor through the runtime when it is disposed.
    /// </summary>
    public static ScorchHandle Invoke(Func<nint> op)
        => Invoke(op, ScorchRuntime.FreeTensor);

    /// <summary>
    /// Runs a Scorch op that returns two tensor addresses, and returns an owned
    /// handle for each. If minting any handle fails, every address the op
    /// returned is released before the exception reaches the caller.
    /// </summary>
    public static (ScorchHandle First, ScorchHandle Second) Invoke(Func<(nint First, nint Second)> op)
        => Invoke(op, ScorchRuntime.FreeTensor);

    /// <summary>Three-tensor counterpart to the two-tensor overload.</summary>
    public static (ScorchHandle First, ScorchHandle Second, ScorchHandle Third) Invoke(
        Func<(nint First, nint Second, nint Third)> op)
        => Invoke(op, ScorchRuntime.FreeTensor);

    /// <summary>Four-tensor counterpart to the two-tensor overload.</summary>
    public static (ScorchHandle First, ScorchHandle Second, ScorchHandle Third, ScorchHandle Fourth) Invoke(
        Func<(nint First, nint Second, nint Third, nint Fourth)> op)
        => Invoke(op, ScorchRuntime.FreeTensor);

    /// <summary>Five-tensor counterpart to the two-tensor overload.</summary>
    public static (ScorchHandle First, ScorchHandle Second, ScorchHandle Third, ScorchHandle Fourth, ScorchHandle Fifth) Invoke(
        Func<(nint First, nint Second, nint Third, nint Fourth, nint Fifth)> op)
        => Invoke(op, ScorchRuntime.FreeTensor);

    /// <summary>
    /// Runs a Scorch op that returns a variable number of tensor addresses, and
    /// returns an owned handle for each, with the same release-on-failure
    /// guarantee as the tuple overloads.
    /// </summary>
    public static ScorchHandle[] InvokeMany(Func<nint[]> op)
        => InvokeMany(op, ScorchRuntime.FreeTensor);

    /// <summary>
    /// Takes ownership of a tensor fetched directly rather than through an op
    /// call.
    /// </summary>
    public static ScorchHandle Adopt(nint handle)
        => new(handle);

    /// <summary>
    /// The single-result path has nothing else to clean up: the address goes straight into the
    /// handle constructor together with release.
    /// </summary>
    internal static ScorchHandle Invoke(Func<nint> op, Action<nint> release)
    {
        ArgumentNullException.ThrowIfNull(op);
        return new ScorchHandle(op(), release);
    }

    internal static (ScorchHandle First, ScorchHandle Second) Invoke(
        Func<(nint First, nint Second)> op, Action<nint> release)
    {
        ArgumentNullException.ThrowIfNull(op);
        (nint first, nint second) = op();
        // Tuple results are spread into an array, so two to five results share one cleanup path.
        // Positions in the returned tuple follow the op's order.
        ScorchHandle[] handles = AdoptAll(release, first, second);
        return (handles[0], handles[1]);
    }

    internal static (ScorchHandle First, ScorchHandle Second, ScorchHandle Third) Invoke(
        Func<(nint First, nint Second, nint Third)> op, Action<nint> release)
    {
        ArgumentNullException.ThrowIfNull(op);
        (nint first, nint second, nint third) = op();
        ScorchHandle[] handles = AdoptAll(release, first, second, third);
        return (handles[0], handles[1], handles[2]);
    }

    internal static (ScorchHandle First, ScorchHandle Second, ScorchHandle Third, ScorchHandle Fourth) Invoke(
        Func<(nint First, nint Second, nint Third, nint Fourth)> op, Action<nint> release)
    {
        ArgumentNullException.ThrowIfNull(op);
        (nint first, nint second, nint third, nint fourth) = op();
        ScorchHandle[] handles = AdoptAll(release, first, second, third, fourth);
        return (handles[0], handles[1], handles[2], handles[3]);
    }

    internal static (ScorchHandle First, ScorchHandle Second, ScorchHandle Third, ScorchHandle Fourth, ScorchHandle Fifth) Invoke(
        Func<(nint First, nint Second, nint Third, nint Fourth, nint Fifth)> op, Action<nint> release)
    {
        ArgumentNullException.ThrowIfNull(op);
        (nint first, nint second, nint third, nint fourth, nint fifth) = op();
        ScorchHandle[] handles = AdoptAll(release, first, second, third, fourth, fifth);
        return (handles[0], handles[1], handles[2], handles[3], handles[4]);
    }

    internal static ScorchHandle[] InvokeMany(Func<nint[]> op, Action<nint> release)
    {
        ArgumentNullException.ThrowIfNull(op);
        // The op's array is used as the params array itself, so its order is the order of the
        // returned handles, and an empty array gives an empty result.
        return AdoptAll(release, op());
    }

    private static ScorchHandle[] AdoptAll(Action<nint> release, params nint[] handles)
    {
        // If minting a handle fails, the handles already minted are disposed and
        // the addresses not yet wrapped are released, so none is leaked.
        var minted = new ScorchHandle[handles.Length];
        // mintedCount counts only completed constructions. The loop increments it after each
        // assignment, so when a constructor throws, it holds the index of the failing address.
        int mintedCount = 0;
        try
        {
            for (; mintedCount < handles.Length; mintedCount++)
            {
                minted[mintedCount] = new ScorchHandle(handles[mintedCount], release);
            }
        }
        catch
        {
            // Slots from the failing index onward are still null, which is why the
            // null-conditional Dispose is used.
            foreach (ScorchHandle handle in minted)
            {
                handle?.Dispose();
            }
            // Worked example: with three addresses and the second constructor throwing,
            // mintedCount is 1. The first handle is disposed, and addresses 1 and 2 are passed to
            // release; a zero address is skipped.
            for (int index = mintedCount; index < handles.Length; index++)
            {
                if (handles[index] != 0)
                {
                    release(handles[index]);
                }
            }
            // throw; rethrows the original exception, with its stack trace, after the cleanup.
            throw;
        }
        return minted;
    }
}
