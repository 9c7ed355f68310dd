/*
 * Calls at least one operator from each family the tensor exposes, with inputs chosen so the
 * results are exact or have closed forms. The families are elementwise and special functions,
 * comparisons and bitwise operations, cumulative and ordering operations, linear algebra, sparse
 * layouts, the short-time Fourier transform and histograms. Along the way it checks that boolean
 * and index outputs read back as bool or long arrays and never carry a gradient.
 */
using Scorch.Bindings;
using static Axiom.Core.Tests.Check;

namespace Axiom.Core.Tests;

public class OperatorSurfaceTests
{
    [Fact]
    public void MembersFromEachFamily()
    {
        // Elementwise math and special functions.
        using Tensor x = Tensor.FromArray([1.0, 4, 9], [3], Dtype.Float64);
        using Tensor root = x.Sqrt();
        using Tensor logGamma = x.Lgamma();
        using Tensor erf = root.Sub(root).Erf();
        using Tensor clamped = x.ClampMin(2).ClampMax(5);
        Values([3], [1, 2, 3], root);
        // Lgamma(n) is ln((n − 1)!), so 1, 4 and 9 give ln 1, ln 6 and ln 8! = ln 40320.
        Values([3], [0, Math.Log(6), Math.Log(40320)], logGamma);
        // root minus itself is all zeros, and erf(0) = 0.
        Values([3], [0, 0, 0], erf);
        Values([3], [2, 4, 5], clamped);

        // Comparisons and bitwise.
        using Tensor greater = x.Gt(3);
        using Tensor lessEqual = x.Le(root);
        using Tensor bits = Tensor.FromArray<int>([12, 10], [2]).BitwiseAnd(6);
        Values([3], [0, 1, 1], greater);
        // Boolean results compare as 0 and 1. Only 1 ≤ 1 holds, since 4 > 2 and 9 > 3.
        Values([3], [1, 0, 0], lessEqual);
        Assert.Equal([false, true, true], greater.ToArray<bool>());
        // 12 & 6 = 4 and 10 & 6 = 2.
        Assert.Equal([4, 2], bits.ToArray<int>());

        // Cumulative, sort and topk.
        using Tensor unsorted = Tensor.FromArray([3.0, 1, 2], [3], Dtype.Float64);
        // Tracking gradients on the input lets the tests below show that index and boolean outputs
        // don't inherit the flag.
        unsorted.RequiresGrad = true;
        using Tensor cumsum = unsorted.Cumsum(0);
        using Tensor cumprod = unsorted.Cumprod(0);
        (Tensor sorted, Tensor order) = unsorted.Sort();
        (Tensor top, Tensor topIndices) = unsorted.Topk(2);
        Values([3], [3, 4, 6], cumsum);
        Values([3], [3, 3, 6], cumprod);
        Values([3], [1, 2, 3], sorted);
        // Sort is ascending: 1 sits at index 1, 2 at index 2 and 3 at index 0.
        Values([3], [1, 2, 0], order);
        Values([2], [3, 2], top);
        // Topk keeps the two largest values in descending order, together with their original
        // positions.
        Values([2], [0, 2], topIndices);
        Assert.Equal([1L, 2L, 0L], order.ToArray<long>());
        Assert.False(order.RequiresGrad);
        using Tensor argsort = unsorted.Argsort();
        using Tensor nonzero = unsorted.Nonzero();
        using Tensor finite = unsorted.Isfinite();
        using Tensor wide = F32([1, 2], 2).Cumsum(0, ScalarType.Double);
        Assert.Equal([1L, 2L, 0L], argsort.ToArray<long>());
        // Every element of [3, 1, 2] is non-zero, so all three indices come back.
        Assert.Equal([0L, 1L, 2L], nonzero.ToArray<long>());
        Assert.Equal([true, true, true], finite.ToArray<bool>());
        Assert.False(finite.RequiresGrad);
        // Passing a scalar type to Cumsum widens the Float32 input, so the result reads back as
        // double.
        Assert.Equal([1.0, 3.0], wide.ToArray<double>());

        // Linear algebra.
        using Tensor m = Tensor.FromArray([2.0, 1, 1, 3], [2, 2], Dtype.Float64);
        using Tensor inverse = m.Inverse();
        using Tensor det = m.Det();
        (Tensor _, Tensor singular, Tensor _) = m.Svd();
        (Tensor q, Tensor r) = m.Qr();
        using Tensor rebuilt = q.Matmul(r);
        // det = 2·3 − 1·1 = 5, and the inverse is [[3, −1], [−1, 2]] / 5.
        Values([2, 2], [0.6, -0.2, -0.2, 0.4], inverse);
        Values([], [5], det);
        // m is symmetric positive definite, so its singular values are its eigenvalues, the roots
        // of λ² − 5λ + 5.
        Values([2], [(5 + Math.Sqrt(5)) / 2, (5 - Math.Sqrt(5)) / 2], singular);
        // Q·R reproduces m, which checks the factorization without fixing the signs of Q and R.
        Values([2, 2], [2, 1, 1, 3], rebuilt);

        // Sparse conversion and back.
        using Tensor diagonal = Tensor.FromArray([1.0, 0, 0, 2], [2, 2], Dtype.Float64);
        using Tensor coo = diagonal.ToSparse();
        using Tensor csr = diagonal.ToSparseCsr();
        using Tensor blocks = diagonal.ToSparseBsr([1, 1]);
        using Tensor fromCoo = coo.ToDense();
        using Tensor fromCsr = csr.ToDense();
        using Tensor fromBlocks = blocks.ToDense();
        using Tensor stored = coo.Coalesce().Values();
        Values([2, 2], [1, 0, 0, 2], fromCoo);
        Values([2, 2], [1, 0, 0, 2], fromCsr);
        Values([2, 2], [1, 0, 0, 2], fromBlocks);
        // Coalescing leaves only the two stored non-zeros, in index order.
        Values([2], [1, 2], stored);

        // Short-time Fourier transform and its inverse.
        using Tensor signal = Tensor.FromArray([1.0, 2, 3, 4, 5, 6, 7, 8], [8], Dtype.Float64);
        using Tensor spectrum = signal.Stft(4, 2, returnComplex: true);
        using Tensor restored = spectrum.Istft(4, 2, center: false);
        // A frame of 4 with hop 2 round-trips all eight samples.
        Values([8], [1, 2, 3, 4, 5, 6, 7, 8], restored);

        // Histograms.
        using Tensor samples = F32([0.5, 1.5, 1.7, 3.2], 4);
        using Tensor histc = samples.Histc(4, 0, 4);
        (Tensor hist, Tensor edges) = samples.Histogram(2, [0.0, 4.0]);
        // Four unit bins over [0, 4) hold 0.5 in the first, 1.5 and 1.7 in the second, and 3.2 in
        // the fourth.
        Values([4], [1, 2, 0, 1], histc);
        Values([2], [3, 1], hist);
        // Two bins over [0, 4] give edges 0, 2 and 4, and counts 3 and 1.
        Values([3], [0, 2, 4], edges);
    }
}
