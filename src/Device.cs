using Scorch.Bindings;

namespace Axiom.Core;

/// <summary>
/// Identifies where tensor storage and layout live: host CPU memory or a CUDA device.
/// </summary>
/// <remarks>
/// Device is explicit construction and binding input. There is no silent default-device fallback,
/// automatic movement, or fake-device compatibility path.
/// </remarks>
public readonly struct Device : System.IEquatable<Device>
{
    /// <summary>
    /// Cuda narrows the ordinal with a checked cast, so an index outside the sbyte range throws
    /// OverflowException instead of wrapping to another device.
    /// </summary>
    internal Device(ScorchDevice raw) => this.Raw = raw;

    /// <summary>
    /// Gets the host CPU device.
    /// </summary>
    public static Device Cpu => new(new ScorchDevice { Type = (sbyte)DeviceType.Cpu, Index = -1 });

    /// <summary>
    /// Addresses a CUDA device.
    /// </summary>
    /// <param name="index">The CUDA device ordinal.</param>
    /// <returns>The requested CUDA device.</returns>
    public static Device Cuda(int index = 0) => new(new ScorchDevice { Type = (sbyte)DeviceType.Cuda, Index = checked((sbyte)index) });

    /// <summary>
    /// Gets a value indicating whether this device is the host CPU.
    /// </summary>
    public bool IsCpu => this.Raw.Type == (sbyte)DeviceType.Cpu;

    /// <summary>
    /// Gets a value indicating whether this device is a CUDA device.
    /// </summary>
    public bool IsCuda => this.Raw.Type == (sbyte)DeviceType.Cuda;

    /// <summary>
    /// Gets the device ordinal; CPU uses the native sentinel device index.
    /// </summary>
    public int Index => this.Raw.Index;

    /// <summary>
    /// Equality, hashing and ToString read only Type and Index. CPU prints as plain "cpu", while
    /// CUDA prints lowercased with its index, e.g. Cuda(1) as "cuda:1".
    /// </summary>
    internal ScorchDevice Raw { get; }

    /// <summary>
    /// Compares two devices by native type and index.
    /// </summary>
    public static bool operator ==(Device left, Device right) => left.Equals(right);

    /// <summary>
    /// Compares two devices by native type and index.
    /// </summary>
    public static bool operator !=(Device left, Device right) => !left.Equals(right);

    /// <inheritdoc />
    public bool Equals(Device other) => this.Raw.Type == other.Raw.Type && this.Raw.Index == other.Raw.Index;

    /// <inheritdoc />
    public override bool Equals(object? obj) => obj is Device other && this.Equals(other);

    /// <inheritdoc />
    public override int GetHashCode() => System.HashCode.Combine(this.Raw.Type, this.Raw.Index);

    /// <inheritdoc />
    public override string ToString() => this.IsCpu ? "cpu" : $"{(DeviceType)this.Raw.Type}:{this.Raw.Index}".ToLowerInvariant();
}
