using Scorch.Bindings;

namespace Axiom.Core;

/// <summary>
/// Names the low-level numeric representation used by tensor storage.
/// </summary>
/// <remarks>
/// Host buffers and native tensors still match exactly when a boundary operation copies data. Layers
/// do not silently convert parameters to absorb mismatches. A forward pass may explicitly run in an
/// autocast region, but the stored model dtype still comes from construction or state restore.
/// </remarks>
public readonly struct Dtype : System.IEquatable<Dtype>
{
    /// <summary>
    /// IsFloatingPoint is true for exactly Half, BFloat16, Float and Double. ByteSize throws for
    /// any scalar type outside its table, and Default throws rather than falling back when no
    /// DtypeScope is open on this thread.
    /// </summary>
    internal Dtype(ScalarType raw) => this.Raw = raw;

    /// <summary>
    /// Gets IEEE 16-bit floating point.
    /// </summary>
    public static Dtype Float16 => new(ScalarType.Half);

    /// <summary>
    /// Gets bfloat16 floating point.
    /// </summary>
    public static Dtype BFloat16 => new(ScalarType.BFloat16);

    /// <summary>
    /// Gets IEEE 32-bit floating point.
    /// </summary>
    public static Dtype Float32 => new(ScalarType.Float);

    /// <summary>
    /// Gets IEEE 64-bit floating point.
    /// </summary>
    public static Dtype Float64 => new(ScalarType.Double);

    /// <summary>
    /// Gets signed 8-bit integer storage.
    /// </summary>
    public static Dtype Int8 => new(ScalarType.Char);

    /// <summary>
    /// Gets signed 16-bit integer storage.
    /// </summary>
    public static Dtype Int16 => new(ScalarType.Short);

    /// <summary>
    /// Gets signed 32-bit integer storage.
    /// </summary>
    public static Dtype Int32 => new(ScalarType.Int);

    /// <summary>
    /// Gets signed 64-bit integer storage.
    /// </summary>
    public static Dtype Int64 => new(ScalarType.Long);

    /// <summary>
    /// Gets unsigned 8-bit integer storage.
    /// </summary>
    public static Dtype UInt8 => new(ScalarType.Byte);

    /// <summary>
    /// Gets boolean storage.
    /// </summary>
    public static Dtype Bool => new(ScalarType.Bool);

    /// <summary>
    /// Gets a value indicating whether this dtype stores floating-point values.
    /// </summary>
    public bool IsFloatingPoint => this.Raw is ScalarType.Half or ScalarType.BFloat16 or ScalarType.Float or ScalarType.Double;

    /// <summary>
    /// Gets the stable display name.
    /// </summary>
    public string Name => this.Raw.ToString();

    /// <summary>
    /// Gets the number of bytes used by one element.
    /// </summary>
    /// <exception cref="System.NotSupportedException">The dtype has no fixed byte width.</exception>
    public int ByteSize => this.Raw switch
    {
        ScalarType.Byte or ScalarType.Char or ScalarType.Bool => 1,
        ScalarType.Short or ScalarType.Half or ScalarType.BFloat16 => 2,
        ScalarType.Int or ScalarType.Float => 4,
        ScalarType.Long or ScalarType.Double => 8,
        _ => throw new System.NotSupportedException($"Dtype {this.Name} has no fixed byte width."),
    };

    /// <summary>
    /// Gets the innermost ambient tensor dtype, or throws when an explicit dtype is required.
    /// </summary>
    /// <exception cref="System.InvalidOperationException">No <see cref="DtypeScope"/> is active.</exception>
    public static Dtype Default => DtypeScope.Current
        ?? throw new System.InvalidOperationException(
            "No ambient dtype is set. Pass an explicit dtype or open a DtypeScope.");

    /// <summary>
    /// Gets the native scalar identity.
    /// </summary>
    internal ScalarType Raw { get; }

    /// <summary>
    /// Maps an unmanaged host type to its tensor dtype.
    /// </summary>
    internal static Dtype ForClrType<T>()
        where T : unmanaged
    {
        // For a struct T each typeof test is a constant per instantiation. The checks are mutually
        // exclusive, so their order does not matter.
        if (typeof(T) == typeof(float))
        {
            return Dtype.Float32;
        }

        if (typeof(T) == typeof(double))
        {
            return Dtype.Float64;
        }

        if (typeof(T) == typeof(long))
        {
            return Dtype.Int64;
        }

        if (typeof(T) == typeof(int))
        {
            return Dtype.Int32;
        }

        if (typeof(T) == typeof(short))
        {
            return Dtype.Int16;
        }

        if (typeof(T) == typeof(sbyte))
        {
            return Dtype.Int8;
        }

        if (typeof(T) == typeof(byte))
        {
            return Dtype.UInt8;
        }

        if (typeof(T) == typeof(bool))
        {
            return Dtype.Bool;
        }

        // Host types without a case here, such as char, uint, ulong or System.Half, throw. Float16
        // and BFloat16 therefore have no host-array mapping through this method.
        throw new System.NotSupportedException($"Host type {typeof(T)} has no corresponding dtype.");
    }

    /// <summary>
    /// Compares two dtypes by native scalar identity.
    /// </summary>
    public static bool operator ==(Dtype left, Dtype right) => left.Equals(right);

    /// <summary>
    /// Compares two dtypes by native scalar identity.
    /// </summary>
    public static bool operator !=(Dtype left, Dtype right) => !left.Equals(right);

    /// <inheritdoc />
    public bool Equals(Dtype other) => this.Raw == other.Raw;

    /// <inheritdoc />
    public override bool Equals(object? obj) => obj is Dtype other && this.Equals(other);

    /// <inheritdoc />
    public override int GetHashCode() => (int)this.Raw;

    /// <inheritdoc />
    public override string ToString() => this.Name;
}
