/*
 * Covers the core tensor surface: creation and read-back, the ambient dtype scope, and elementwise
 * arithmetic with broadcasting. It also covers activations and comparisons, reductions, matrix
 * products, reshaping and joining, and indexing. Each group of positive cases has a rejection test
 * that records which exception a given misuse raises. Tensors are small, so the expected results
 * are written out in full.
 */
using static Axiom.Core.Tests.Check;

namespace Axiom.Core.Tests;

public class TensorTests
{
    [Fact]
    public void AddReadsBackTheElementwiseSum()
    {
        using Tensor left = Tensor.FromArray([1.0, 2.0, 3.0, 4.0], [2, 2], Dtype.Float32);
        using Tensor right = Tensor.FromArray([10.0, 20.0, 30.0, 40.0], [2, 2], Dtype.Float32);
        using Tensor sum = left.Add(right);

        // ToArray without a type argument returns doubles, even for Float32 storage.
        Assert.Equal([11.0, 22.0, 33.0, 44.0], sum.ToArray());
        Assert.Equal([2L, 2L], sum.Shape);
    }

    [Fact]
    public void CreatesTensorsAndReadsThemBack()
    {
        using Tensor zeros = Tensor.Zeros([2, 3], Dtype.Float32);
        Values([2, 3], new double[6], zeros);
        using Tensor full = Tensor.Full([2], 2.5, Dtype.Float64);
        Assert.Equal([2.5, 2.5], full.ToArray<double>());
        using Tensor like = full.FullLike(-1);
        Assert.Equal(Dtype.Float64, like.Dtype);
        Assert.Equal([-1.0, -1.0], like.ToArray());
        using Tensor half = Tensor.FromArray([0.5, 1.5], [2], Dtype.Float16);
        // 0.5 and 1.5 are exact in Float16, so they read back unchanged.
        Assert.Equal([0.5, 1.5], half.ToArray());
        using Tensor ints = Tensor.FromArray<int>([1, 2, 3, 4], [2, 2]);
        // The generic FromArray takes its dtype from the element type.
        Assert.Equal(Dtype.Int32, ints.Dtype);
        Assert.Equal([1, 2, 3, 4], ints.ToArray<int>());
        using Tensor flags = Tensor.FromArray<bool>([true], [1, 1]);
        Assert.True(flags.ToScalar<bool>());

        // Item goes through a double; ToScalar keeps every bit of an Int64.
        using Tensor large = Tensor.FromArray<long>([9007199254740993L], []);
        // 2^53 + 1 has no exact double, so Item rounds it to 2^53 while ToScalar<long> keeps it.
        Assert.Equal(9007199254740993L, large.ToScalar<long>());
        Assert.Equal(9007199254740992.0, large.Item());

        // Inside the scope, creation calls that omit a dtype use Float64.
        using (new DtypeScope(Dtype.Float64))
        {
            using Tensor ambient = Tensor.FromArray([1.0, 2.0], [2]);
            using Tensor ambientZeros = Tensor.Zeros([1]);
            using Tensor noise = Tensor.Randn([2000]);
            Assert.Equal(Dtype.Float64, ambient.Dtype);
            Assert.Equal(Dtype.Float64, ambientZeros.Dtype);
            Assert.Equal(Dtype.Float64, noise.Dtype);
            double[] drawn = noise.ToArray();
            // For 2000 standard normal draws the mean's spread is about 1/√2000 ≈ 0.022, so ±0.15
            // is a wide margin. The root mean square checks for unit variance.
            Assert.InRange(drawn.Average(), -0.15, 0.15);
            Assert.InRange(Math.Sqrt(drawn.Select(v => v * v).Average()), 0.9, 1.1);
        }
    }

