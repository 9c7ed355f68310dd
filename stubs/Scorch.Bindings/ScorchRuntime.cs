// Stands in for the native Scorch runtime and its generated binding, which are not available here.
// Every call is handed on to Debian's libtorch 1.13.1 through native/scorch.cpp (libscorch_native.so,
// built by Scorch.Bindings.csproj). There is no GPU: a tensor asked for on a CUDA device is placed
// on the CPU.
using System.Runtime.InteropServices;
using System.Text;

namespace Scorch.Bindings;

/// <summary>The runtime calls that are not operators.</summary>
public static class ScorchRuntime
{
    /// <summary>Releases a tensor that an operator handed back.</summary>
    public static void FreeTensor(nint tensor) => Native.scorch_free(tensor);

    /// <summary>The accumulated gradient of a tensor, or an empty tensor when it has none.</summary>
    public static nint Grad(nint tensor) => Native.scorch_grad(tensor);
}

internal static class Native
{
    private const string Library = "scorch_native";

    [DllImport(Library)]
    internal static extern long scorch_call(
        string name, string overload, ScorchArg[] args, long count, [Out] ScorchArg[] results, long capacity, out nint error);

    [DllImport(Library)]
    internal static extern void scorch_free_error(nint error);

    [DllImport(Library)]
    internal static extern void scorch_free(nint tensor);

    [DllImport(Library)]
    internal static extern nint scorch_grad(nint tensor);

    [DllImport(Library)]
    internal static extern long scorch_dim(nint tensor);

    [DllImport(Library)]
    internal static extern long scorch_numel(nint tensor);
}

/// <summary>One argument or result as native/scorch.cpp lays it out.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ScorchArg
{
    internal const long None = 0, Tensor = 1, Int = 2, Double = 3, Bool = 4, IntList = 5, DoubleList = 6,
        TensorList = 7, String = 8, Device = 9;

    internal long Kind;
    internal long I;
    internal double D;
    internal nint P;
    internal long N;
}

/// <summary>
/// Collects one operator call's arguments in schema order; a null or zero argument stands for none.
/// Arrays are pinned until the call returns.
/// </summary>
internal sealed class Call
{
    private readonly string name;
    private readonly string overload;
    private readonly List<ScorchArg> args = [];
    private readonly List<GCHandle> pins = [];

    internal Call(string name, string overload = "")
    {
        this.name = name;
        this.overload = overload;
    }

    internal Call A(nint tensor) => tensor == 0 ? Add(default) : Add(new() { Kind = ScorchArg.Tensor, P = tensor });

    internal Call A(long value) => Add(new() { Kind = ScorchArg.Int, I = value });

    internal Call A(long? value) => value is { } v ? A(v) : Add(default);

    internal Call A(double value) => Add(new() { Kind = ScorchArg.Double, D = value });

    internal Call A(double? value) => value is { } v ? A(v) : Add(default);

    internal Call A(bool value) => Add(new() { Kind = ScorchArg.Bool, I = value ? 1 : 0 });

    internal Call A(bool? value) => value is { } v ? A(v) : Add(default);

    internal Call A(ScorchScalar? value) => value is { } v
        ? Add(new() { Kind = v.Tag switch { 0 => ScorchArg.Int, 1 => ScorchArg.Double, _ => ScorchArg.Bool }, I = v.I, D = v.D })
        : Add(default);

    internal Call A(ScalarType? value) => value is { } v ? A((long)v) : Add(default);

    internal Call A(Layout? value) => value is { } v ? A((long)v) : Add(default);

    internal Call A(MemoryFormat? value) => value is { } v ? A((long)v) : Add(default);

    internal Call A(ScorchDevice? value) => value is { } v
        ? Add(new() { Kind = ScorchArg.Device, I = v.Type, N = v.Index })
        : Add(default);

    internal Call A(long[] values) => Pin(ScorchArg.IntList, values, values?.Length ?? 0);

    internal Call A(double[] values) => Pin(ScorchArg.DoubleList, values, values?.Length ?? 0);

    internal Call A(nint[] tensors) => Pin(ScorchArg.TensorList, tensors, tensors?.Length ?? 0);

    internal Call A(string text) => Pin(ScorchArg.String, text is null ? null : Encoding.UTF8.GetBytes(text + "\0"), 0);

    internal void Run() => Invoke();

    internal nint Tensor() => Invoke()[0].P;

    internal (nint, nint) Tensors2()
    {
        ScorchArg[] results = Invoke();
        return (results[0].P, results[1].P);
    }

    internal (nint, nint, nint) Tensors3()
    {
        ScorchArg[] results = Invoke();
        return (results[0].P, results[1].P, results[2].P);
    }

    internal bool Bool() => Invoke()[0].I != 0;

    internal long Long() => Invoke()[0].I;

    /// <summary>A scalar result, with both the integer and the double payload filled.</summary>
    internal ScorchScalar Scalar()
    {
        ScorchArg result = Invoke()[0];
        int tag = result.Kind switch { ScorchArg.Int => 0, ScorchArg.Double => 1, _ => 2 };
        return new ScorchScalar { Tag = tag, I = result.I, D = result.D };
    }

    private Call Add(ScorchArg arg)
    {
        args.Add(arg);
        return this;
    }

    private Call Pin(long kind, Array values, long count)
    {
        if (values is null)
        {
            return Add(default);
        }

        GCHandle pin = GCHandle.Alloc(values, GCHandleType.Pinned);
        pins.Add(pin);
        return Add(new() { Kind = kind, P = pin.AddrOfPinnedObject(), N = count });
    }

    /// <summary>Runs the operator; a runtime error becomes an exception carrying the runtime's message.</summary>
    private ScorchArg[] Invoke()
    {
        var results = new ScorchArg[8];
        long count;
        nint error;
        try
        {
            count = Native.scorch_call(name, overload, [.. args], args.Count, results, results.Length, out error);
        }
        finally
        {
            foreach (GCHandle pin in pins)
            {
                pin.Free();
            }
        }

        if (count < 0)
        {
            string message = Marshal.PtrToStringUTF8(error);
            Native.scorch_free_error(error);
            throw new InvalidOperationException(message);
        }

        return results[..(int)count];
    }
}
