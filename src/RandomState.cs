namespace Axiom.Core;

/// <summary>
/// Explicit pseudorandom-number state consumed by random sampling operations. An active
/// <see cref="RandomStateScope"/> supplies the state for code running in its scope; otherwise the
/// process uses <see cref="Default"/>.
/// </summary>
public sealed class RandomState
{
    /// <summary>
    /// Unscoped code draws from a fixed seed of 0, so runs that set nothing still reproduce.
    /// </summary>
    private static RandomState processDefault = new(seed: 0);

    private readonly Random random;
    /// <summary>
    /// Guards the generator and the cached spare, so threads that share a state, such as the process
    /// default, draw one at a time.
    /// </summary>
    private readonly Lock gate = new();
    private double? spareNormal;

    /// <summary>Initializes a new <see cref="RandomState"/>.</summary>
    /// <param name="seed">The seed this state was initialized with.</param>
    public RandomState(long seed)
    {
        this.Seed = seed;
        // The unchecked cast keeps only the low 32 bits. Seeds 0 and 1L << 32 therefore produce
        // the same sequence.
        this.random = new Random(unchecked((int)seed));
    }

    /// <summary>
    /// Gets the active <see cref="RandomStateScope"/>'s state, or the process default when no scope is
    /// active. Setting it replaces the process default.
    /// </summary>
    public static RandomState Default
    {
        // A thread's active scope takes precedence. Assigning Default replaces only the process
        // default, so a thread inside a scope keeps reading its scoped state.
        get => RandomStateScope.Current ?? processDefault;
        set
        {
            ArgumentNullException.ThrowIfNull(value);
            processDefault = value;
        }
    }

    /// <summary>Gets the seed this state was initialized with.</summary>
    public long Seed { get; }

    /// <summary>Returns the next value from a uniform distribution over half-open <c>[low, high)</c>.</summary>
    public double NextUniform(double low, double high)
    {
        using Lock.Scope held = this.gate.EnterScope();
        return low + (this.random.NextDouble() * (high - low));
    }

    /// <summary>
    /// Returns a random permutation of <c>[0, count)</c>, drawn from this state's uniform values.
    /// </summary>
    /// <param name="count">Length of the permutation; must be non-negative.</param>
    public int[] Permutation(int count)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(count);
        int[] values = new int[count];
        for (int i = 0; i < count; i++)
        {
            values[i] = i;
        }

        // With a count of 0 or 1 the loop does not run, and the identity permutation is returned.
        for (int i = count - 1; i > 0; i--)
        {
            // Math.Min keeps the index at most i even if floating-point rounding makes the product
            // reach i + 1. The cast truncates a non-negative value, so other is never below 0.
            int other = Math.Min(i, (int)this.NextUniform(0, i + 1));
            (values[i], values[other]) = (values[other], values[i]);
        }

        return values;
    }

    /// <summary>Returns the next value from a normal distribution with the given mean and standard deviation.</summary>
    public double NextNormal(double mean, double standardDeviation)
    {
        using Lock.Scope held = this.gate.EnterScope();
        // Box–Muller yields two standard normals per draw. The cached one is scaled by the mean
        // and deviation of the call that consumes it.
        if (this.spareNormal is { } spare)
        {
            this.spareNormal = null;
            return mean + (standardDeviation * spare);
        }

        double uniform1;
        do
        {
            uniform1 = this.random.NextDouble();
        }
        while (uniform1 <= double.Epsilon);

        double uniform2 = this.random.NextDouble();
        double magnitude = Math.Sqrt(-2.0 * Math.Log(uniform1));
        this.spareNormal = magnitude * Math.Sin(2.0 * Math.PI * uniform2);
        return mean + (standardDeviation * magnitude * Math.Cos(2.0 * Math.PI * uniform2));
    }

}