    [Fact]
    public void CreationAndReadBackRejectWhatDoesNotFit()
    {
        // Three values can't fill a 2×2 shape.
        Assert.Throws<ArgumentException>(() => Tensor.FromArray([1.0, 2.0, 3.0], [2, 2], Dtype.Float32));
        // Outside any DtypeScope, a creation call that omits the dtype throws.
        Assert.Throws<InvalidOperationException>(() => Tensor.Zeros([2]));
        Assert.Throws<InvalidOperationException>(() => Tensor.FromArray([1.0], [1]));
        using Tensor floats = F32([1.0, 2.0], 2);
        // A typed read of Float32 storage as double fails rather than converting.
        Assert.Throws<InvalidOperationException>(() => floats.ToArray<double>());
        // ToScalar and Item both fail on this two-element Float32 tensor.
        Assert.Throws<InvalidOperationException>(() => floats.ToScalar<int>());
        Assert.Throws<InvalidOperationException>(() => floats.Item());
    }

    [Fact]
    public void ElementwiseArithmeticBroadcasts()
    {
        using Tensor column = F32([1, 2], 2, 1);
        using Tensor row = F32([10, 20, 30], 3);
        using Tensor sum = column + row;
        using Tensor difference = column - row;
        using Tensor product = column * row;
        using Tensor negated = -column;

        // [2, 1] and [3] broadcast to [2, 3], so each row combines its own value with 10, 20 and
        // 30.
        Values([2, 3], [11, 21, 31, 12, 22, 32], sum);
        Values([2, 3], [-9, -19, -29, -8, -18, -28], difference);
        Values([2, 3], [10, 20, 30, 20, 40, 60], product);
        Values([2, 1], [-1, -2], negated);

        using Tensor empty = Tensor.Zeros([0], Dtype.Float32);
        using Tensor stillEmpty = empty + F32([1], 1);
        // A zero-length dim broadcast against size 1 stays zero-length.
        Values([0], [], stillEmpty);
    }

    [Fact]
    public void ActivationsAndComparisons()
    {
        using Tensor x = Tensor.FromArray([-1.0, 0.0, 2.0], [3], Dtype.Float64);
        using Tensor relu = x.Relu();
        using Tensor gelu = x.Gelu();
        using Tensor silu = x.Silu();
        Values([3], [0, 0, 2], relu);
        // GELU(x) = x·Φ(x), which gives −1·0.158655 and 2·0.977250.
        Values([3], [-0.158655, 0, 1.954500], gelu);
        // SiLU(x) = x / (1 + e^(−x)), so SiLU(−1) = −1 / (1 + e) ≈ −0.268941.
        Values([3], [-0.268941, 0, 1.761594], silu);

        using Tensor logits = Tensor.FromArray([0.0, Math.Log(3)], [1, 2], Dtype.Float64);
        using Tensor softmax = logits.Softmax(1);
        using Tensor logSoftmax = logits.LogSoftmax(1);
        // The exponentials 1 and 3 normalise to 1/4 and 3/4.
        Values([1, 2], [0.25, 0.75], softmax);
        Values([1, 2], [Math.Log(0.25), Math.Log(0.75)], logSoftmax);

        using Tensor a = F32([1, 2, 3, 100], 4);
        using Tensor b = F32([1, 5, 3, 100.0005], 4);
        using Tensor equal = a.Eq(b);
        Assert.Equal(Dtype.Bool, equal.Dtype);
        // 100.0005 is distinct from 100 in Float32, so Eq reports false at that position.
        Assert.Equal([true, false, true, false], equal.ToArray<bool>());
        Assert.False(a.AllEqual(b));
        Assert.True(a.AllEqual(a));
        using Tensor square = a.Reshape(2, 2);
        // Same values but a different shape make AllEqual false.
        Assert.False(a.AllEqual(square));
        using Tensor near = F32([1, 2.00001, 3, 100.0005], 4);
        using Tensor far = F32([1, 2, 3, 100.01], 4);
        Assert.True(a.AllClose(near));
        // A gap of 0.0005 at 100 is within AllClose's tolerance, but a gap of 0.01 is not.
        Assert.False(a.AllClose(far));
    }

