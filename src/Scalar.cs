/*
 * Wraps the native ScorchScalar value so that ordinary C# numbers and booleans convert implicitly
 * into operands, which the bindings receive through Raw.
 */
using Scorch.Bindings;

namespace Axiom.Core;

/// <summary>
/// A scalar operand: the plain-number argument of the tensor operations that
/// combine a tensor with a constant.
///
/// The operand carries its kind with its value: an integer, a floating-point
/// number held as a 64-bit double, or a boolean held as an integer.
/// </summary>
public readonly struct Scalar
{
    /// <summary>
    /// Set only by the private constructor, which only the implicit conversions call, so every
    /// constructed operand carries a tag one of them chose.
    /// </summary>
    private readonly ScorchScalar raw;

    private Scalar(ScorchScalar raw)
    {
        this.raw = raw;
    }

    /// <summary>An integer operand.</summary>
    public static implicit operator Scalar(long value) => new(new ScorchScalar { Tag = ScalarTag.I64, I = value });

    /// <summary>An integer operand.</summary>
    public static implicit operator Scalar(int value) => new(new ScorchScalar { Tag = ScalarTag.I64, I = value });

    /// <summary>A floating-point operand.</summary>
    public static implicit operator Scalar(double value) => new(new ScorchScalar { Tag = ScalarTag.F64, D = value });

    /// <summary>A floating-point operand.</summary>
    public static implicit operator Scalar(float value) => new(new ScorchScalar { Tag = ScalarTag.F64, D = value });

    /// <summary>A boolean operand.</summary>
    public static implicit operator Scalar(bool value) => new(new ScorchScalar { Tag = 2, I = value ? 1 : 0 });

    /// <summary>
    /// Int operands reach the bindings widened to long, and float operands widened to double.
    /// </summary>
    internal ScorchScalar Raw => raw;
}
