/*
 * Moves element data between managed memory and native tensors through a temporary file read by
 * the native from_file operator. Loading writes bytes, then builds a CPU tensor; storing flattens
 * a CPU copy, copies it into a file-backed tensor and reads the file back; each file is deleted in
 * a finally block.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Axiom.Memory;
using Scorch.Bindings;
using static Axiom.Core.ScorchOp;

namespace Axiom.Core;

/// <summary>
/// Copies host arrays to and from native tensors through temporary files.
/// </summary>
internal static class HostMarshal
{
    private static readonly ScorchDevice Cpu = Device.Cpu.Raw;

    /// <summary>
    /// Wraps an unmanaged array as a tensor by materializing it through <c>from_file</c>.
    /// </summary>
    internal static ScorchHandle Load<T>(System.ReadOnlySpan<T> data, ScalarType scalar)
        where T : unmanaged
        => LoadRaw(MemoryMarshal.AsBytes(data), scalar, data.Length);

    /// <summary>
    /// Copies a tensor's <paramref name="count"/> elements into a managed array of that dtype.
    /// </summary>
    internal static T[] Store<T>(nint tensor, long count, ScalarType scalar)
        where T : unmanaged
    {
        var result = new T[count];
        // The byte buffer holds count times the element size, so viewing the T array as bytes
        // lines up exactly.
        StoreRaw(tensor, count, scalar, Unsafe.SizeOf<T>()).CopyTo(MemoryMarshal.AsBytes(result.AsSpan()));
        return result;
    }

    internal static double[] StoreDoubles(nint tensor, long count) => Store<double>(tensor, count, ScalarType.Double);

    internal static ScorchHandle LoadRaw(System.ReadOnlySpan<byte> data, ScalarType scalar, long count)
    {
        var path = Path.GetTempFileName();
        try
        {
            using (var staged = File.Create(path))
            {
                staged.Write(data);
            }

            // With shared false the data is read into tensor memory, so the file can be deleted
            // once this returns.
            return Invoke(() => Operators.from_file(path, false, count, scalar, null, Cpu, null));
        }
        finally
        {
            File.Delete(path);
        }
    }

    internal static byte[] StoreRaw(nint tensor, long count, ScalarType scalar, int elementSize)
    {
        var result = new byte[count * elementSize];

        using var scope = new DisposeScope();
        // Converts to the requested scalar type on the CPU in contiguous layout, so the flattened
        // copy matches the byte count read later.
        var staged = Invoke(() => Operators._to_copy(tensor, scalar, null, Cpu, null, false, MemoryFormat.Contiguous));
        var flat = Invoke(() => Operators.reshape(staged.Value, [count]));

        var path = Path.GetTempFileName();
        try
        {
            using (var created = File.Create(path))
            {
                // Pre-sizing the file gives the shared from_file tensor count elements of backing
                // storage.
                created.SetLength(count * elementSize);
            }

            // With shared true, writes into this tensor land in the file, which is then read back.
            var sink = Invoke(() => Operators.from_file(path, true, count, scalar, null, Cpu, null));
            Invoke(() => Operators.copy_(sink.Value, flat.Value));

            using var stream = File.OpenRead(path);
            stream.ReadExactly(result);
            return result;
        }
        finally
        {
            File.Delete(path);
        }
    }
}