    [Fact]
    public void ElementwiseRejectsMixedDtypesAndUnbroadcastableShapes()
    {
        using Tensor floats = F32([1, 2, 3, 4, 5, 6], 2, 3);
        using Tensor doubles = Tensor.FromArray([1.0, 2, 3], [3], Dtype.Float64);
        using Tensor four = F32([1, 2, 3, 4], 4);
        // Float32 and Float64 are not promoted to a common type.
        Assert.Throws<ArgumentException>(() => floats.Add(doubles));
        // Trailing dims of 3 and 4 can't broadcast.
        Assert.Throws<ArgumentException>(() => floats * four);
    }

    [Fact]
    public void ReductionsOverDims()
    {
        using Tensor x = F32([1, 5, 3, 4, 2, 6], 2, 3);
        using Tensor rowSums = x.Sum(1);
        using Tensor columnSums = x.Sum([0], keepdim: true);
        using Tensor total = x.Sum();
        using Tensor wide = x.Sum(1, dtype: Scorch.Bindings.ScalarType.Double);
        using Tensor means = x.Mean(0);
        using Tensor mean = x.Mean();
        using Tensor maxima = x.Amax([1]);
        using Tensor keptMaxima = x.Amax([-1], keepDim: true);
        using Tensor argmax = x.Argmax();
        using Tensor rowArgmax = x.Argmax(1);
        using Tensor argmin = x.Argmin(0, keepdim: true);

        // x is [[1, 5, 3], [4, 2, 6]], so the row sums are 9 and 12.
        Values([2], [9, 12], rowSums);
        Values([1, 3], [5, 7, 9], columnSums);
        Values([], [21], total);
        // A dtype argument makes the sum come back as Float64.
        Assert.Equal(Dtype.Float64, wide.Dtype);
        Values([3], [2.5, 3.5, 4.5], means);
        Values([], [3.5], mean);
        Values([2], [5, 6], maxima);
        Values([2, 1], [5, 6], keptMaxima);
        // Without a dim, Argmax indexes the flattened tensor, where 6 is element 5.
        Assert.Equal(5L, argmax.ToScalar<long>());
        Assert.Equal([1L, 2L], rowArgmax.ToArray<long>());
        Assert.Equal([1L, 3L], argmin.Shape);
        // Per column, the smallest values 1, 2 and 3 sit in rows 0, 1 and 0; keepdim leaves shape
        // [1, 3].
        Assert.Equal([0L, 1L, 0L], argmin.ToArray<long>());
    }

    [Theory]
    [InlineData(new long[] { 2 })]
    [InlineData(new long[] { 1, -1 })]
    public void ReductionRejectsBadDims(long[] dims)
    {
        using Tensor x = F32([1, 2, 3, 4, 5, 6], 2, 3);
        // Dim 2 is out of range for a rank-2 tensor, and 1 and −1 name the same dim twice.
        Assert.Throws<ArgumentException>(() => x.Sum(dims));
    }

    [Fact]
    public void MatrixProducts()
    {
        using Tensor a = F32([1, 2, 3, 4, 5, 6], 2, 3);
        using Tensor b = F32([1, 0, 0, 1, 1, 1], 3, 2);
        using Tensor vector = F32([1, 1], 2);
        using Tensor vectorMatrix = vector.Matmul(a);
        using Tensor matrixMatrix = a.Matmul(b);
        using Tensor batch = Tensor.Stack([a, a]);
        using Tensor batched = batch.Matmul(b);

        // A vector on the left acts as a row, so [1, 1] times a sums a's rows to [5, 7, 9].
        Values([3], [5, 7, 9], vectorMatrix);
        // Row 0 of a times b is [1 + 3, 2 + 3] = [4, 5].
        Values([2, 2], [4, 5, 10, 11], matrixMatrix);
        // Each slice of the [2, 2, 3] batch is multiplied by the same b.
        Values([2, 2, 2], [4, 5, 10, 11, 4, 5, 10, 11], batched);
        // [2, 3] × [2, 3] has mismatched inner sizes, 3 and 2.
        Assert.Throws<ArgumentException>(() => a.Matmul(a));
    }

