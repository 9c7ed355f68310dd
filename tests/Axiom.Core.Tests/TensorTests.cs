using Axiom.Core;

namespace Axiom.Core.Tests;

public class TensorTests
{
    [Fact]
    public void AddReadsBackTheElementwiseSum()
    {
        using Tensor left = Tensor.FromArray([1.0, 2.0, 3.0, 4.0], [2, 2], Dtype.Float32);
        using Tensor right = Tensor.FromArray([10.0, 20.0, 30.0, 40.0], [2, 2], Dtype.Float32);
        using Tensor sum = left.Add(right);

        Assert.Equal([11.0, 22.0, 33.0, 44.0], sum.ToArray());
        Assert.Equal([2L, 2L], sum.Shape);
    }
}
