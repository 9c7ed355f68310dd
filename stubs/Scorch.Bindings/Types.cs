// Stands in for the generated binding of the native Scorch runtime, which is not available here:
// the value types that cross into the runtime, numbered as Debian's libtorch 1.13.1 numbers them.
namespace Scorch.Bindings;

/// <summary>The element types, in the runtime's numbering.</summary>
public enum ScalarType
{
    Byte = 0,
    Char = 1,
    Short = 2,
    Int = 3,
    Long = 4,
    Half = 5,
    Float = 6,
    Double = 7,
    Bool = 11,
    BFloat16 = 15,
}

/// <summary>The storage layouts that the sparse conversions take.</summary>
public enum Layout
{
    Strided = 0,
    Sparse = 1,
    SparseCsr = 2,
    Mkldnn = 3,
    SparseCsc = 4,
    SparseBsr = 5,
    SparseBsc = 6,
}

public enum MemoryFormat
{
    Contiguous = 0,
}

/// <summary>
/// The device kinds. There is no GPU here: the runtime places a tensor asked for on a CUDA device
/// on the CPU, while the binding's callers keep the device they asked for.
/// </summary>
public enum DeviceType
{
    Cpu = 0,
    Cuda = 1,
}

public struct ScorchDevice
{
    public sbyte Type;
    public sbyte Index;
}

/// <summary>A scalar operand or result: <see cref="Tag"/> 0 an integer in <see cref="I"/>, 1 a double in <see cref="D"/>, 2 a bool in <see cref="I"/>.</summary>
public struct ScorchScalar
{
    public int Tag;
    public long I;
    public double D;
}

public static class ScalarTag
{
    public const int I64 = 0;
    public const int F64 = 1;
}