    [Fact]
    public void ReshapeStackAndCat()
    {
        using Tensor a = F32([1, 2, 3, 4, 5, 6], 2, 3);
        using Tensor b = F32([7, 8, 9, 10, 11, 12], 2, 3);
        using Tensor reshaped = a.Reshape(3, -1);
        using Tensor stacked = Tensor.Stack([a, b], dim: 1);
        using Tensor rows = Tensor.Cat([a, b]);
        using Tensor columns = Tensor.Cat([a, b], dim: -1);

        // −1 is inferred as 6 / 3 = 2.
        Values([3, 2], [1, 2, 3, 4, 5, 6], reshaped);
        // Stacking on dim 1 pairs row i of a with row i of b.
        Values([2, 2, 3], [1, 2, 3, 7, 8, 9, 4, 5, 6, 10, 11, 12], stacked);
        Values([4, 3], [1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12], rows);
        // Cat on dim −1 appends b's columns after a's, row by row.
        Values([2, 6], [1, 2, 3, 7, 8, 9, 4, 5, 6, 10, 11, 12], columns);
    }

    [Fact]
    public void ReshapeAndJoiningRejectWhatDoesNotFit()
    {
        using Tensor a = F32([1, 2, 3, 4, 5, 6], 2, 3);
        using Tensor doubles = Tensor.FromArray([1.0, 2, 3, 4, 5, 6], [2, 3], Dtype.Float64);
        using Tensor flat = F32([1, 2, 3, 4, 5, 6], 6);
        // 4 × 2 = 8 doesn't match the 6 elements.
        Assert.Throws<ArgumentException>(() => a.Reshape(4, 2));
        // Only one dim can be inferred.
        Assert.Throws<ArgumentException>(() => a.Reshape(-1, -1));
        Assert.Throws<ArgumentException>(() => Tensor.Cat([]));
        Assert.Throws<ArgumentException>(() => Tensor.Cat([a, doubles]));
        // Stack needs equal shapes, and [2, 3] differs from [6].
        Assert.Throws<ArgumentException>(() => Tensor.Stack([a, flat]));
    }

    [Fact]
    public void GatherIndexSelectAndSelect()
    {
        using Tensor x = F32([1, 2, 3, 4], 2, 2);
        using Tensor pointwise = Tensor.FromArray<long>([0, 0, 1, 0], [2, 2]);
        using Tensor reversed = Tensor.FromArray<long>([1, 0], [2]);
        using Tensor gathered = x.Gather(1, pointwise);
        using Tensor selectedColumns = x.IndexSelect(-1, reversed);
        using Tensor column = x.Select(1, 0);

        // Gather on dim 1 reads x[i][index[i][j]], so row 1 takes columns 1 and 0, giving 4 and 3.
        Values([2, 2], [1, 1, 4, 3], gathered);
        // Dim −1 is the column dim, and the index [1, 0] swaps the columns.
        Values([2, 2], [2, 1, 4, 3], selectedColumns);
        // Select(1, 0) takes column 0 and removes that dim.
        Values([2], [1, 3], column);
    }

    [Fact]
    public void IndexingRejectsBadIndices()
    {
        using Tensor x = F32([1, 2, 3, 4], 2, 2);
        using Tensor ints = Tensor.FromArray<int>([0, 1], [2]);
        using Tensor matrix = Tensor.FromArray<long>([0, 1, 1, 0], [2, 2]);
        using Tensor vector = Tensor.FromArray<long>([0], [1]);
        // Gather refuses this index, which is Int32 and one rank lower than x.
        Assert.Throws<ArgumentException>(() => x.Gather(0, ints));
        // IndexSelect refuses a two-dimensional index.
        Assert.Throws<ArgumentException>(() => x.IndexSelect(0, matrix));
        // Dim 2 doesn't exist on a 2-D tensor.
        Assert.Throws<ArgumentException>(() => x.IndexSelect(2, vector));
        // For Select, an out-of-range dim raises InvalidOperationException, whereas IndexSelect
        // raises ArgumentException.
        Assert.Throws<InvalidOperationException>(() => x.Select(2, 0));
    }
}
