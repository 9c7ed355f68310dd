/*
 * Tests the core types beneath Tensor: seeded RandomState draws and the scoped process default,
 * Device equality and printing, release of ScorchHandle through DisposeScope and Dispose,
 * ScorchOp.Invoke wrapping raw Operators calls, and Shape value semantics. Tests that replace
 * RandomState.Default put the original back before returning, because it is process-wide state.
 */
using Axiom.Memory;
using Scorch.Bindings;
using static Axiom.Core.Tests.Check;

namespace Axiom.Core.Tests;

public class CoreTypeTests
{
    [Fact]
    public void SeedReproducesEveryDraw()
    {
        var first = new RandomState(7);
        var second = new RandomState(7);
        // With equal seeds, the same sequence of calls yields identical uniform, normal and
        // permutation draws.
        double[] draws = [first.NextUniform(2, 3), first.NextNormal(0, 1), first.NextNormal(10, 2)];
        Assert.Equal(draws, new[] { second.NextUniform(2, 3), second.NextNormal(0, 1), second.NextNormal(10, 2) });
        Assert.InRange(draws[0], 2, 3);
        int[] permutation = first.Permutation(10);
        Assert.Equal(permutation, second.Permutation(10));
        // Sorting the permutation gives 0 through 9, so every index appears exactly once.
        Assert.Equal(Enumerable.Range(0, 10), permutation.Order());

        // Threads drawing from the process default at once leave it drawing.
        Thread[] threads = [.. Enumerable.Range(0, 8).Select(_ => new Thread(() =>
        {
            // Eight threads make eight million concurrent draws from the shared default.
            // Afterwards, two successive draws must still differ.
            for (int i = 0; i < 1_000_000; i++)
            {
                RandomState.Default.NextUniform(0, 1);
            }
        }))];
        Array.ForEach(threads, thread => thread.Start());
        Array.ForEach(threads, thread => thread.Join());
        Assert.NotEqual(RandomState.Default.NextUniform(0, 1), RandomState.Default.NextUniform(0, 1));
    }

    [Fact]
    public void RandomStateScopesNestAndRestore()
    {
        RandomState process = RandomState.Default;
        // Each scope installs a state with its seed as the default and restores the previous
        // default on dispose, so nested scopes unwind from 2 to 1 and then back to the process
        // state.
        using (var outer = new RandomStateScope(1))
        {
            Assert.Same(outer.State, RandomState.Default);
            using (new RandomStateScope(2))
            {
                Assert.Equal(2, RandomState.Default.Seed);
            }

            Assert.Equal(1, RandomState.Default.Seed);
        }

        Assert.Same(process, RandomState.Default);
        var replacement = new RandomState(5);
        RandomState.Default = replacement;
        Assert.Same(replacement, RandomState.Default);
        // Assigning Default directly is not scoped, so the original must be restored by hand.
        RandomState.Default = process;
    }

    [Fact]
    public void DevicesCompareAndPrint()
    {
        Assert.Equal(Device.Cpu, Device.Cpu);
        Assert.Equal(Device.Cuda(1), Device.Cuda(1));
        Assert.NotEqual(Device.Cuda(0), Device.Cuda(1));
        Assert.True(Device.Cpu != Device.Cuda());
        Assert.Equal("cpu", Device.Cpu.ToString());
        Assert.Equal("cuda:1", Device.Cuda(1).ToString());
        // The device index is range-checked, and 128 overflows.
        Assert.Throws<OverflowException>(() => Device.Cuda(128));

        using Tensor onCuda = Tensor.Full([2], 3, Dtype.Float32, Device.Cuda(0));
        using Tensor doubled = onCuda + onCuda;
        // The result stays on its inputs' device, and Values still reads it back.
        Assert.Equal(Device.Cuda(0), doubled.Device);
        Values([2], [6, 6], doubled);
    }

    [Fact]
    public void DisposeScopeDisposesWhatWasMintedInIt()
    {
        var released = new List<nint>();
        ScorchHandle kept;
        using (var scope = new DisposeScope())
        {
            // A handle created inside the scope is released when the scope ends unless it is moved
            // out with MoveToParent. Here handle 1 is released and handle 2 survives.
            _ = new ScorchHandle(1, released.Add);
            kept = new ScorchHandle(2, released.Add);
            scope.MoveToParent(kept);
        }

        Assert.Equal([1], released);
        kept.Dispose();
        // A second Dispose releases nothing more, so released ends as [1, 2].
        kept.Dispose();
        Assert.Equal([1, 2], released);
    }

    [Fact]
    public void InvokeOwnsEveryResult()
    {
        using ScorchHandle values = ScorchOp.Invoke(() => Operators.full(
            [3], new ScorchScalar { Tag = ScalarTag.F64, D = 2 }, ScalarType.Float, null, null, null));
        (ScorchHandle min, ScorchHandle max) = ScorchOp.Invoke(() => Operators.aminmax(values.Value, null, false));
        using (min)
        using (max)
        {
            // Every element is 2, so both min and max are 2.
            Assert.Equal(2.0, Operators.item(min.Value).D);
            Assert.Equal(2.0, Operators.item(max.Value).D);
        }
    }

    [Fact]
    public void ShapesCompareByValue()
    {
        var shape = new Shape(2, 3);
        Assert.Equal(new Shape(2, 3), shape);
        Assert.Equal(new Shape(2, 3).GetHashCode(), shape.GetHashCode());
        Assert.NotEqual(new Shape(3, 2), shape);
        Assert.Equal(6, shape.ElementCount);
        // A default Shape has no dimensions, so its element count is the empty product 1, and it
        // equals new Shape().
        Assert.Equal(1, default(Shape).ElementCount);
        Assert.Equal(new Shape(), default);
        Assert.Equal("[2, 3]", shape.ToString());
        // A negative dimension is rejected.
        Assert.Throws<ArgumentException>(() => new Shape(2, -1));
    }
}
