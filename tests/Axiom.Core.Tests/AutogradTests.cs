/*
 * Exercises the automatic differentiation surface of Tensor: recording operations once
 * RequiresGrad is set, Backward with and without a seed, Detach, switching recording off through
 * NoGradScope and GradMode, Parameter, and the Autocast scope that casts floating tensors to a
 * reduced compute dtype. The tests build small Float32 tensors with Check.F32 and compare the
 * results with Check.Values. Each gradient test sets RequiresGrad on its source before any forward
 * operation, so that those operations are recorded.
 */
using Scorch.Bindings;
using static Axiom.Core.Tests.Check;

namespace Axiom.Core.Tests;

public class AutogradTests
{
    [Fact]
    public void BackwardFillsGradients()
    {
        using Tensor x = F32([1, 2, 3], 3);
        x.RequiresGrad = true;
        using Tensor squared = x * x;
        using Tensor total = squared.Sum();
        Assert.True(total.RequiresGrad);
        total.Backward();
        using Tensor grad = x.Grad();
        // The loss is the sum of x², whose derivative is 2x, so [1, 2, 3] gives [2, 4, 6].
        Values([3], [2, 4, 6], grad);

        using Tensor y = F32([1, 2, 3], 3);
        y.RequiresGrad = true;
        using Tensor doubled = y + y;
        using Tensor seed = F32([1, 0.5, 0], 3);
        // doubled has three elements, so Backward takes an explicit seed. The gradient of y + y is
        // twice the seed, so [1, 0.5, 0] gives [2, 1, 0].
        doubled.Backward(seed);
        using Tensor seeded = y.Grad();
        Values([3], [2, 1, 0], seeded);

        using Tensor detached = x.Detach();
        using Tensor fromDetached = detached * detached;
        // Detach keeps x's values but drops tracking, and anything computed from the detached
        // tensor is not tracked either.
        Assert.False(detached.RequiresGrad);
        Assert.False(fromDetached.RequiresGrad);
        Values([3], [1, 2, 3], detached);
    }

    [Fact]
    public void ImplicitSeedNeedsASingleElement()
    {
        using Tensor x = F32([1, 2], 2);
        x.RequiresGrad = true;
        using Tensor squared = x * x;
        // Without a seed, Backward needs a single-element output. squared has two elements, so the
        // call throws.
        Assert.Throws<InvalidOperationException>(() => squared.Backward());
    }

    [Fact]
    public void NoGradScopeRecordsNothing()
    {
        using Tensor x = F32([1, 2], 2);
        x.RequiresGrad = true;
        // Inside the scope x * x is not recorded even though x requires grad, and disposing the
        // scope turns grad mode back on.
        using (new NoGradScope())
        {
            Assert.False(GradMode.IsEnabled);
            using Tensor product = x * x;
            Assert.False(product.RequiresGrad);
            Values([2], [1, 4], product);
        }

        Assert.True(GradMode.IsEnabled);
        using Tensor recorded = x * x;
        Assert.True(recorded.RequiresGrad);
    }

    [Fact]
    public void ParameterMarksItsTensorTrainable()
    {
        Tensor value = F32([3], 1);
        using var parameter = new Parameter(value);
        // Wrapping a tensor in a Parameter sets RequiresGrad on that same tensor, and Parameters()
        // yields the parameter itself as its only entry.
        Assert.True(value.RequiresGrad);
        Assert.Same(parameter, Assert.Single(parameter.Parameters()));
        using Tensor loss = (parameter.Value * parameter.Value).Sum();
        loss.Backward();
        using Tensor grad = parameter.Value.Grad();
        // The loss is v², whose gradient is 2v, so v = 3 gives 6.
        Values([1], [6], grad);
    }

    [Fact]
    public void AutocastScopeAcceptsOnlyReducedPrecision()
    {
        // Full-precision dtypes are rejected with ArgumentException.
        Assert.Throws<ArgumentException>(() => new AutocastScope(Dtype.Float32));
        Assert.Throws<ArgumentException>(() => new AutocastScope(Dtype.Float64));
    }

    [Fact]
    public void AutocastCastsInsideAScopeOnly()
    {
        using Tensor x = F32([1, 2, 3], 3);
        using Tensor half = Tensor.FromArray([1.5, 2.5], [2], Dtype.Float16);
        using Tensor ints = Tensor.FromArray<int>([1, 2], [2]);
        // Outside a scope, Cast and FullPrecision return the very same instance.
        Assert.False(Autocast.IsEnabled);
        Assert.Same(x, Autocast.Cast(x));
        Assert.Same(half, Autocast.FullPrecision(half));

        x.RequiresGrad = true;
        using (new AutocastScope(Dtype.BFloat16))
        {
            Assert.Equal(Dtype.BFloat16, Autocast.ComputeDtype);
            using Tensor compute = Autocast.Cast(x);
            Assert.Equal(Dtype.BFloat16, compute.Dtype);
            Assert.Same(ints, Autocast.Cast(ints));
            using Tensor widened = Autocast.FullPrecision(half);
            Assert.Equal(Dtype.Float32, widened.Dtype);
            Values([2], [1.5, 2.5], widened);
            Assert.Same(x, Autocast.FullPrecision(x));

            // The cast is a graph node: the gradient reaches the Float32 source.
            using Tensor total = compute.Sum();
            total.Backward();
        }

        using Tensor grad = x.Grad();
        // The gradient of a sum is 1 for each element, and it reaches x through the cast. Once the
        // scope is disposed, ComputeDtype is null again.
        Values([3], [1, 1, 1], grad);
        Assert.Null(Autocast.ComputeDtype);
    }

    [Fact]
    public void CastConvertsTheElementType()
    {
        using Tensor x = F32([1.7, -1.7, 2], 3);
        using Tensor ints = x.Cast(Dtype.Int32);
        using Tensor flags = x.Cast(Dtype.Bool);
        // Conversion to Int32 truncates toward zero, so 1.7 gives 1 and -1.7 gives -1. Conversion
        // to Bool maps every nonzero value to true.
        Assert.Equal([1, -1, 2], ints.ToArray<int>());
        Assert.Equal([true, true, true], flags.ToArray<bool>());
        using Tensor longs = x.To(ScalarType.Long);
        using Tensor bits = F32([1], 1).View(ScalarType.Int);
        Assert.Equal([1L, -1L, 2L], longs.ToArray<long>());
        // To converts values the way Cast does. View reinterprets the stored Float32 bits as Int32
        // without converting, so the result is the raw bit pattern rather than 1.
        Assert.Equal([0x3F800000], bits.ToArray<int>());
    }
}
