/*
 * Stores a tensor's dimension sizes in a private array that is checked and copied at construction
 * and never written afterwards. Every member reads the array through Dims, which maps the null
 * array of a default instance to an empty one. Equality, hashing, element count and formatting
 * therefore treat a default shape and an explicitly empty shape alike.
 */
using System.Collections;

namespace Axiom.Core;

/// <summary>
/// The extent of a tensor along each of its dimensions.
///
/// Immutable and comparable by value, so shapes can key caches and be checked
/// for equality; an array handed out by <see cref="ToArray"/> is always a copy,
/// so the shape cannot be changed through what the caller holds. A default
/// shape behaves as a scalar.
/// </summary>
public readonly struct Shape :
    IReadOnlyList<long>,
    IEquatable<Shape>
{
    private readonly long[] dimensions;

    /// <summary>
    /// Builds a shape from per-dimension sizes.
    /// </summary>
    /// <param name="dimensions">The size of each dimension; none may be negative.</param>
    /// <exception cref="ArgumentException">A dimension is negative.</exception>
    public Shape(params ReadOnlySpan<long> dimensions)
    {
        // The check runs before the copy, so a negative size throws before any shape is built.
        // Zero is allowed and gives zero elements.
        foreach (long dimension in dimensions)
        {
            if (dimension < 0)
            {
                throw new ArgumentException($"A shape dimension cannot be negative, got {dimension}.", nameof(dimensions));
            }
        }
        // Because of this copy, later writes to the caller's buffer never reach the shape.
        this.dimensions = dimensions.ToArray();
    }

    /// <summary>The number of dimensions; zero for a scalar.</summary>
    public int Rank => Dims.Length;

    /// <summary>The number of dimensions, as the count of the read-only list; zero for a scalar.</summary>
    public int Count => Dims.Length;

    /// <summary>The total number of elements the shape describes; one for a scalar.</summary>
    public long ElementCount
    {
        get
        {
            // An empty product is 1, so a scalar has one element; the shape [2, 3, 4] gives 24.
            long count = 1;
            foreach (long dimension in Dims)
            {
                count *= dimension;
            }
            return count;
        }
    }

    private long[] Dims => dimensions ?? Array.Empty<long>();

    /// <summary>The size of dimension <paramref name="index"/>.</summary>
    public long this[int index] => Dims[index];

    /// <summary>Whether the two shapes have the same rank and the same extent in every dimension.</summary>
    public static bool operator ==(Shape left, Shape right) => left.Equals(right);

    /// <summary>See <see cref="operator ==(Shape, Shape)"/>.</summary>
    public static bool operator !=(Shape left, Shape right) => !left.Equals(right);

    /// <summary>A copy of the dimension sizes.</summary>
    public long[] ToArray() => Dims.ToArray();

    /// <summary>The dimension sizes as a span over the shape's own storage.</summary>
    public ReadOnlySpan<long> AsSpan() => Dims;

    /// <inheritdoc />
    public bool Equals(Shape other) => Dims.AsSpan().SequenceEqual(other.Dims);

    /// <inheritdoc />
    public override bool Equals(object? obj) => obj is Shape other && Equals(other);

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // Hashes each dimension in order, so shapes that are equal element by element always hash
        // alike.
        var hash = new HashCode();
        foreach (long dimension in Dims)
        {
            hash.Add(dimension);
        }
        return hash.ToHashCode();
    }

    /// <inheritdoc />
    public override string ToString() => "[" + string.Join(", ", Dims) + "]";
    /// <inheritdoc />
    public IEnumerator<long> GetEnumerator() => ((IEnumerable<long>)Dims).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
