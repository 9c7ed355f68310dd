using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Axiom.Memory;

using Scorch.Bindings;

namespace Axiom.Core;

/// <summary>
/// A tensor: an n-dimensional array executed and differentiated by the Scorch runtime.
/// </summary>
/// <remarks>
/// <para>
/// A tensor holds a runtime handle plus its shape and <see cref="Dtype"/>. That metadata is captured
/// when the tensor is created; queries against a handle — shape, rank, element count — are answered
/// by the runtime and cached here, so reading the metadata never round-trips through the runtime.
/// An empty shape is a scalar: one element with no dimensions.
/// </para>
/// <para>
/// Ownership: a tensor owns its runtime handle and releases it when disposed. The arithmetic and
/// reduction operations defined in this file return new tensors whose results the caller owns and
/// must dispose; their inputs are borrowed and remain owned by their creators. Passing an undisposed
/// tensor to an operation never invalidates it.
/// </para>
/// </remarks>
public sealed class Tensor : IDisposable
{
    /// <summary>
    /// This tensor owns the handle and releases it in Dispose. Code that passes handle.Value to the
    /// runtime keeps the tensor reachable until the call returns, either through GC.KeepAlive or by
    /// using the tensor again afterwards.
    /// </summary>
    private readonly ScorchHandle handle;
    /// <summary>
    /// The shape is set in the constructor and never written afterwards. Shape, Rank and Count are
    /// all answered from it, so reading metadata never queries the runtime.
    /// </summary>
    private readonly long[] shape;

    /// <summary>
    /// A cached copy of the runtime's gradient flag. Produce reads it from every operand to decide
    /// whether a result requires a gradient, so it must stay in step with the handle. The
    /// constructor and the RequiresGrad setter are the only places that write it.
    /// </summary>
    private bool requiresGrad;
    /// <summary>
    /// Scaled dot-product attention: <c>softmax(Query·Key<sup>T</sup>/sqrt(E) + mask)·Value</c>.
    /// </summary>
    public Tensor ScaledDotProductAttention(
        Tensor key,
        Tensor value,
        Tensor mask = null,
        double? scale = null)
    {
        ArgumentNullException.ThrowIfNull(key, nameof(key));
        ArgumentNullException.ThrowIfNull(value, nameof(value));
        RequireSameKind(key, "scaled_dot_product_attention");
        RequireSameKind(value, "scaled_dot_product_attention");

        // A zero handle stands for no mask.
        IntPtr maskHandle = mask is null ? IntPtr.Zero : mask.handle.Value;
        // A null scale is forwarded unchanged, leaving the scaling to the runtime's default.
        ScorchHandle result = ScorchOp.Invoke(() => Operators.scaled_dot_product_attention(
            handle.Value, key.handle.Value, value.handle.Value, maskHandle,
            0.0, false, scale, false));
        // The mask's raw handle value was taken before the runtime call. This keeps the mask
        // object reachable until that call has returned, so its handle is not released while the
        // runtime may still be reading it.
        GC.KeepAlive(mask);

        // A supplied mask joins the operands, so a mask that requires a gradient marks the result
        // too. The shape is read back from the runtime rather than computed here.
        return mask is null
            ? FromInvocation(result, Dtype, Device, this, key, value)
            : FromInvocation(result, Dtype, Device, this, key, value, mask);
    }
    /// <summary>
    /// Converts the tensor to another element type, producing a copy of the data in the requested type.
    /// </summary>
    /// <param name="dtype">The element type to convert to.</param>
    /// <returns>A new tensor of the same shape stored in <paramref name="dtype"/>.</returns>
    public Tensor Cast(Dtype dtype) =>
        Produce(ScorchOp.Invoke(() => Operators.to_dtype(handle.Value, dtype.Raw, false, true, null)),
            dtype, Device, (long[])shape.Clone(), this);

    /// <summary>
    /// Reports whether every element is finite — no entry is infinite or NaN.
    /// </summary>
    /// <remarks>
    /// Used internally to detect exploding gradients before an optimizer step. A non-finite gradient
    /// would push a weight to <c>NaN</c> or <c>±∞</c>, and once a weight is non-finite the model's
    /// outputs are non-finite too; gradient clipping on its own cannot recover from that, so callers
    /// check first and discard such a gradient instead.
    /// </remarks>
    internal bool AllFinite()
    {
        // Both intermediate handles are disposed when the method exits, also when a runtime call
        // throws. Only the boolean leaves this method.
        using var finite = ScorchOp.Invoke(() => Operators.isfinite(handle.Value));
        using var all = ScorchOp.Invoke(() => Operators.all(finite.Value));
        // all reduces to a single element, which is what is_nonzero reads, so the answer is true
        // only when every element passed isfinite.
        bool result = Operators.is_nonzero(all.Value);
        // This tensor's handle went to the runtime as a raw pointer value. Keeping the object
        // reachable until here stops that handle from being released before isfinite has read it.
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Stacks tensors along a new dimension.
    /// </summary>
    /// <param name="tensors">The tensors to stack. Each must have the same shape, <see cref="Dtype"/>, and device.</param>
    /// <param name="dim">
    /// The index of the new dimension in the result. It may range from <c>-(rank + 1)</c> through <c>rank</c>,
    /// where rank is the shape of each input; a negative value counts from the end. The default, 0, places
    /// the inputs contiguously along a new leading dimension.
    /// </param>
    /// <returns>A new tensor whose every dimension is that of the inputs, with the new one of length <c>tensors.Count</c>.</returns>
    public static Tensor Stack(IReadOnlyList<Tensor> tensors, long dim = 0)
    {
        // Validation comes first, so an empty list, a null entry or a mismatch throws before any
        // runtime work.
        Tensor[] inputs = Validate(tensors, "stack", requireSameShape: true);
        IntPtr[] handles = Handles(inputs);
        // For example, stacking three tensors of shape (2, 3) gives (3, 2, 3) at dim 0 and (2, 3,
        // 3) at dim 2 or -1.
        ScorchHandle result = ScorchOp.Invoke(() => Operators.stack(handles, dim));
        // The handles array holds raw pointer values only. Keeping the inputs array reachable
        // across the call stops any tensor whose handle appears there from being released
        // mid-call.
        GC.KeepAlive(inputs);
        // The dtype and device come from the first tensor, which Validate has checked against all
        // the others. Every input is an operand, so a single input that requires a gradient marks
        // the stacked result.
        return FromInvocation(result, inputs[0].Dtype, inputs[0].Device, inputs);
    }

    /// <summary>
    /// Concatenates tensors along an existing dimension.
    /// </summary>
    /// <param name="tensors">
    /// The tensors to concatenate. Each must share the first tensor's <see cref="Dtype"/> and device, and
    /// must agree with it in every dimension other than <paramref name="dim"/>.
    /// </param>
    /// <param name="dim">The dimension to concatenate along. It may be negative, counting from the end.</param>
    /// <returns>
    /// A new tensor of the common rank whose shape equals the inputs' except along <paramref name="dim"/>,
    /// where the lengths are summed.
    /// </returns>
    public static Tensor Cat(IReadOnlyList<Tensor> tensors, long dim = 0)
    {
        // Shapes are not compared here. Agreement off the join dimension is left to the runtime.
        Tensor[] inputs = Validate(tensors, "cat", requireSameShape: false);
        IntPtr[] handles = Handles(inputs);
        // For example, shapes (2, 3) and (4, 3) joined along dim 0 give (6, 3), while along dim 1
        // they disagree off the join dimension.
        ScorchHandle result = ScorchOp.Invoke(() => Operators.cat(handles, dim));
        GC.KeepAlive(inputs);
        // The shape is read back from the runtime rather than summed here.
        return FromInvocation(result, inputs[0].Dtype, inputs[0].Device, inputs);
    }

    /// <summary>
    /// Applies requirements shared by <see cref="Stack"/> and <see cref="Cat"/>: at least one tensor,
    /// no nulls, and matching dtype and device. Whether shapes must also match differs — stacking a new
    /// dimension needs identical shapes, while concatenating only needs agreement off the join dimension.
    /// </summary>
    private static Tensor[] Validate(IReadOnlyList<Tensor> tensors, string op, bool requireSameShape)
    {
        ArgumentNullException.ThrowIfNull(tensors, nameof(tensors));
        // An empty list is rejected here because the result's dtype and device are both taken from
        // the first tensor.
        if (tensors.Count == 0)
            throw new ArgumentException(op + " requires at least one tensor.", nameof(tensors));

        // Copying into an array fixes which tensors are used. The handles and the operands passed
        // on later both come from this array, not from the caller's list.
        var inputs = new Tensor[tensors.Count];
        // The first tensor is the reference for dtype, device and shape. Null-checking it here
        // gives the same exception a null later in the list would give.
        Tensor first = tensors[0] ?? throw new ArgumentNullException(nameof(tensors));
        // The loop starts at index 0, so the first tensor is compared with itself, which always
        // passes, and is still copied into inputs.
        for (int i = 0; i < inputs.Length; i++)
        {
            Tensor tensor = tensors[i] ?? throw new ArgumentNullException(nameof(tensors));
            if (tensor.Dtype != first.Dtype)
                throw new ArgumentException(
                    $"{op} requires matching dtypes, got {first.Dtype} and {tensor.Dtype}.", nameof(tensors));
            if (tensor.Device != first.Device)
                throw new ArgumentException(op + " requires all tensors on the same device.", nameof(tensors));
            // Shapes are compared element by element, so a difference in rank also fails. For
            // example, (2, 3) and (2, 3, 1) are rejected even though they hold the same number of
            // elements.
            if (requireSameShape && !tensor.shape.AsSpan().SequenceEqual(first.shape))
                throw new ArgumentException(op + " requires all tensors to share the same shape.", nameof(tensors));

            inputs[i] = tensor;
        }

        return inputs;
    }

    /// <summary>Collects the runtime handles of the operands, in order, for a variadic invocation.</summary>
    private static IntPtr[] Handles(Tensor[] operands)
    {
        // The runtime receives the handles in operand order. For stack and cat that is also the
        // order of the pieces along the new or joined dimension.
        var raw = new IntPtr[operands.Length];
        for (int i = 0; i < operands.Length; i++)
            raw[i] = operands[i].handle.Value;

        return raw;
    }
    /// <summary>
    /// Applies a 2-D convolution.
    /// </summary>
    /// <param name="weight">
    /// The kernels, with shape <c>(outChannels, inChannels / groups, kernelH, kernelW)</c>. The input's
    /// channel count must equal <c>inChannels</c>.
    /// </param>
    /// <param name="bias">Optional bias of shape <c>(outChannels)</c>; when <see langword="null"/> the result is unbiased.</param>
    /// <param name="stride">The sampling stride per spatial axis, given as one value per axis. <see langword="null"/> means 1.</param>
    /// <param name="padding">Zero padding added per spatial axis, given as one value per axis. <see langword="null"/> means none.</param>
    /// <param name="dilation">The kernel spacing per spatial axis, given as one value per axis. <see langword="null"/> means 1.</param>
    /// <param name="groups">The number of channel groups; 1 is an ordinary convolution.</param>
    /// <returns>The convolved tensor, of shape <c>(batch, outChannels, height, width)</c>.</returns>
    /// <exception cref="ArgumentException">
    /// The input or weight is not four-dimensional, an axis-hyperparameter array does not have
    /// 1 or 2 entries, <paramref name="groups"/> is not positive, channels do not divide
    /// evenly by <paramref name="groups"/>, or the geometry yields a non-positive output dimension.
    /// </exception>
    public Tensor Conv2d(
        Tensor weight,
        Tensor bias = null,
        long[] stride = null,
        long[] padding = null,
        long[] dilation = null,
        long groups = 1)
    {
        ArgumentNullException.ThrowIfNull(weight, nameof(weight));
        // Each hyperparameter is expanded to two entries before any use. A one-entry array such as
        // [2] becomes [2, 2], and null becomes the fallback pair: [1, 1] for stride and dilation,
        // [0, 0] for padding. A third entry throws.
        long[] strides = Spatial(stride, 1, nameof(stride));
        long[] pads = Spatial(padding, 0, nameof(padding));
        long[] dilations = Spatial(dilation, 1, nameof(dilation));

        // The result shape is computed before the runtime call, so if ShapeMath throws, no runtime
        // result is created.
        long[] resultShape = ShapeMath.Conv2d(shape, weight.shape, strides, pads, dilations, groups);
        // The bias is optional; a zero handle stands for no bias.
        IntPtr biasHandle = bias is null ? IntPtr.Zero : bias.handle.Value;
        ScorchHandle result = ScorchOp.Invoke(() => Operators.conv2d(
            handle.Value, weight.handle.Value, biasHandle, strides, pads, dilations, groups));

        // The bias joins the operands only when it is present. Passing weight and bias to Produce
        // after the call also keeps them reachable until the runtime has finished with their raw
        // handles.
        return bias is null
            ? Produce(result, Dtype, Device, resultShape, this, weight)
            : Produce(result, Dtype, Device, resultShape, this, weight, bias);
    }

    /// <summary>
    /// Applies 2-D max pooling.
    /// </summary>
    /// <param name="kernelSize">The pooling window's height and width. A single value is repeated for both axes.</param>
    /// <param name="stride">The stride per spatial axis. <see langword="null"/> means the stride equals the kernel size.</param>
    /// <param name="padding">Implicit padding per spatial axis. <see langword="null"/> means none.</param>
    /// <param name="dilation">The spacing between window elements per spatial axis. <see langword="null"/> means 1.</param>
    /// <param name="ceilMode">When true, size the output with ceiling rather than floor division.</param>
    /// <returns>The pooled tensor, of shape <c>(batch, channels, height, width)</c>.</returns>
    /// <exception cref="ArgumentException">
    /// The input is not four-dimensional, an axis-hyperparameter array does not have
    /// 1 or 2 entries, or the settings yield a non-positive output dimension.
    /// </exception>
    public Tensor MaxPool2d(
        long[] kernelSize,
        long[] stride = null,
        long[] padding = null,
        long[] dilation = null,
        bool ceilMode = false)
    {
        // kernelSize has no default, so it is rejected when null instead of falling back. The
        // fallback of 0 passed to Spatial is therefore never used.
        ArgumentNullException.ThrowIfNull(kernelSize, nameof(kernelSize));
        long[] kernel = Spatial(kernelSize, 0, nameof(kernelSize));
        // A missing stride reuses the expanded kernel array, so a kernel of [3] also gives a
        // stride of [3, 3]. Both names then refer to the same array, which this method does not
        // change.
        long[] strides = stride is null ? kernel : Spatial(stride, 0, nameof(stride));
        long[] pads = Spatial(padding, 0, nameof(padding));
        long[] dilations = Spatial(dilation, 1, nameof(dilation));

        // The shape is computed from the same expanded arrays the runtime receives, so both work
        // from identical parameters.
        long[] resultShape = ShapeMath.Pool2d(shape, kernel, strides, pads, dilations, ceilMode);
        ScorchHandle result = ScorchOp.Invoke(() => Operators.max_pool2d(
            handle.Value, kernel, strides, pads, dilations, ceilMode));

        return Produce(result, Dtype, Device, resultShape, this);
    }
    /// <summary>
    /// Applies a 1-D convolution.
    /// </summary>
    /// <param name="weight">The kernels, with shape <c>(outChannels, inChannels / groups, kernelSize)</c>.</param>
    /// <param name="bias">Optional bias of shape <c>(outChannels)</c>; when <see langword="null"/> the result is unbiased.</param>
    /// <param name="stride">The sampling stride. <see langword="null"/> means 1.</param>
    /// <param name="padding">Zero padding added. <see langword="null"/> means none.</param>
    /// <param name="dilation">The spacing between kernel elements. <see langword="null"/> means 1.</param>
    /// <param name="groups">The number of channel groups; 1 is an ordinary convolution.</param>
    /// <returns>The convolved tensor of shape <c>(batch, outChannels, outLength)</c>.</returns>
    /// <exception cref="ArgumentException">
    /// The input or weight is not three-dimensional, channels do not divide evenly by
    /// <paramref name="groups"/>, or the geometry yields a non-positive output length.
    /// </exception>
    public Tensor Conv1d(
        Tensor weight,
        Tensor bias = null,
        long[] stride = null,
        long[] padding = null,
        long[] dilation = null,
        long groups = 1)
    {
        ArgumentNullException.ThrowIfNull(weight, nameof(weight));
        // The 1-D helpers accept only one entry per hyperparameter, so a pair such as [2, 2]
        // throws. Null becomes [1] for stride and dilation and [0] for padding.
        long[] strides = Spatial1d(stride, 1, nameof(stride));
        long[] pads = Spatial1d(padding, 0, nameof(padding));
        long[] dilations = Spatial1d(dilation, 1, nameof(dilation));

        // The shape is computed before the runtime call, as in Conv2d.
        long[] resultShape = ShapeMath.Conv1d(shape, weight.shape, strides, pads, dilations, groups);
        IntPtr biasHandle = bias is null ? IntPtr.Zero : bias.handle.Value;
        ScorchHandle result = ScorchOp.Invoke(() => Operators.conv1d(
            handle.Value, weight.handle.Value, biasHandle, strides, pads, dilations, groups));

        return bias is null
            ? Produce(result, Dtype, Device, resultShape, this, weight)
            : Produce(result, Dtype, Device, resultShape, this, weight, bias);
    }
    /// <summary>
    /// Applies a 2-D transposed convolution (the "deconvolution" gradient of a convolution).
    /// </summary>
    /// <param name="weight">
    /// The kernels, with shape <c>(inChannels, outChannels / groups, kernelH, kernelW)</c> — note
    /// the leading dimension is the input channel count, the reverse of <see cref="Conv2d"/>.
    /// The input's channel count must equal <c>inChannels</c>.
    /// </param>
    /// <param name="bias">Optional bias of shape <c>(outChannels)</c>; when <see langword="null"/> the result is unbiased.</param>
    /// <param name="stride">The output stride per spatial axis, given as one value per axis. <see langword="null"/> means 1.</param>
    /// <param name="padding">Zero padding subtracted per spatial axis, given as one value per axis. <see langword="null"/> means none.</param>
    /// <param name="outputPadding">Extra size added to one side of the output per spatial axis, given as one value per axis. <see langword="null"/> means none.</param>
    /// <param name="dilation">The kernel spacing per spatial axis, given as one value per axis. <see langword="null"/> means 1.</param>
    /// <param name="groups">The number of channel groups; 1 is an ordinary transposed convolution.</param>
    /// <returns>The upsampled tensor, of shape <c>(batch, outChannels, height, width)</c>.</returns>
    /// <exception cref="ArgumentException">
    /// The input or weight is not four-dimensional, an axis-hyperparameter array does not have
    /// 1 or 2 entries, <paramref name="groups"/> is not positive, channels do not divide
    /// evenly by <paramref name="groups"/>, or the geometry yields a non-positive output dimension.
    /// </exception>
    public Tensor ConvTranspose2d(
        Tensor weight,
        Tensor bias = null,
        long[] stride = null,
        long[] padding = null,
        long[] outputPadding = null,
        long[] dilation = null,
        long groups = 1)
    {
        ArgumentNullException.ThrowIfNull(weight, nameof(weight));
        long[] strides = Spatial(stride, 1, nameof(stride));
        long[] pads = Spatial(padding, 0, nameof(padding));
        // Output padding falls back to zero like padding; only stride and dilation fall back to 1.
        long[] outputPads = Spatial(outputPadding, 0, nameof(outputPadding));
        long[] dilations = Spatial(dilation, 1, nameof(dilation));

        long[] resultShape = ShapeMath.ConvTranspose2d(shape, weight.shape, strides, pads, outputPads, dilations, groups);
        IntPtr biasHandle = bias is null ? IntPtr.Zero : bias.handle.Value;
        // This call takes groups before dilations, unlike the conv2d call. The arrays are the same
        // expanded ones used for the shape.
        ScorchHandle result = ScorchOp.Invoke(() => Operators.conv_transpose2d_input(
            handle.Value, weight.handle.Value, biasHandle, strides, pads, outputPads, groups, dilations));

        return bias is null
            ? Produce(result, Dtype, Device, resultShape, this, weight)
            : Produce(result, Dtype, Device, resultShape, this, weight, bias);
    }
    /// <summary>
    /// Applies a 1-D transposed convolution (the upsampling inverse of a down-strided convolution).
    /// </summary>
    /// <param name="weight">The kernels, with shape <c>(inChannels, outChannels / groups, kernelSize)</c>.</param>
    /// <param name="bias">Optional bias of shape <c>(outChannels)</c>; when <see langword="null"/> the result is unbiased.</param>
    /// <param name="stride">The upsampling stride. <see langword="null"/> means 1.</param>
    /// <param name="padding">Zero padding subtracted from each output side. <see langword="null"/> means none.</param>
    /// <param name="outputPadding">Extra size added to one side of the output. <see langword="null"/> means none.</param>
    /// <param name="dilation">The spacing between kernel elements. <see langword="null"/> means 1.</param>
    /// <param name="groups">The number of channel groups; 1 is an ordinary transposed convolution.</param>
    /// <returns>The upsampled tensor of shape <c>(batch, outChannels, outLength)</c>.</returns>
    /// <exception cref="ArgumentException">
    /// The input or weight is not three-dimensional, channels do not divide evenly by
    /// <paramref name="groups"/>, or the geometry yields a non-positive output length.
    /// </exception>
    public Tensor ConvTranspose1d(
        Tensor weight,
        Tensor bias = null,
        long[] stride = null,
        long[] padding = null,
        long[] outputPadding = null,
        long[] dilation = null,
        long groups = 1)
    {
        ArgumentNullException.ThrowIfNull(weight, nameof(weight));
        long[] strides = Spatial1d(stride, 1, nameof(stride));
        long[] pads = Spatial1d(padding, 0, nameof(padding));
        // The 1-D output padding is also a single entry, with zero as the fallback.
        long[] outputPads = Spatial1d(outputPadding, 0, nameof(outputPadding));
        long[] dilations = Spatial1d(dilation, 1, nameof(dilation));

        long[] resultShape = ShapeMath.ConvTranspose1d(shape, weight.shape, strides, pads, outputPads, dilations, groups);
        IntPtr biasHandle = bias is null ? IntPtr.Zero : bias.handle.Value;
        // As in the 2-D case, groups comes before dilations in this call.
        ScorchHandle result = ScorchOp.Invoke(() => Operators.conv_transpose1d(
            handle.Value, weight.handle.Value, biasHandle, strides, pads, outputPads, groups, dilations));

        return bias is null
            ? Produce(result, Dtype, Device, resultShape, this, weight)
            : Produce(result, Dtype, Device, resultShape, this, weight, bias);
    }

    /// <summary>
    /// Applies 2-D average pooling.
    /// </summary>
    /// <param name="kernelSize">The pooling window's height and width. A single value is repeated for both axes.</param>
    /// <param name="stride">The stride per spatial axis. <see langword="null"/> means the stride equals the kernel size.</param>
    /// <param name="padding">Implicit padding per spatial axis. <see langword="null"/> means none.</param>
    /// <param name="ceilMode">When true, size the output with ceiling rather than floor division.</param>
    /// <param name="countIncludePad">When true (the framework default), padded elements count toward the averaged divisor.</param>
    /// <returns>The pooled tensor, of shape <c>(batch, channels, height, width)</c>.</returns>
    /// <exception cref="ArgumentException">
    /// The input is not four-dimensional, an axis-hyperparameter array does not have
    /// 1 or 2 entries, or the settings yield a non-positive output dimension.
    /// </exception>
    public Tensor AvgPool2d(
        long[] kernelSize,
        long[] stride = null,
        long[] padding = null,
        bool ceilMode = false,
        bool countIncludePad = true)
    {
        ArgumentNullException.ThrowIfNull(kernelSize, nameof(kernelSize));
        long[] kernel = Spatial(kernelSize, 0, nameof(kernelSize));
        long[] strides = stride is null ? kernel : Spatial(stride, 0, nameof(stride));
        long[] pads = Spatial(padding, 0, nameof(padding));

        // Average pooling takes no dilation, so the shape is computed with [1, 1], an undilated
        // window.
        long[] resultShape = ShapeMath.Pool2d(shape, kernel, strides, pads, [1, 1], ceilMode);
        // divisorOverride is passed as null, so the divisor comes from the window and
        // countIncludePad alone.
        ScorchHandle result = ScorchOp.Invoke(() => Operators.avg_pool2d(
            handle.Value, kernel, strides, pads, ceilMode, countIncludePad, divisorOverride: null));

        return Produce(result, Dtype, Device, resultShape, this);
    }

    /// <summary>
    /// Applies 2-D adaptive average pooling, deriving each output cell's window from the target size.
    /// </summary>
    /// <param name="outputSize">The target height and width of the result. A single value is repeated for both axes.</param>
    /// <returns>
    /// The pooled tensor, of shape <c>(batch, channels, outputSize.height, outputSize.width)</c>.
    /// </returns>
    /// <exception cref="ArgumentException">
    /// The input is not four-dimensional or <paramref name="outputSize"/> does not have 1 or 2 entries.
    /// </exception>
    public Tensor AdaptiveAvgPool2d(long[] outputSize)
    {
        ArgumentNullException.ThrowIfNull(outputSize, nameof(outputSize));
        // outputSize is required. A single value gives a square target, so [7] becomes [7, 7].
        long[] target = Spatial(outputSize, 0, nameof(outputSize));

        // Per the summary, only batch and channels come from the input; height and width come from
        // the target.
        long[] resultShape = ShapeMath.AdaptivePool2d(shape, target);
        ScorchHandle result = ScorchOp.Invoke(() => Operators.adaptive_avg_pool2d(handle.Value, target));

        return Produce(result, Dtype, Device, resultShape, this);
    }

    /// <summary>
    /// Applies 2-D adaptive max pooling, deriving each output cell's window from the target size. Indices are discarded.
    /// </summary>
    /// <param name="outputSize">The target height and width of the result. A single value is repeated for both axes.</param>
    /// <returns>
    /// The pooled tensor, of shape <c>(batch, channels, outputSize.height, outputSize.width)</c>.
    /// </returns>
    /// <exception cref="ArgumentException">
    /// The input is not four-dimensional or <paramref name="outputSize"/> does not have 1 or 2 entries.
    /// </exception>
    public Tensor AdaptiveMaxPool2d(long[] outputSize)
    {
        ArgumentNullException.ThrowIfNull(outputSize, nameof(outputSize));
        long[] target = Spatial(outputSize, 0, nameof(outputSize));

        long[] resultShape = ShapeMath.AdaptivePool2d(shape, target);
        (ScorchHandle output, ScorchHandle indices) = ScorchOp.Invoke(
            () => Operators.adaptive_max_pool2d(handle.Value, target));
        // Only the pooled values are returned. The indices handle is released here at once, so
        // none of its memory stays held past this call.
        indices.Dispose();

        return Produce(output, Dtype, Device, resultShape, this);
    }

    /// <summary>
    /// Resolves a scalar-or-pair array hyperparameter to its explicit 2-D form, substituting
    /// <paramref name="fallback"/> when absent and repeating a scalar for both axes. The three 2-D
    /// layer wrappers all allow either spelling; the 2-D kernels themselves require exactly two
    /// entries, so the expansion happens here rather than in each caller.
    /// </summary>
    private static long[] Spatial(long[]? value, long fallback, string name) => value switch
    {
        null => [fallback, fallback],
        { Length: 1 } => [value[0], value[0]],
        { Length: 2 } => value,
        _ => throw new ArgumentException(
            $"{name} must be a single value or a length-2 pair.", name)
    };

    /// <summary>
    /// Resolves a scalar-or-single-element array hyperparameter to its explicit 1-D form,
    /// substituting <paramref name="fallback"/> when absent and repeating a scalar for the single
    /// axis — the 1-D counterpart of <see cref="Spatial"/>, shared by the 1-D layer wrappers.
    /// </summary>
    private static long[] Spatial1d(long[]? value, long fallback, string name) => value switch
    {
        null => [fallback],
        { Length: 1 } => value,
        _ => throw new ArgumentException($"{name} must be a single value.", name)
    };

    /// <summary>
    /// Wraps a handle and metadata as a tensor. <paramref name="shape"/> must be the array reported by
    /// the runtime for <paramref name="handle"/>; operations construct their results through the same
    /// pairing so a result's metadata always matches its handle.
    /// </summary>
    internal Tensor(ScorchHandle handle, Dtype dtype, Device device, long[] shape, bool requiresGrad = false)
    {
        // The shape array is stored as given, not copied, so a caller must hand over an array that
        // nothing else will change. The operations in this file clone this.shape before reusing it
        // for exactly that reason.
        this.handle = handle;
        this.shape = shape;
        // The flag only records what the caller states. The constructor makes no requires_grad_
        // call, so the value passed must already match the handle.
        this.requiresGrad = requiresGrad;

        Dtype = dtype;
        Device = device;
        // Count is computed once here so later reads never reach the runtime. For example, shape
        // (2, 3, 4) gives 24, an empty shape gives 1, and (5, 0) gives 0.
        Count = NumberOfElements(shape);
    }

    /// <summary>
    /// The element type the runtime stores, not changed by arithmetic — <see cref="Add"/> and the other
    /// elementwise operations combine operands of equal type into an output of that same type.
    /// </summary>
    public Dtype Dtype { get; }

    /// <summary>Where the tensor's data resides.</summary>
    public Device Device { get; }

    /// <summary>The extent along each dimension. An empty sequence denotes a scalar.</summary>
    public IReadOnlyList<long> Shape => shape;

    /// <summary>The number of dimensions in <see cref="Shape"/>.</summary>
    public int Rank => shape.Length;

    /// <summary>The number of elements, equal to the product of <see cref="Shape"/> (1 for a scalar).</summary>
    public long Count { get; }

    /// <summary>Whether the runtime records operations on this tensor, making it reachable by <see cref="Backward"/>.</summary>
    public bool RequiresGrad
    {
        // Reads come from the cached field; only the setter goes to the runtime.
        get => requiresGrad;
        set
        {
            // The runtime is updated first and the field second. If requires_grad_ throws, the
            // cached flag keeps its old value and still matches the handle. The handle the call
            // returns is disposed at once.
            using (ScorchOp.Invoke(() => Operators.requires_grad_(handle.Value, value)))
                requiresGrad = value;
        }
    }

    /// <summary>The runtime reference behind this tensor, for operations defined in other files.</summary>
    internal ScorchHandle Handle => handle;

    /// <summary>
    /// Creates a tensor with every element set to zero.
    /// </summary>
    /// <param name="shape">The dimensions of the result. An empty sequence denotes a scalar.</param>
    /// <param name="dtype">The element type to store.</param>
    /// <param name="device">The compute device; the CPU when <see langword="null"/>.</param>
    /// <returns>A new tensor the caller owns.</returns>
    public static Tensor Zeros(ReadOnlySpan<long> shape, Dtype dtype, Device? device = null)
    {
        long[] dims = shape.ToArray();
        // Core.Device names the type here, because inside this class a bare Device refers to the
        // instance property.
        Device dev = device ?? Core.Device.Cpu;
        // The shape comes from the caller rather than a query, and the result does not require a
        // gradient.
        return new Tensor(ScorchOp.Invoke(() => Operators.zeros(dims, dtype.Raw, null, dev.Raw, null)), dtype, dev, dims);
    }

    /// <summary>
    /// Creates a tensor of zeros in the runtime's <see cref="Dtype.Default"/> element type.
    /// </summary>
    /// <param name="shape">The dimensions of the result. An empty sequence denotes a scalar.</param>
    /// <param name="device">The compute device; the CPU when <see langword="null"/>.</param>
    /// <returns>A new tensor the caller owns.</returns>
    public static Tensor Zeros(ReadOnlySpan<long> shape, Device? device = null) =>
        Zeros(shape, Core.Dtype.Default, device);
    /// <summary>
    /// Creates a tensor filled with independently drawn standard-normal values (mean 0, variance 1).
    /// </summary>
    /// <param name="shape">The dimensions of the result. An empty sequence denotes a scalar.</param>
    /// <param name="dtype">The element type to store.</param>
    /// <param name="device">The compute device; the CPU when <see langword="null"/>.</param>
    /// <returns>A new tensor the caller owns, its values drawn from the runtime's pseudo-random stream.</returns>
    public static Tensor Randn(ReadOnlySpan<long> shape, Dtype dtype, Device? device = null)
    {
        long[] dims = shape.ToArray();
        Device dev = device ?? Core.Device.Cpu;
        // Built directly, so the result starts with no gradient flag and no operands behind it.
        return new Tensor(
            ScorchOp.Invoke(() => Operators.randn(dims, dtype.Raw, null, dev.Raw, null)), dtype, dev, dims);
    }

    /// <summary>
    /// Creates a tensor of standard-normal values in the runtime's <see cref="Dtype.Default"/> element type.
    /// </summary>
    /// <param name="shape">The dimensions of the result. An empty sequence denotes a scalar.</param>
    /// <param name="device">The compute device; the CPU when <see langword="null"/>.</param>
    /// <returns>A new tensor the caller owns.</returns>
    public static Tensor Randn(ReadOnlySpan<long> shape, Device? device = null) =>
        Randn(shape, Core.Dtype.Default, device);

    /// <summary>
    /// Creates a tensor with every element set to <paramref name="value"/>.
    /// </summary>
    /// <param name="shape">The dimensions of the result. An empty sequence denotes a scalar.</param>
    /// <param name="value">The fill value.</param>
    /// <param name="dtype">The element type to store.</param>
    /// <param name="device">The compute device; the CPU when <see langword="null"/>.</param>
    /// <returns>A new tensor the caller owns.</returns>
    public static Tensor Full(ReadOnlySpan<long> shape, Scalar value, Dtype dtype, Device? device = null)
    {
        long[] dims = shape.ToArray();
        Device dev = device ?? Core.Device.Cpu;
        // The fill value is passed in its raw form, alongside the dtype the result is stored in.
        return new Tensor(
            ScorchOp.Invoke(() => Operators.full(dims, value.Raw, dtype.Raw, null, dev.Raw, null)), dtype, dev, dims);
    }

    /// <summary>
    /// Creates a tensor of <paramref name="value"/> with this tensor's shape, element type, and device,
    /// independent of this tensor's contents.
    /// </summary>
    /// <param name="value">The fill value.</param>
    /// <returns>A new tensor the caller owns.</returns>
    public Tensor FullLike(Scalar value) => Full(shape, value, Dtype, Device);

    /// <summary>
    /// Creates a tensor holding the supplied values in row-major order, stored in <paramref name="dtype"/>.
    /// </summary>
    /// <param name="data">The values to copy in, length equal to the product of <paramref name="shape"/>.</param>
    /// <param name="shape">The dimensions of the result. An empty sequence denotes a scalar holding exactly one value.</param>
    /// <param name="dtype">The element type of the result; <paramref name="data"/>'s values are converted to it.</param>
    /// <param name="device">The compute device; the CPU when <see langword="null"/>.</param>
    /// <returns>A new tensor the caller owns.</returns>
    /// <exception cref="ArgumentException"><paramref name="data"/> has a different length than the product of <paramref name="shape"/>.</exception>
    public static Tensor FromArray(ReadOnlySpan<double> data, ReadOnlySpan<long> shape, Dtype dtype, Device? device = null)
        => FromArrayCore(data, shape, loadScalar: ScalarType.Double, dtype, device);

    /// <summary>
    /// Creates a tensor holding the supplied values in row-major order, stored in the runtime's
    /// <see cref="Dtype.Default"/> element type.
    /// </summary>
    /// <param name="data">The values to copy in, length equal to the product of <paramref name="shape"/>.</param>
    /// <param name="shape">The dimensions of the result. An empty sequence denotes a scalar holding exactly one value.</param>
    /// <param name="device">The compute device; the CPU when <see langword="null"/>.</param>
    /// <returns>A new tensor the caller owns.</returns>
    /// <exception cref="ArgumentException"><paramref name="data"/> has a different length than the product of <paramref name="shape"/>.</exception>
    public static Tensor FromArray(ReadOnlySpan<double> data, ReadOnlySpan<long> shape, Device? device = null)
        => FromArrayCore(data, shape, loadScalar: ScalarType.Double, Core.Dtype.Default, device);

    /// <summary>
    /// Shared path of the <c>FromArray</c> overloads: <paramref name="loadScalar"/> describes how
    /// <paramref name="data"/> is interpreted on the way in; <see cref="Core.HostMarshal"/> loads it, and
    /// the reshaped result is copied to <paramref name="dtype"/> on the target device, so the element type
    /// of the result always matches what was asked for.
    /// </summary>
    private static Tensor FromArrayCore<T>(
        ReadOnlySpan<T> data,
        ReadOnlySpan<long> shape,
        ScalarType loadScalar,
        Dtype dtype,
        Device? device)
        where T : unmanaged
    {
        // For example, shape (2, 3) needs exactly 6 values, an empty shape needs exactly 1, and a
        // shape with any zero extent needs 0.
        long[] dims = shape.ToArray();
        long count = NumberOfElements(dims);
        if (data.Length != count)
            throw new ArgumentException(
                $"Data length {data.Length} does not match shape element count {count}.",
                nameof(data));

        // The loaded and reshaped handles below are not disposed by name in this method. The scope
        // opened here covers them until it is disposed at method exit.
        Device dev = device ?? Core.Device.Cpu;
        using var scope = new DisposeScope();
        ScorchHandle result;

        // With no elements there is nothing to load, so a zero-filled tensor of the requested
        // shape, dtype and device is made directly. For shape (0, 4) that is an empty tensor.
        if (count == 0)
        {
            result = ScorchOp.Invoke(() => Operators.zeros(dims, dtype.Raw, null, dev.Raw, null));
        }
        else
        {
            // The data is loaded as a flat host tensor read in loadScalar's type, then given the
            // requested shape in row-major order.
            ScorchHandle loaded = HostMarshal.Load(data, loadScalar);
            ScorchHandle reshaped = ScorchOp.Invoke(() => Operators.reshape(loaded.Value, dims));
            // This one copy both converts to the requested element type and places the result on
            // the target device as a new contiguous tensor. That is why the result's dtype always
            // matches dtype, whatever type the data was read in.
            result = ScorchOp.Invoke(() => Operators._to_copy(reshaped.Value, dtype.Raw, null, dev.Raw, null, false, MemoryFormat.Contiguous));
        }

        // The result is moved out of the scope before the scope is disposed, so the returned
        // tensor keeps its handle when the method exits.
        scope.MoveToParent(result);
        // The dims array was copied from the caller's span, so the new tensor owns it.
        return new Tensor(result, dtype, dev, dims);
    }

    /// <summary>
    /// Creates a tensor holding the supplied values in row-major order, stored in the element type that
    /// maps to <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">The host element type.</typeparam>
    /// <param name="data">The values to copy in, length equal to the product of <paramref name="shape"/>.</param>
    /// <param name="shape">The dimensions of the result. An empty sequence denotes a scalar holding exactly one value.</param>
    /// <param name="device">The compute device; the CPU when <see langword="null"/>.</param>
    /// <returns>A new tensor the caller owns.</returns>
    /// <exception cref="ArgumentException"><paramref name="data"/> has a different length than the product of <paramref name="shape"/>.</exception>
    public static Tensor FromArray<T>(ReadOnlySpan<T> data, ReadOnlySpan<long> shape, Device? device = null)
        where T : unmanaged
    {
        // The data is read in the same element type it is stored in, so the final copy converts
        // nothing and only places the result on the device.
        Dtype dtype = Core.Dtype.ForClrType<T>();
        return FromArrayCore(data, shape, dtype.Raw, dtype, device);
    }

    /// <summary>
    /// Copies the tensor's elements to a new <see cref="double"/> array in row-major order, converting
    /// each exactly — see <see cref="Core.HostMarshal.StoreDoubles(IntPtr,long)"/>.
    /// </summary>
    /// <returns>A row-major copy of the elements; an empty array if <see cref="Count"/> is 0.</returns>
    public double[] ToArray()
    {
        // An empty tensor returns before its handle is used, for shapes such as (0, 5) as well as
        // (0).
        if (Count == 0)
            return [];

        var result = HostMarshal.StoreDoubles(handle.Value, Count);
        // Keeps this tensor reachable until the copy that used its raw handle value has finished.
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Copies the tensor's elements to a new host array of <typeparamref name="T"/> in row-major order.
    /// </summary>
    /// <typeparam name="T">The host element type.</typeparam>
    /// <returns>A row-major copy of the elements; an empty array if <see cref="Count"/> is 0.</returns>
    /// <exception cref="InvalidOperationException">This tensor's <see cref="Dtype"/> is not the one mapping to <typeparamref name="T"/>.</exception>
    public T[] ToArray<T>() where T : unmanaged
    {
        // The dtype check comes before the empty check, so an empty tensor of the wrong dtype
        // still throws rather than returning an empty array.
        Dtype expected = Core.Dtype.ForClrType<T>();
        if (Dtype != expected)
            throw new InvalidOperationException(
                $"Tensor dtype {Dtype} cannot be read as host element type {typeof(T).Name} " +
                $"(which requires dtype {expected}); use a matching host type to avoid a silent cast.");

        if (Count == 0)
            return [];

        // The buffer is read in the dtype that maps to T, which the check above has shown to be
        // this tensor's own dtype, so no conversion takes place.
        var result = HostMarshal.Store<T>(handle.Value, Count, expected.Raw);
        // Keeps this tensor reachable until the store that used its raw handle value has finished.
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Returns the tensor's single element as a <see cref="double"/>.
    /// </summary>
    /// <returns>The element value.</returns>
    /// <exception cref="InvalidOperationException"><see cref="Count"/> is not 1.</exception>
    public double Item()
    {
        // ReadScalar rejects any tensor that does not hold exactly one element before the runtime
        // is asked for anything.
        ScorchScalar scalar = ReadScalar();
        // Floating-point dtypes read the double payload. Every other dtype reads the long payload
        // and converts it to double, which rounds above 2 to the 53rd. For example,
        // 9007199254740993 reads back as 9007199254740992. ToScalar avoids that rounding.
        return Dtype.IsFloatingPoint ? scalar.D : scalar.I;
    }

    /// <summary>
    /// Returns the tensor's single element as <typeparamref name="T"/>, without the intermediate
    /// <see cref="double"/> rounding <see cref="Item"/> performs on a <see cref="Dtype.Int64"/> value.
    /// </summary>
    /// <typeparam name="T">The host element type; must map to this tensor's exact <see cref="Dtype"/> — see
    /// <see cref="ToArray{T}()"/>.</typeparam>
    /// <returns>The element value, converted bit-exactly.</returns>
    /// <exception cref="InvalidOperationException"><see cref="Count"/> is not 1, or this tensor's <see cref="Dtype"/> does not map to <typeparamref name="T"/>.</exception>
    public T ToScalar<T>() where T : unmanaged
    {
        // The dtype check runs before ReadScalar counts elements, so a mismatched type is reported
        // first, even for a tensor with several elements.
        Dtype expected = Core.Dtype.ForClrType<T>();
        if (Dtype != expected)
            throw new InvalidOperationException(
                $"Tensor dtype {Dtype} cannot be read as host element type {typeof(T).Name} " +
                $"(which requires dtype {expected}); use a matching host type to avoid a silent cast.");

        // The element type is already known to match T here, so FromScalar only has to pick the
        // payload.
        return FromScalar<T>(ReadScalar());
    }

    private ScorchScalar ReadScalar()
    {
        // Exactly one element is required, whatever the rank: shapes (), (1) and (1, 1, 1) all
        // pass, while (0) and (2) throw.
        if (Count != 1)
            throw new InvalidOperationException(
                $"A scalar read-back requires a single-element tensor, but this tensor has {Count} elements.");

        // Like the other raw-handle reads, this call is followed by GC.KeepAlive, so this tensor
        // stays reachable until item has returned.
        ScorchScalar scalar = Operators.item(handle.Value);
        GC.KeepAlive(this);
        return scalar;
    }

    /// <summary>
    /// Interprets an already-decoded <see cref="ScorchScalar"/> as <typeparamref name="T"/> — the caller
    /// has already verified, via <see cref="Core.Dtype.ForClrType{T}"/>, that <typeparamref name="T"/> is
    /// this tensor's exact <see cref="Dtype"/>. Floating-point types read the double payload; integral
    /// types and <see langword="bool"/> read the integer payload.
    /// </summary>
    private static T FromScalar<T>(ScorchScalar scalar) where T : unmanaged
    {
        // For a value-type T each typeof comparison is a constant, so the JIT keeps only the
        // matching branch. The dtype check done by the caller decides which payload holds the
        // element.
        if (typeof(T) == typeof(double))
            return Unsafe.BitCast<double, T>(scalar.D);
        // A Float32 element held in the double payload narrows back to its original value.
        if (typeof(T) == typeof(float))
            return Unsafe.BitCast<float, T>((float)scalar.D);
        if (typeof(T) == typeof(long))
            return Unsafe.BitCast<long, T>(scalar.I);
        // The narrowing casts keep the value because the caller has already checked that the
        // element's dtype maps to T, so the integer payload fits in T.
        if (typeof(T) == typeof(int))
            return Unsafe.BitCast<int, T>((int)scalar.I);
        if (typeof(T) == typeof(short))
            return Unsafe.BitCast<short, T>((short)scalar.I);
        if (typeof(T) == typeof(sbyte))
            return Unsafe.BitCast<sbyte, T>((sbyte)scalar.I);
        if (typeof(T) == typeof(byte))
            return Unsafe.BitCast<byte, T>((byte)scalar.I);
        // The fall-through case, reached for bool: any nonzero integer payload reads as true and
        // zero reads as false.
        return Unsafe.BitCast<bool, T>(scalar.I != 0);
    }

    /// <summary>
    /// Computes the matrix product of this tensor with another using the runtime's <c>matmul</c>.
    /// </summary>
    /// <param name="other">The operand on the right.</param>
    /// <returns>A new tensor holding the product, owned by the caller and differentiable.</returns>
    public Tensor Matmul(Tensor other)
    {
        ArgumentNullException.ThrowIfNull(other, nameof(other));
        RequireSameKind(other, "matmul");

        // For example, (2, 3) times (3, 4) gives (2, 4). The shape is worked out before the
        // runtime call, so if ShapeMath throws, no runtime result is created.
        long[] resultShape = ShapeMath.Matmul(shape, other.shape);
        ScorchHandle result = ScorchOp.Invoke(() => Operators.matmul(handle.Value, other.handle.Value));

        return Produce(result, Dtype, Device, resultShape, this, other);
    }

    /// <summary>
    /// Adds another tensor to this one elementwise, applying <see cref="ShapeMath.Broadcast"/> rules when
    /// the shapes differ but are broadcast-compatible (NumPy/PyTorch-style) rather than equal.
    /// </summary>
    /// <param name="other">The operand to add.</param>
    /// <returns>A new tensor of the broadcast shape holding the sum, owned by the caller and differentiable.</returns>
    public Tensor Add(Tensor other)
    {
        // CombineElementwise null-checks other through RequireSameKind, so a null operand throws
        // before other.handle is touched on the next line. Broadcast examples: (3, 1) with (4)
        // gives (3, 4), and (2, 3) with (3) gives (2, 3).
        long[] resultShape = CombineElementwise(other, "add");
        // The third argument scales other by One, the integer 1, so the sum is plain this + other.
        ScorchHandle result = ScorchOp.Invoke(() => Operators.add_Tensor(handle.Value, other.handle.Value, One));

        return Produce(result, Dtype, Device, resultShape, this, other);
    }

    /// <summary>
    /// Subtracts another tensor from this one elementwise, applying <see cref="ShapeMath.Broadcast"/> rules
    /// when the shapes differ but are broadcast-compatible rather than equal.
    /// </summary>
    /// <param name="other">The operand to subtract.</param>
    /// <returns>A new tensor of the broadcast shape holding the difference, owned by the caller and differentiable.</returns>
    public Tensor Sub(Tensor other)
    {
        long[] resultShape = CombineElementwise(other, "sub");
        // Here too other is scaled by One, giving this - other with no extra factor.
        ScorchHandle result = ScorchOp.Invoke(() => Operators.sub_Tensor(handle.Value, other.handle.Value, One));

        return Produce(result, Dtype, Device, resultShape, this, other);
    }

    /// <summary>
    /// Multiplies this tensor by another elementwise, applying <see cref="ShapeMath.Broadcast"/> rules when
    /// the shapes differ but are broadcast-compatible rather than equal.
    /// </summary>
    /// <param name="other">The operand to multiply by.</param>
    /// <returns>A new tensor of the broadcast shape holding the product, owned by the caller and differentiable.</returns>
    public Tensor Mul(Tensor other)
    {
        long[] resultShape = CombineElementwise(other, "mul");
        // mul takes no scaling argument, unlike add and sub.
        ScorchHandle result = ScorchOp.Invoke(() => Operators.mul_Tensor(handle.Value, other.handle.Value));

        return Produce(result, Dtype, Device, resultShape, this, other);
    }

    /// <summary>
    /// Applies the rectified linear function, returning <c>max(x, 0)</c> elementwise.
    /// </summary>
    /// <returns>A new tensor of the same shape holding the result, owned by the caller and differentiable.</returns>
    public Tensor Relu()
    {
        ScorchHandle result = ScorchOp.Invoke(() => Operators.relu(handle.Value));

        // The shape is cloned so the result owns its own array. An elementwise operation keeps the
        // shape unchanged.
        return Produce(result, Dtype, Device, (long[])shape.Clone(), this);
    }

    /// <summary>
    /// Applies the Gaussian Error Linear Unit, <c>x · Φ(x)</c>, elementwise.
    /// </summary>
    /// <param name="approximate">
    /// <c>"none"</c> for the exact erf-based form, or <c>"tanh"</c> for the faster tanh approximation.
    /// </param>
    /// <returns>A new tensor of the same shape holding the result, owned by the caller and differentiable.</returns>
    public Tensor Gelu(string approximate = "none")
    {
        // The string goes to the runtime unchanged.
        ArgumentNullException.ThrowIfNull(approximate, nameof(approximate));
        ScorchHandle result = ScorchOp.Invoke(() => Operators.gelu(handle.Value, approximate));

        return Produce(result, Dtype, Device, (long[])shape.Clone(), this);
    }

    /// <summary>
    /// Applies the SiLU (Sigmoid Linear Unit, also "swish") activation, <c>x · sigmoid(x)</c>, elementwise.
    /// </summary>
    /// <returns>A new tensor of the same shape holding the result, owned by the caller and differentiable.</returns>
    public Tensor Silu()
    {
        ScorchHandle result = ScorchOp.Invoke(() => Operators.silu(handle.Value));

        return Produce(result, Dtype, Device, (long[])shape.Clone(), this);
    }

    /// <summary>
    /// Accumulates gradients throughout the computation graph reachable from this tensor.
    /// </summary>
    /// <param name="gradient">
    /// An explicit seed, shaped exactly like this tensor. When <see langword="null"/>, a default seed is
    /// supplied only for a single-element tensor; otherwise the runtime rejects an implicit seed.
    /// </param>
    public void Backward(Tensor gradient = null)
    {
        // A zero handle asks the runtime for its implicit seed, which the summary limits to
        // single-element tensors.
        IntPtr seed = gradient is null ? IntPtr.Zero : gradient.handle.Value;
        Operators._backward(handle.Value, [], seed, null, false);
        // Keeps this tensor and the seed reachable until the backward pass that used their raw
        // handles has returned. With no seed the second call does nothing.
        GC.KeepAlive(this);
        GC.KeepAlive(gradient);
    }

    /// <summary>The accumulated gradient for this tensor, created lazily by the runtime on first access.</summary>
    /// <returns>A tensor sharing the runtime's gradient storage, owned by the caller and disposed independently.</returns>
    /// <remarks>
    /// The gradient is a distinct handle rather than a view of this tensor, so the result carries the
    /// runtime's own copy and does not participate in the autograd graph.
    /// </remarks>
    public Tensor Grad() => new(
        ScorchOp.Invoke(() => ScorchRuntime.Grad(handle.Value)), Dtype, Device, (long[])shape.Clone());

    /// <summary>Creates a tensor sharing this one's data but detached from the autograd graph.</summary>
    /// <returns>A new tensor with identical contents that does not record subsequent operations.</returns>
    public Tensor Detach() => new(
        ScorchOp.Invoke(() => Operators.detach(handle.Value)), Dtype, Device, (long[])shape.Clone());

    /// <summary>
    /// Adds two tensors elementwise, with broadcasting governed by <see cref="ShapeMath.Broadcast"/>.
    /// </summary>
    /// <param name="left">The left operand.</param>
    /// <param name="right">The right operand.</param>
    /// <returns>The elementwise sum; a new tensor owned by the caller.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="left"/> is null.</exception>
    public static Tensor operator +(Tensor left, Tensor right)
    {
        ArgumentNullException.ThrowIfNull(left, nameof(left));
        return left.Add(right);
    }

    /// <summary>
    /// Subtracts the right tensor from the left elementwise, with broadcasting governed by <see cref="ShapeMath.Broadcast"/>.
    /// </summary>
    /// <param name="left">The left operand.</param>
    /// <param name="right">The right operand.</param>
    /// <returns>The elementwise difference; a new tensor owned by the caller.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="left"/> is null.</exception>
    public static Tensor operator -(Tensor left, Tensor right)
    {
        ArgumentNullException.ThrowIfNull(left, nameof(left));
        return left.Sub(right);
    }

    /// <summary>
    /// Multiplies two tensors elementwise, with broadcasting governed by <see cref="ShapeMath.Broadcast"/>.
    /// </summary>
    /// <param name="left">The left operand.</param>
    /// <param name="right">The right operand.</param>
    /// <returns>The elementwise product; a new tensor owned by the caller.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="left"/> is null.</exception>
    public static Tensor operator *(Tensor left, Tensor right)
    {
        ArgumentNullException.ThrowIfNull(left, nameof(left));
        return left.Mul(right);
    }

    /// <summary>Releases the runtime handle. Calling this more than once is harmless.</summary>
    public void Dispose() => handle.Dispose();

    /// <summary>
    /// Fetches the accumulated gradient, or <see langword="null"/> when the runtime holds none.
    /// The gradient shares this tensor's shape, <see cref="Dtype"/>, and <see cref="Device"/>.
    /// </summary>
    internal Tensor? GradientOrNull()
    {
        // The runtime returns a handle even when there is no gradient, and an element count of
        // zero is taken to mean none. A gradient of a tensor with no elements therefore also comes
        // back as null.
        ScorchHandle gradient = ScorchOp.Invoke(() => ScorchRuntime.Grad(handle.Value));
        if (Operators.numel(gradient.Value) == 0)
        {
            // The empty handle is released here, since no tensor will own it.
            gradient.Dispose();
            return null;
        }

        // The shape is cloned from this tensor rather than queried, relying on the gradient
        // sharing it as the summary states.
        return new Tensor(gradient, Dtype, Device, (long[])shape.Clone());
    }

    /// <summary>
    /// Zeros the accumulated gradient in place, leaving storage and metadata unchanged.
    /// </summary>
    internal void ZeroGradientInPlace()
    {
        using ScorchHandle gradient = ScorchOp.Invoke(() => ScorchRuntime.Grad(handle.Value));
        // Zeroing is skipped when the runtime reports no elements, so calling this before any
        // backward pass does nothing. The handle that zero_ returns is released at once, because
        // only the change to the gradient's storage matters.
        if (Operators.numel(gradient.Value) != 0)
            ScorchOp.Invoke(() => Operators.zero_(gradient.Value)).Dispose();
    }

    /// <summary>Subtracts a scaled tensor from this tensor in place, without recording autograd history.</summary>
    internal void SubtractScaledInPlace(Tensor other, double factor)
    {
        ArgumentNullException.ThrowIfNull(other, nameof(other));

        // factor scales other, so each element becomes this minus factor times other. For example,
        // 1.0 with other 0.5 and factor 0.1 becomes 0.95.
        using ScorchHandle detached = ScorchOp.Invoke(() => Operators.detach(handle.Value));
        // The subtraction goes through a detached alias of this tensor's handle, so it changes
        // this tensor's data without being recorded for Backward. The using declaration releases
        // the alias at method exit, and the handle that sub_ returns is released at once, because
        // only the change to the data is wanted.
        ScorchOp.Invoke(() => Operators.sub__Tensor(detached.Value, other.handle.Value, RawScalar(factor))).Dispose();
        GC.KeepAlive(other);
    }

    /// <summary>Copies contents from <paramref name="source"/> into this tensor in place, without recording autograd history.</summary>
    internal void CopyFromInPlace(Tensor source)
    {
        ArgumentNullException.ThrowIfNull(source, nameof(source));

        using ScorchHandle detached = ScorchOp.Invoke(() => Operators.detach(handle.Value));
        // The copy also goes through the detached alias, so overwriting the contents is not
        // recorded in the autograd graph. The false argument is forwarded unchanged with the two
        // handles.
        ScorchOp.Invoke(() => Operators.copy_(detached.Value, source.handle.Value, false)).Dispose();
        GC.KeepAlive(source);
    }

    /// <summary>
    /// The integer 1, used as the scaling argument where a runtime call expects one. A fresh value
    /// is built on each read.
    /// </summary>
    private static ScorchScalar One => new() { Tag = ScalarTag.I64, I = 1 };

    /// <summary>
    /// Wraps a runtime handle and records its shape, for operations defined in other files: the Tensor
    /// constructor is internal, but the metadata must still match the handle, so results are built
    /// through this rather than read back from the handle one query at a time.
    /// </summary>
    internal static Tensor FromInvocation(ScorchHandle result, Dtype dtype, Device device, params Tensor[] operands)
    {
        // Only the shape is read back from the runtime: first the rank, then one size query per
        // dimension, so a rank-3 result costs four queries. The dtype and device are the values
        // the caller passes in, not values read from the handle, so the caller decides what
        // metadata the result carries.
        int rank = (int)Operators.dim(result.Value);
        long[] dims = new long[rank];

        for (int i = 0; i < rank; i++)
            dims[i] = Operators.size_int(result.Value, i);

        // The operands go on to Produce, so a result whose shape is read back follows the same
        // gradient rule as an operation that computes its shape in advance.
        return Produce(result, dtype, device, dims, operands);
    }

    /// <summary>
    /// Wraps a result, marking it as requiring a gradient when any operand does. When grad mode is
    /// disabled such a result is detached instead, so no autograd history is recorded.
    /// </summary>
    /// <remarks>
    /// Invariant: an operation that records autograd history does so only when its expression contains
    /// an operand with <see cref="RequiresGrad"/>.
    /// </remarks>
    private static Tensor Produce(
        ScorchHandle result, Dtype dtype, Device device, long[] shape, params Tensor[] operands)
    {
        // Null operands are skipped, so optional inputs such as a missing bias, mask or weight can
        // be passed straight through. One operand that requires a gradient is enough to mark the
        // result, so the loop stops at the first one found. The flags come from each operand's
        // cached field, with no runtime query.
        bool requiresGrad = false;
        foreach (Tensor operand in operands)
            if (operand is not null && operand.requiresGrad)
            {
                requiresGrad = true;
                break;
            }

        // With grad mode off, a result that would otherwise require a gradient is swapped for a
        // detached handle. The using block releases the original handle once detach has returned,
        // and also when detach throws. The detached tensor keeps requiresGrad false, so nothing
        // computed while grad mode is off enters the graph.
        if (requiresGrad && !GradMode.IsEnabled)
        {
            using (result)
                return new Tensor(
                    ScorchOp.Invoke(() => Operators.detach(result.Value)),
                    dtype, device, shape);
        }

        // The gradient flag is stored straight into the field. Unlike the RequiresGrad setter, no
        // requires_grad_ call is made. When no operand requires a gradient the result does not
        // either, which is the invariant stated in the summary.
        return new Tensor(result, dtype, device, shape, requiresGrad: requiresGrad);
    }

    /// <summary>Multiplies out the dimension lengths, yielding 1 for a scalar's empty shape.</summary>
    private static long NumberOfElements(long[] shape)
    {
        // The product starts at 1, so an empty shape, a scalar, counts one element. Any zero
        // extent makes the product 0.
        long count = 1;
        foreach (long extent in shape)
            count *= extent;

        return count;
    }

    private long[] CombineElementwise(Tensor other, string op)
    {
        // Kind is checked before shapes, so a null, dtype or device mismatch is reported ahead of
        // a broadcast failure.
        RequireSameKind(other, op);
        return ShapeMath.Broadcast(shape, other.shape);
    }

    /// <summary>
    /// Throws unless <paramref name="other"/> shares this tensor's element type and device.
    /// </summary>
    private void RequireSameKind(Tensor other, string op)
    {
        ArgumentNullException.ThrowIfNull(other, nameof(other));

        // Operands are never converted. A Float32 with a Float64, or tensors on two devices, throw
        // instead of being promoted or moved.
        if (Dtype != other.Dtype)
            throw new ArgumentException(
                $"{op} requires matching dtypes, got {Dtype} and {other.Dtype}.");
        if (Device != other.Device)
            throw new ArgumentException(op + " requires operands on the same device.");
    }
    /// <summary>
    /// Computes the CTC loss of this tensor's per-frame log-probabilities against
    /// <paramref name="targets"/>, with a variable length per input and per target.
    /// </summary>
    /// <param name="targets">The unpadded targets, 1-D concatenated — the "sum(target_lengths)" form.</param>
    /// <param name="inputLengths">The actual length of each input's log-probability sequence.</param>
    /// <param name="targetLengths">The length of each individual target.</param>
    /// <param name="blank">The index of the blank label.</param>
    /// <param name="reduction">How to aggregate per-input losses: 0 None, 1 Mean, 2 Sum.</param>
    /// <param name="zeroInfinity">Whether infinite losses (e.g. unreachable target) are zeroed rather than propagated.</param>
    public Tensor CtcLoss(
        Tensor targets,
        long[] inputLengths,
        long[] targetLengths,
        long blank = 0,
        long reduction = 1,
        bool zeroInfinity = false)
    {
        ArgumentNullException.ThrowIfNull(targets, nameof(targets));
        ArgumentNullException.ThrowIfNull(inputLengths, nameof(inputLengths));
        ArgumentNullException.ThrowIfNull(targetLengths, nameof(targetLengths));

        // Only the log-probabilities and targets are handles here; the length arrays go across as
        // plain host values.
        ScorchHandle result = ScorchOp.Invoke(() => Operators.ctc_loss_IntList(
            handle.Value,
            targets.handle.Value,
            inputLengths,
            targetLengths,
            blank,
            reduction,
            zeroInfinity));

        // The shape is read back because it depends on reduction: one loss per input when it is 0,
        // a single value otherwise.
        return FromInvocation(result, Dtype, Device, this, targets);
    }

    /// <summary>
    /// Tensor-lengths overload of <see cref="CtcLoss(Tensor, long[], long[], long, long, bool)"/>:
    /// <paramref name="inputLengths"/> and <paramref name="targetLengths"/> are 1-D tensors of
    /// integral lengths rather than host arrays.
    /// </summary>
    public Tensor CtcLoss(
        Tensor targets,
        Tensor inputLengths,
        Tensor targetLengths,
        long blank = 0,
        long reduction = 1,
        bool zeroInfinity = false)
    {
        ArgumentNullException.ThrowIfNull(targets, nameof(targets));
        ArgumentNullException.ThrowIfNull(inputLengths, nameof(inputLengths));
        ArgumentNullException.ThrowIfNull(targetLengths, nameof(targetLengths));

        ScorchHandle result = ScorchOp.Invoke(() => Operators.ctc_loss_Tensor(
            handle.Value,
            targets.handle.Value,
            inputLengths.handle.Value,
            targetLengths.handle.Value,
            blank,
            reduction,
            zeroInfinity));

        // The length tensors are not operands, so their RequiresGrad never marks the loss.
        return FromInvocation(result, Dtype, Device, this, targets);
    }

    /// <summary>
    /// Computes <c>exp(this) / Σ exp(this)</c> along <paramref name="dim"/>, so each slice along that
    /// axis sums to 1.
    /// </summary>
    /// <param name="dim">The axis to normalize along.</param>
    /// <returns>A new tensor of the same shape and element type, owned by the caller and differentiable.</returns>
    public Tensor Softmax(long dim)
    {
        // For example, a row [0, ln 3] along dim 1 becomes [0.25, 0.75], because the exponentials
        // are 1 and 3 and their sum is 4.
        ScorchHandle result = ScorchOp.Invoke(() => Operators.softmax_int(handle.Value, dim, null));

        return Produce(result, Dtype, Device, (long[])shape.Clone(), this);
    }

    /// <summary>
    /// Computes <c>log(softmax(this))</c> along <paramref name="dim"/>.
    /// </summary>
    /// <param name="dim">The axis to normalize along.</param>
    /// <returns>A new tensor of the same shape and element type, owned by the caller and differentiable.</returns>
    public Tensor LogSoftmax(long dim)
    {
        // For the same row the result is [ln 0.25, ln 0.75], about [-1.386, -0.288].
        ScorchHandle result = ScorchOp.Invoke(() => Operators.log_softmax_int(handle.Value, dim, null));

        return Produce(result, Dtype, Device, (long[])shape.Clone(), this);
    }

    /// <summary>
    /// Collects values along <paramref name="dim"/> using pointwise indices shaped like the result.
    /// </summary>
    /// <param name="dim">The axis to gather along.</param>
    /// <param name="index">An <see cref="Dtype.Int64"/> tensor of indices.</param>
    /// <returns>
    /// A new tensor with <paramref name="index"/>'s shape and this tensor's <see cref="Dtype"/>,
    /// owned by the caller and differentiable.
    /// </returns>
    /// <exception cref="ArgumentException">
    /// <paramref name="index"/> is not <see cref="Dtype.Int64"/>, or lives on a different device.
    /// </exception>
    public Tensor Gather(long dim, Tensor index)
    {
        ArgumentNullException.ThrowIfNull(index, nameof(index));
        // Only Int64 indices are accepted. An index of any other integer type throws here instead
        // of being converted.
        if (index.Dtype != Dtype.Int64)
            throw new ArgumentException($"gather requires an Int64 index, got {index.Dtype}.", nameof(index));
        if (Device != index.Device)
            throw new ArgumentException("gather requires the index on the same device.", nameof(index));

        ScorchHandle result = ScorchOp.Invoke(() => Operators.gather(handle.Value, dim, index.handle.Value, false));

        // The result takes the index's shape. For example, a (3, 4) input with dim 1 and a (3, 2)
        // index gives (3, 2).
        return Produce(result, Dtype, Device, (long[])index.shape.Clone(), this, index);
    }

    /// <summary>
    /// Selects entries along <paramref name="dim"/> at a one-dimensional index.
    /// </summary>
    /// <param name="dim">The axis to select along. It may be negative, counting from the end.</param>
    /// <param name="index">
    /// A one-dimensional <see cref="Dtype.Int64"/> tensor — unlike <see cref="Gather"/>'s, which may share
    /// shape with this tensor — on the same device.
    /// </param>
    /// <returns>
    /// A new tensor of this tensor's shape with <paramref name="dim"/>'s length replaced by
    /// <c>index.Count</c>, owned by the caller and differentiable.
    /// </returns>
    /// <exception cref="ArgumentException">
    /// <paramref name="index"/> is not <see cref="Dtype.Int64"/>, is not one-dimensional, lives on a
    /// different device, or <paramref name="dim"/> is out of range.
    /// </exception>
    public Tensor IndexSelect(long dim, Tensor index)
    {
        ArgumentNullException.ThrowIfNull(index, nameof(index));
        if (index.Dtype != Dtype.Int64)
            throw new ArgumentException($"index_select requires an Int64 index, got {index.Dtype}.", nameof(index));
        // The rank is checked here so that index.shape[0] below always exists.
        if (index.shape.Length != 1)
            throw new ArgumentException(
                $"index_select requires a one-dimensional index, got rank {index.shape.Length}.", nameof(index));
        if (Device != index.Device)
            throw new ArgumentException("index_select requires the index on the same device.", nameof(index));

        // A negative dim counts from the end. On rank 3, -1 resolves to 2, while -4 resolves to -1
        // and 3 stays 3; both of those are rejected next. The original dim, not the resolved one,
        // is what the runtime receives.
        int resolvedDim = dim < 0 ? (int)dim + shape.Length : (int)dim;
        if (resolvedDim < 0 || resolvedDim >= shape.Length)
            throw new ArgumentException(
                $"index_select dim {dim} is out of range for rank {shape.Length}.", nameof(dim));

        long[] resultShape = (long[])shape.Clone();
        // For example, shape (5, 4) with dim 0 and an index of 3 entries gives (3, 4).
        resultShape[resolvedDim] = index.shape[0];

        ScorchHandle result = ScorchOp.Invoke(() => Operators.index_select(handle.Value, dim, index.handle.Value));

        // The index is an operand as well as the input, so the gradient rule looks at both.
        return Produce(result, Dtype, Device, resultShape, this, index);
    }

    /// <summary>
    /// Elementwise equality against another tensor, broadcast per <see cref="ShapeMath.Broadcast"/>.
    /// </summary>
    /// <param name="other">The right-hand operand.</param>
    /// <returns>
    /// A new <see cref="Dtype.Bool"/>-typed tensor of the broadcast shape, owned by the caller.
    /// </returns>
    public Tensor Eq(Tensor other)
    {
        // The operands must share a dtype even though the result is always Bool.
        long[] resultShape = CombineElementwise(other, "eq");
        ScorchHandle result = ScorchOp.Invoke(() => Operators.eq_Tensor(handle.Value, other.handle.Value));

        // The result is recorded as Bool regardless of the operands' dtype.
        return Produce(result, Dtype.Bool, Device, resultShape, this, other);
    }

    /// <summary>
    /// Reports whether two tensors share a shape and are equal everywhere, using the runtime's
    /// <c>equal</c>.
    /// </summary>
    public bool AllEqual(Tensor other)
    {
        RequireSameKind(other, "all_equal");
        // Shape is part of the comparison, per the summary, so equal values in shapes (4) and (2,
        // 2) do not count as equal.
        bool result = Operators.equal(handle.Value, other.handle.Value);
        GC.KeepAlive(this);
        GC.KeepAlive(other);
        return result;
    }

    /// <summary>Reports whether every element pair satisfies <c>|a - b| ≤ atol + rtol·|b|</c>.</summary>
    /// <param name="other">The comparand, matching this tensor's dtype and device.</param>
    /// <param name="rtol">The relative tolerance, a fraction of <paramref name="other"/>'s magnitude.</param>
    /// <param name="atol">The absolute tolerance floor, so inputs near zero still compare sensibly.</param>
    /// <returns>True when every corresponding pair is within tolerance.</returns>
    public bool AllClose(Tensor other, double rtol = 1e-5, double atol = 1e-8)
    {
        RequireSameKind(other, "all_close");
        // With the defaults, when the other element is 100 the allowed gap is 1e-8 + 1e-5 * 100 =
        // 0.00100001.
        bool result = Operators.allclose(handle.Value, other.handle.Value, rtol, atol, false);
        GC.KeepAlive(this);
        GC.KeepAlive(other);
        return result;
    }

    /// <summary>
    /// Negates every element (unary minus), producing a tensor of the same shape, element type, and
    /// device.
    /// </summary>
    /// <returns>A new tensor the caller owns, allowing <c>-x</c> and <c>-3.0 * x</c>-style expressions.</returns>
    public Tensor Neg()
    {
        ScorchHandle result = ScorchOp.Invoke(() => Operators.neg(handle.Value));

        return Produce(result, Dtype, Device, (long[])shape.Clone(), this);
    }

    /// <summary>
    /// Rearranges this tensor into a new shape, contiguously in row-major order — <c>-1</c> lets the
    /// runtime infer that dimension from the rest — delegating to <see cref="ShapeMath.Reshape"/> to
    /// resolve <c>-1</c> and validate the element counts before contacting the runtime.
    /// </summary>
    /// <param name="shape">The new dimension sizes; the element counts must match.</param>
    /// <returns>A new tensor the caller owns.</returns>
    public Tensor Reshape(params long[] shape)
    {
        ArgumentNullException.ThrowIfNull(shape, nameof(shape));
        // ShapeMath resolves -1 and checks the element count before the runtime sees anything. For
        // example, (2, 3, 4) reshaped to (4, -1) becomes (4, 6).
        long[] resultShape = ShapeMath.Reshape(this.shape, shape);

        // The runtime receives the resolved shape, so the recorded shape and the handle agree
        // without a read-back.
        ScorchHandle result = ScorchOp.Invoke(() => Operators.reshape(handle.Value, resultShape));

        return Produce(result, Dtype, Device, resultShape, this);
    }

    /// <summary>Negates every element, equivalent to <c>value.Neg()</c> — see <see cref="Neg()"/>.</summary>
    public static Tensor operator -(Tensor value)
    {
        ArgumentNullException.ThrowIfNull(value, nameof(value));
        return value.Neg();
    }

    /// <summary>Scaled elementwise addition in place: <c>add_</c>, with <c>other</c> scaled by <c>factor</c>.</summary>
    internal void AddScaledInPlace(Tensor other, double factor)
    {
        ArgumentNullException.ThrowIfNull(other, nameof(other));

        using ScorchHandle detached = ScorchOp.Invoke(() => Operators.detach(handle.Value));
        // Adds factor times other through a detached alias. For example, 2.0 plus 0.5 at factor 4
        // gives 4.0.
        ScorchOp.Invoke(() => Operators.add__Tensor(detached.Value, other.handle.Value, RawScalar(factor))).Dispose();
        GC.KeepAlive(other);
    }

    /// <summary>In-place scalar multiply: <c>mul_</c>.</summary>
    internal void MultiplyInPlace(double factor)
    {
        using ScorchHandle detached = ScorchOp.Invoke(() => Operators.detach(handle.Value));
        // For example, factor 0.9 turns 10 into 9.
        ScorchOp.Invoke(() => Operators.mul__Scalar(detached.Value, RawScalar(factor))).Dispose();
    }

    /// <summary>In-place scalar add: <c>add_</c>, with <c>alpha</c> fixed at 1.</summary>
    internal void AddInPlace(double value)
    {
        using ScorchHandle detached = ScorchOp.Invoke(() => Operators.detach(handle.Value));
        // The scalar is scaled by One, so this is a plain addition of value.
        ScorchOp.Invoke(() => Operators.add__Scalar(detached.Value, RawScalar(value), One)).Dispose();
    }

    /// <summary>In-place linear interpolation: <c>lerp_</c>, <c>this = this + weight * (end - this)</c>.</summary>
    internal void LerpInPlace(Tensor end, double weight)
    {
        ArgumentNullException.ThrowIfNull(end, nameof(end));

        using ScorchHandle detached = ScorchOp.Invoke(() => Operators.detach(handle.Value));
        // For example, this 2, end 10 and weight 0.25 give 2 + 0.25 * 8 = 4.
        ScorchOp.Invoke(() => Operators.lerp__Scalar(detached.Value, end.handle.Value, RawScalar(weight))).Dispose();
        GC.KeepAlive(end);
    }

    /// <summary>In-place fused elementwise add: <c>addcmul_</c>, <c>this += value * a * b</c>.</summary>
    internal void AddProductInPlace(Tensor a, Tensor b, double value)
    {
        ArgumentNullException.ThrowIfNull(a, nameof(a));
        ArgumentNullException.ThrowIfNull(b, nameof(b));

        using ScorchHandle detached = ScorchOp.Invoke(() => Operators.detach(handle.Value));
        // For example, this 1, a 2, b 3 and value 0.5 give 1 + 0.5 * 6 = 4.
        ScorchOp.Invoke(() => Operators.addcmul_(detached.Value, a.handle.Value, b.handle.Value, RawScalar(value))).Dispose();
        GC.KeepAlive(a);
        GC.KeepAlive(b);
    }

    /// <summary>In-place fused elementwise add: <c>addcdiv_</c>, <c>this += value * a / b</c>.</summary>
    internal void AddQuotientInPlace(Tensor a, Tensor b, double value)
    {
        ArgumentNullException.ThrowIfNull(a, nameof(a));
        ArgumentNullException.ThrowIfNull(b, nameof(b));

        using ScorchHandle detached = ScorchOp.Invoke(() => Operators.detach(handle.Value));
        // For example, this 1, a 2, b 4 and value 0.5 give 1 + 0.5 * 0.5 = 1.25. The division
        // happens in the runtime, so a zero in b follows its arithmetic.
        ScorchOp.Invoke(() => Operators.addcdiv_(detached.Value, a.handle.Value, b.handle.Value, RawScalar(value))).Dispose();
        GC.KeepAlive(a);
        GC.KeepAlive(b);
    }

    /// <summary>In-place clamp to a fixed range: <c>clamp_</c>.</summary>
    internal void ClampInPlace(double min, double max)
    {
        using ScorchHandle detached = ScorchOp.Invoke(() => Operators.detach(handle.Value));
        // Both bounds are applied together. With min 0 and max 1, -0.5 becomes 0 and 1.5 becomes
        // 1.
        ScorchOp.Invoke(() => Operators.clamp_(detached.Value, RawScalar(min), RawScalar(max))).Dispose();
    }

    /// <summary>Elementwise square root, a new tensor (<see cref="Sqrt"/> constructs the
    /// computation graph; this is the graph-detached equivalent for optimizer internals that already
    /// operate outside autograd).</summary>
    internal Tensor SqrtValue() => new(
        ScorchOp.Invoke(() => Operators.sqrt(handle.Value)), Dtype, Device, (long[])shape.Clone());

    /// <summary>Deep copy with the same dtype and data, no autograd state carried over.</summary>
    internal Tensor Clone() => new(
        ScorchOp.Invoke(() => Operators.clone(handle.Value, null)), Dtype, Device, (long[])shape.Clone());

    /// <summary>
    /// Every double factor is tagged F64, so it reaches the runtime without first being rounded to
    /// the tensor's element type.
    /// </summary>
    private static ScorchScalar RawScalar(double value) => new() { Tag = ScalarTag.F64, D = value };

    /// <summary>
    /// Sums along the given dimension and returns a new tensor the caller owns.
    /// </summary>
    /// <param name="dim">The dimension to reduce.</param>
    /// <param name="keepdim">When true, the reduced dimension is retained with length 1.</param>
    /// <param name="dtype">The accumulator's element type; the input's type when <see langword="null"/>.</param>
    /// <returns>The reduced tensor, differentiable.</returns>
    public Tensor Sum(long dim, bool keepdim = false, ScalarType? dtype = null) =>
        Sum([dim], keepdim, dtype);

    /// <summary>
    /// Sums along the given dimensions (or all dimensions when <paramref name="dim"/> is null) and
    /// returns a new tensor the caller owns.
    /// </summary>
    public Tensor Sum(long[] dim = null, bool keepdim = false, ScalarType? dtype = null)
    {
        // A null dim reduces every dimension. For example, (2, 3, 4) summed over dim [1] gives (2,
        // 4), or (2, 1, 4) with keepdim.
        long[] resultShape = ShapeMath.Reduce(shape, dim, keepdim);

        // dtype may be null here. ResolveDtype then records the input's own type, matching the
        // documented behaviour for a null dtype.
        ScorchHandle result = ScorchOp.Invoke(() => Operators.sum_dim_IntList(handle.Value, dim, keepdim, dtype));

        return Produce(result, ResolveDtype(dtype), Device, resultShape, this);
    }

    /// <summary>
    /// Averages along the given dimension and returns a new tensor the caller owns.
    /// </summary>
    /// <param name="dim">The dimension to reduce.</param>
    /// <param name="keepdim">When true, the reduced dimension is retained with length 1.</param>
    /// <param name="dtype">The output's element type; the input's type when <see langword="null"/>.</param>
    /// <returns>The reduced tensor, differentiable.</returns>
    public Tensor Mean(long dim, bool keepdim = false, ScalarType? dtype = null) =>
        Mean([dim], keepdim, dtype);

    /// <summary>
    /// Averages along the given dimensions (or all dimensions when <paramref name="dim"/> is null) and
    /// returns a new tensor the caller owns.
    /// </summary>
    public Tensor Mean(long[] dim = null, bool keepdim = false, ScalarType? dtype = null)
    {
        long[] resultShape = ShapeMath.Reduce(shape, dim, keepdim);
        // Mean resolves the dtype before the call, so the runtime is always told the same type
        // that gets recorded. A Float32 input with no dtype stays Float32.
        ScalarType effective = dtype ?? Dtype.Raw;

        ScorchHandle result = ScorchOp.Invoke(() => Operators.mean_dim(handle.Value, dim, keepdim, effective));

        return Produce(result, new Dtype(effective), Device, resultShape, this);
    }

    public Tensor Amax(long[] dim, bool keepDim = false)
    {
        // Unlike Sum and Mean, Amax has no reduce-everything default, so dim must be given.
        ArgumentNullException.ThrowIfNull(dim, nameof(dim));
        long[] resultShape = ShapeMath.Reduce(shape, dim, keepDim);

        ScorchHandle result = ScorchOp.Invoke(() => Operators.amax(handle.Value, dim, keepDim));

        return Produce(result, Dtype, Device, resultShape, this);
    }

    /// <summary>
    /// Indices of the maximal elements, over all elements or along <paramref name="dim"/>; the result's
    /// element type is <see cref="Dtype.Int64"/>.
    /// </summary>
    public Tensor Argmax(long? dim = null, bool keepdim = false) => IndexReduce(Operators.argmax, dim, keepdim);

    /// <inheritdoc cref="Argmax"/>
    public Tensor Argmin(long? dim = null, bool keepdim = false) => IndexReduce(Operators.argmin, dim, keepdim);

    /// <summary>Shared path of <see cref="Argmax"/> and <see cref="Argmin"/>: both are non-differentiable index-producing reductions.</summary>
    private Tensor IndexReduce(
        Func<IntPtr, long?, bool, IntPtr> op, long? dim, bool keepdim)
    {
        // With no dim the reduction covers every element and the result is recorded as a scalar.
        // Otherwise one dimension is removed, or kept with length 1: (2, 5) with dim 1 gives (2),
        // or (2, 1) with keepdim.
        long[] resultShape = dim is null ? [] : ShapeMath.Reduce(shape, [(long)dim], keepdim);

        ScorchHandle result = ScorchOp.Invoke(() => op(handle.Value, dim, keepdim));

        // Built directly, not through Produce, so an index result never requires a gradient,
        // whatever the input's flag.
        return new Tensor(result, Dtype.Int64, Device, resultShape);
    }

    /// <summary>Null defers to the input's own type.</summary>
    private Dtype ResolveDtype(ScalarType? dtype) => dtype is { } t ? new Dtype(t) : Dtype;

    /// <summary>
    /// Returns the tensor's elements as a byte buffer in row-major order, each element laid out
    /// unaligned at the runtime's own byte width for this tensor's dtype — see
    /// <see cref="HostMarshal.StoreRaw"/>.
    /// </summary>
    internal byte[] ToRawBytes()
    {
        // An empty tensor yields an empty buffer without reaching the runtime.
        if (Count == 0)
            return [];

        // The buffer length is Count times ByteSize. For example, six elements of a 4-byte type
        // take 24 bytes, each written unaligned.
        var result = HostMarshal.StoreRaw(handle.Value, Count, Dtype.Raw, Dtype.ByteSize);
        // Keeps this tensor reachable until the raw store that used its handle value has finished.
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Builds a tensor directly from a byte buffer produced by <see cref="ToRawBytes"/>, taking the
    /// element type as <paramref name="dtype"/> rather than inferring it from a host element type
    /// (unlike <see cref="FromArray{T}"/>) — the "load from raw format" path.
    /// </summary>
    internal static Tensor FromRawBytes(ReadOnlySpan<byte> data, Dtype dtype, long[] shape, Device? device = null)
    {
        long count = NumberOfElements(shape);
        // The buffer must hold exactly count elements at the dtype's byte width. For example,
        // shape (2, 3) of a 4-byte type needs 24 bytes, and any shape with a zero extent needs an
        // empty buffer.
        long expected = count * dtype.ByteSize;
        if (data.Length != expected)
            throw new ArgumentException(
                $"Buffer length {data.Length} does not match {count} {dtype} elements ({expected} bytes).",
                nameof(data));

        Device dev = device ?? Core.Device.Cpu;
        using var scope = new DisposeScope();
        ScorchHandle result;

        if (count == 0)
        {
            // With no elements there is nothing to read, so a zero-filled tensor of the given
            // shape is created directly.
            result = ScorchOp.Invoke(() => Operators.zeros(shape, dtype.Raw, null, dev.Raw, null));
        }
        else
        {
            // The element count is passed with the dtype, so exactly count elements of that width
            // are read from the buffer that was checked above.
            ScorchHandle loaded = HostMarshal.LoadRaw(data, dtype.Raw, count);
            ScorchHandle reshaped = ScorchOp.Invoke(() => Operators.reshape(loaded.Value, shape));

            // Conversion to another device.
            result = ScorchOp.Invoke(() => Operators._to_copy(reshaped.Value, dtype.Raw, null, dev.Raw, null, false, MemoryFormat.Contiguous));
        }

        // The result is moved out of the scope before the scope is disposed, so the returned
        // tensor keeps its handle.
        scope.MoveToParent(result);
        // The shape array passed in becomes this tensor's own and is not copied, so the caller
        // must not change it afterwards.
        return new Tensor(result, dtype, dev, shape);
    }

    /// <inheritdoc cref="TensorExtended._addmm_activation" />
    public Tensor AddmmActivation(Tensor mat1, Tensor mat2, Scalar? beta = null, Scalar? alpha = null, bool useGelu = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators._addmm_activation(Handle.Value, mat1.Handle.Value, mat2.Handle.Value, (beta ?? 1).Raw, (alpha ?? 1).Raw, useGelu)), this.Dtype, this.Device, this, mat1, mat2);

    /// <inheritdoc cref="TensorExtended._autocast_to_full_precision" />
    public Tensor AutocastToFullPrecision(bool cudaEnabled, bool cpuEnabled)
        => FromInvocation(ScorchOp.Invoke(() => Operators._autocast_to_full_precision(Handle.Value, cudaEnabled, cpuEnabled)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._autocast_to_reduced_precision" />
    public Tensor AutocastToReducedPrecision(bool cudaEnabled, bool cpuEnabled, ScalarType cudaDtype, ScalarType cpuDtype)
        => FromInvocation(ScorchOp.Invoke(() => Operators._autocast_to_reduced_precision(Handle.Value, cudaEnabled, cpuEnabled, cudaDtype, cpuDtype)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._conj" />
    public Tensor Conj()
        => FromInvocation(ScorchOp.Invoke(() => Operators._conj(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._conj_physical" />
    public Tensor ConjPhysical()
        => FromInvocation(ScorchOp.Invoke(() => Operators._conj_physical(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._fw_primal" />
    public Tensor FwPrimal(long level)
        => FromInvocation(ScorchOp.Invoke(() => Operators._fw_primal(Handle.Value, level)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._indices" />
    public Tensor Indices()
        => FromInvocation(ScorchOp.Invoke(() => Operators._indices(Handle.Value)), Dtype.Int64, this.Device);

    /// <inheritdoc cref="TensorExtended._is_all_true" />
    public Tensor IsAllTrue()
        => FromInvocation(ScorchOp.Invoke(() => Operators._is_all_true(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._is_any_true" />
    public Tensor IsAnyTrue()
        => FromInvocation(ScorchOp.Invoke(() => Operators._is_any_true(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._lazy_clone" />
    public Tensor LazyClone()
        => FromInvocation(ScorchOp.Invoke(() => Operators._lazy_clone(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._neg_view" />
    public Tensor NegView()
        => FromInvocation(ScorchOp.Invoke(() => Operators._neg_view(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._nested_tensor_size" />
    public Tensor NestedTensorSize()
        => FromInvocation(ScorchOp.Invoke(() => Operators._nested_tensor_size(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._nested_tensor_storage_offsets" />
    public Tensor NestedTensorStorageOffsets()
        => FromInvocation(ScorchOp.Invoke(() => Operators._nested_tensor_storage_offsets(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._nested_tensor_strides" />
    public Tensor NestedTensorStrides()
        => FromInvocation(ScorchOp.Invoke(() => Operators._nested_tensor_strides(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._reshape_alias" />
    public Tensor ReshapeAlias(long[] size, long[] stride)
        => FromInvocation(ScorchOp.Invoke(() => Operators._reshape_alias(Handle.Value, size, stride)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._sparse_mask_projection" />
    public Tensor SparseMaskProjection(Tensor mask, bool accumulateMatches = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators._sparse_mask_projection(Handle.Value, mask.Handle.Value, accumulateMatches)), this.Dtype, this.Device, this, mask);

    /// <inheritdoc cref="TensorExtended._to_dense" />
    public Tensor ToDense(ScalarType? dtype = null, bool? maskedGrad = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators._to_dense(Handle.Value, dtype, maskedGrad)), ResolveDtype(dtype), this.Device, this);

    /// <inheritdoc cref="TensorExtended._to_sparse" />
    public Tensor ToSparse(Layout? layout = null, long[] blocksize = null, long? denseDim = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators._to_sparse(Handle.Value, layout, blocksize, denseDim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._to_sparse_sparse_dim" />
    public Tensor ToSparse(long sparseDim)
        => FromInvocation(ScorchOp.Invoke(() => Operators._to_sparse_sparse_dim(Handle.Value, sparseDim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._to_sparse_bsc" />
    public Tensor ToSparseBsc(long[] blocksize, long? denseDim = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators._to_sparse_bsc(Handle.Value, blocksize, denseDim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._to_sparse_bsr" />
    public Tensor ToSparseBsr(long[] blocksize, long? denseDim = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators._to_sparse_bsr(Handle.Value, blocksize, denseDim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._to_sparse_csc" />
    public Tensor ToSparseCsc(long? denseDim = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators._to_sparse_csc(Handle.Value, denseDim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._to_sparse_csr" />
    public Tensor ToSparseCsr(long? denseDim = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators._to_sparse_csr(Handle.Value, denseDim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended._values" />
    public Tensor Values()
        => FromInvocation(ScorchOp.Invoke(() => Operators._values(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Abs" />
    public Tensor Abs()
        => FromInvocation(ScorchOp.Invoke(() => Operators.abs(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Absolute" />
    public Tensor Absolute()
        => FromInvocation(ScorchOp.Invoke(() => Operators.absolute(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Acos" />
    public Tensor Acos()
        => FromInvocation(ScorchOp.Invoke(() => Operators.acos(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Acosh" />
    public Tensor Acosh()
        => FromInvocation(ScorchOp.Invoke(() => Operators.acosh(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Addbmm" />
    public Tensor Addbmm(Tensor batch1, Tensor batch2, Scalar? beta = null, Scalar? alpha = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.addbmm(Handle.Value, batch1.Handle.Value, batch2.Handle.Value, (beta ?? 1).Raw, (alpha ?? 1).Raw)), this.Dtype, this.Device, this, batch1, batch2);

    /// <inheritdoc cref="TensorExtended.Addcdiv" />
    public Tensor Addcdiv(Tensor tensor1, Tensor tensor2, Scalar? value = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.addcdiv(Handle.Value, tensor1.Handle.Value, tensor2.Handle.Value, (value ?? 1).Raw)), this.Dtype, this.Device, this, tensor1, tensor2);

    /// <inheritdoc cref="TensorExtended.Addcmul" />
    public Tensor Addcmul(Tensor tensor1, Tensor tensor2, Scalar? value = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.addcmul(Handle.Value, tensor1.Handle.Value, tensor2.Handle.Value, (value ?? 1).Raw)), this.Dtype, this.Device, this, tensor1, tensor2);

    /// <inheritdoc cref="TensorExtended.Addmm" />
    public Tensor Addmm(Tensor mat1, Tensor mat2, Scalar? beta = null, Scalar? alpha = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.addmm(Handle.Value, mat1.Handle.Value, mat2.Handle.Value, (beta ?? 1).Raw, (alpha ?? 1).Raw)), this.Dtype, this.Device, this, mat1, mat2);

    /// <inheritdoc cref="TensorExtended.Addmv" />
    public Tensor Addmv(Tensor mat, Tensor vec, Scalar? beta = null, Scalar? alpha = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.addmv(Handle.Value, mat.Handle.Value, vec.Handle.Value, (beta ?? 1).Raw, (alpha ?? 1).Raw)), this.Dtype, this.Device, this, mat, vec);

    /// <inheritdoc cref="TensorExtended.Addr" />
    public Tensor Addr(Tensor vec1, Tensor vec2, Scalar? beta = null, Scalar? alpha = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.addr(Handle.Value, vec1.Handle.Value, vec2.Handle.Value, (beta ?? 1).Raw, (alpha ?? 1).Raw)), this.Dtype, this.Device, this, vec1, vec2);

    /// <inheritdoc cref="TensorExtended.Adjoint" />
    public Tensor Adjoint()
        => FromInvocation(ScorchOp.Invoke(() => Operators.adjoint(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Alias" />
    public Tensor Alias()
        => FromInvocation(ScorchOp.Invoke(() => Operators.alias(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.All()" />
    public Tensor All()
        => FromInvocation(ScorchOp.Invoke(() => Operators.all(Handle.Value)), this.Dtype == Dtype.UInt8 ? Dtype.UInt8 : Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.All(long,bool)" />
    public Tensor All(long dim, bool keepdim = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.all_dim(Handle.Value, dim, keepdim)), this.Dtype == Dtype.UInt8 ? Dtype.UInt8 : Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.All(long[],bool)" />
    public Tensor All(long[] dim = null, bool keepdim = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.all_dims(Handle.Value, dim, keepdim)), this.Dtype == Dtype.UInt8 ? Dtype.UInt8 : Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.Aminmax" />
    public (Tensor Min, Tensor Max) Aminmax(long? dim = null, bool keepdim = false)
    {
        (ScorchHandle amin, ScorchHandle amax) = ScorchOp.Invoke(() => Operators.aminmax(Handle.Value, dim, keepdim));
        // Each of the two handles is wrapped separately, and each shape is read from its own
        // handle. Both list this tensor as their only operand, so both follow its RequiresGrad.
        return (FromInvocation(amin, this.Dtype, this.Device, this), FromInvocation(amax, this.Dtype, this.Device, this));
    }

    /// <inheritdoc cref="TensorExtended.Angle" />
    public Tensor Angle()
        => FromInvocation(ScorchOp.Invoke(() => Operators.angle(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Any()" />
    public Tensor Any()
        => FromInvocation(ScorchOp.Invoke(() => Operators.any(Handle.Value)), this.Dtype == Dtype.UInt8 ? Dtype.UInt8 : Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.Any(long,bool)" />
    public Tensor Any(long dim, bool keepdim = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.any_dim(Handle.Value, dim, keepdim)), this.Dtype == Dtype.UInt8 ? Dtype.UInt8 : Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.Any(long[],bool)" />
    public Tensor Any(long[] dim = null, bool keepdim = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.any_dims(Handle.Value, dim, keepdim)), this.Dtype == Dtype.UInt8 ? Dtype.UInt8 : Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.Arccos" />
    public Tensor Arccos()
        => FromInvocation(ScorchOp.Invoke(() => Operators.arccos(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Arccosh" />
    public Tensor Arccosh()
        => FromInvocation(ScorchOp.Invoke(() => Operators.arccosh(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Arcsin" />
    public Tensor Arcsin()
        => FromInvocation(ScorchOp.Invoke(() => Operators.arcsin(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Arcsinh" />
    public Tensor Arcsinh()
        => FromInvocation(ScorchOp.Invoke(() => Operators.arcsinh(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Arctan" />
    public Tensor Arctan()
        => FromInvocation(ScorchOp.Invoke(() => Operators.arctan(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Arctan2" />
    public Tensor Arctan2(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.arctan2(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Arctanh" />
    public Tensor Arctanh()
        => FromInvocation(ScorchOp.Invoke(() => Operators.arctanh(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Argsort(long,bool)" />
    public Tensor Argsort(long dim = -1, bool descending = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.argsort(Handle.Value, dim, descending)), Dtype.Int64, this.Device);

    /// <inheritdoc cref="TensorExtended.Argsort(bool,long,bool)" />
    public Tensor Argsort(bool stable, long dim = -1, bool descending = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.argsort_stable(Handle.Value, stable, dim, descending)), Dtype.Int64, this.Device);

    /// <inheritdoc cref="TensorExtended.Argwhere" />
    public Tensor Argwhere()
        => FromInvocation(ScorchOp.Invoke(() => Operators.argwhere(Handle.Value)), Dtype.Int64, this.Device);

    /// <inheritdoc cref="TensorExtended.AsStrided" />
    public Tensor AsStrided(long[] size, long[] stride, long? storageOffset = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.as_strided(Handle.Value, size, stride, storageOffset)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.AsStridedScatter" />
    public Tensor AsStridedScatter(Tensor src, long[] size, long[] stride, long? storageOffset = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.as_strided_scatter(Handle.Value, src.Handle.Value, size, stride, storageOffset)), this.Dtype, this.Device, this, src);

    /// <inheritdoc cref="TensorExtended.Asin" />
    public Tensor Asin()
        => FromInvocation(ScorchOp.Invoke(() => Operators.asin(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Asinh" />
    public Tensor Asinh()
        => FromInvocation(ScorchOp.Invoke(() => Operators.asinh(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Atan" />
    public Tensor Atan()
        => FromInvocation(ScorchOp.Invoke(() => Operators.atan(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Atan2" />
    public Tensor Atan2(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.atan2(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Atanh" />
    public Tensor Atanh()
        => FromInvocation(ScorchOp.Invoke(() => Operators.atanh(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Baddbmm" />
    public Tensor Baddbmm(Tensor batch1, Tensor batch2, Scalar? beta = null, Scalar? alpha = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.baddbmm(Handle.Value, batch1.Handle.Value, batch2.Handle.Value, (beta ?? 1).Raw, (alpha ?? 1).Raw)), this.Dtype, this.Device, this, batch1, batch2);

    /// <inheritdoc cref="TensorExtended.Bincount" />
    public Tensor Bincount(Tensor weights = null, long minlength = 0)
        => FromInvocation(ScorchOp.Invoke(() => Operators.bincount(Handle.Value, weights is null ? IntPtr.Zero : weights.Handle.Value, minlength)), this.Dtype, this.Device, this, weights);

    /// <inheritdoc cref="TensorExtended.BitwiseAnd(Scalar)" />
    public Tensor BitwiseAnd(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.bitwise_and_Scalar(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.BitwiseAnd(Tensor)" />
    public Tensor BitwiseAnd(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.bitwise_and_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.BitwiseLeftShift(Tensor)" />
    public Tensor BitwiseLeftShift(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.bitwise_left_shift_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.BitwiseLeftShift(Scalar)" />
    public Tensor BitwiseLeftShift(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.bitwise_left_shift_Tensor_Scalar(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.BitwiseNot" />
    public Tensor BitwiseNot()
        => FromInvocation(ScorchOp.Invoke(() => Operators.bitwise_not(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.BitwiseOr(Scalar)" />
    public Tensor BitwiseOr(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.bitwise_or_Scalar(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.BitwiseOr(Tensor)" />
    public Tensor BitwiseOr(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.bitwise_or_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.BitwiseRightShift(Tensor)" />
    public Tensor BitwiseRightShift(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.bitwise_right_shift_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.BitwiseRightShift(Scalar)" />
    public Tensor BitwiseRightShift(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.bitwise_right_shift_Tensor_Scalar(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.BitwiseXor(Scalar)" />
    public Tensor BitwiseXor(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.bitwise_xor_Scalar(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.BitwiseXor(Tensor)" />
    public Tensor BitwiseXor(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.bitwise_xor_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Bmm" />
    public Tensor Bmm(Tensor mat2)
        => FromInvocation(ScorchOp.Invoke(() => Operators.bmm(Handle.Value, mat2.Handle.Value)), this.Dtype, this.Device, this, mat2);

    /// <inheritdoc cref="TensorExtended.BroadcastTo" />
    public Tensor BroadcastTo(long[] size)
        => FromInvocation(ScorchOp.Invoke(() => Operators.broadcast_to(Handle.Value, size)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.CcolIndices" />
    public Tensor CcolIndices()
        => FromInvocation(ScorchOp.Invoke(() => Operators.ccol_indices(Handle.Value)), Dtype.Int64, this.Device);

    /// <inheritdoc cref="TensorExtended.Ceil" />
    public Tensor Ceil()
        => FromInvocation(ScorchOp.Invoke(() => Operators.ceil(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Chalf" />
    public Tensor Chalf(MemoryFormat? memoryFormat = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.chalf(Handle.Value, memoryFormat)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Cholesky" />
    public Tensor Cholesky(bool upper = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.cholesky(Handle.Value, upper)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.CholeskyInverse" />
    public Tensor CholeskyInverse(bool upper = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.cholesky_inverse(Handle.Value, upper)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.CholeskySolve" />
    public Tensor CholeskySolve(Tensor input2, bool upper = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.cholesky_solve(Handle.Value, input2.Handle.Value, upper)), this.Dtype, this.Device, this, input2);

    /// <inheritdoc cref="TensorExtended.Clamp" />
    public Tensor Clamp(Tensor min = null, Tensor max = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.clamp_Tensor(Handle.Value, min is null ? IntPtr.Zero : min.Handle.Value, max is null ? IntPtr.Zero : max.Handle.Value)), this.Dtype, this.Device, this, min, max);

    /// <inheritdoc cref="TensorExtended.ClampMax(Scalar)" />
    public Tensor ClampMax(Scalar max)
        => FromInvocation(ScorchOp.Invoke(() => Operators.clamp_max(Handle.Value, max.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.ClampMax(Tensor)" />
    public Tensor ClampMax(Tensor max)
        => FromInvocation(ScorchOp.Invoke(() => Operators.clamp_max_Tensor(Handle.Value, max.Handle.Value)), this.Dtype, this.Device, this, max);

    /// <inheritdoc cref="TensorExtended.ClampMin(Scalar)" />
    public Tensor ClampMin(Scalar min)
        => FromInvocation(ScorchOp.Invoke(() => Operators.clamp_min(Handle.Value, min.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.ClampMin(Tensor)" />
    public Tensor ClampMin(Tensor min)
        => FromInvocation(ScorchOp.Invoke(() => Operators.clamp_min_Tensor(Handle.Value, min.Handle.Value)), this.Dtype, this.Device, this, min);

    /// <inheritdoc cref="TensorExtended.Clip" />
    public Tensor Clip(Tensor min = null, Tensor max = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.clip_Tensor(Handle.Value, min is null ? IntPtr.Zero : min.Handle.Value, max is null ? IntPtr.Zero : max.Handle.Value)), this.Dtype, this.Device, this, min, max);

    /// <inheritdoc cref="TensorExtended.Coalesce" />
    public Tensor Coalesce()
        => FromInvocation(ScorchOp.Invoke(() => Operators.coalesce(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.ColIndices" />
    public Tensor ColIndices()
        => FromInvocation(ScorchOp.Invoke(() => Operators.col_indices(Handle.Value)), Dtype.Int64, this.Device);

    /// <inheritdoc cref="TensorExtended.Copysign(Scalar)" />
    public Tensor Copysign(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.copysign_Scalar(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Copysign(Tensor)" />
    public Tensor Copysign(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.copysign_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Corrcoef" />
    public Tensor Corrcoef()
        => FromInvocation(ScorchOp.Invoke(() => Operators.corrcoef(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Cos" />
    public Tensor Cos()
        => FromInvocation(ScorchOp.Invoke(() => Operators.cos(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Cosh" />
    public Tensor Cosh()
        => FromInvocation(ScorchOp.Invoke(() => Operators.cosh(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.CountNonzero()" />
    public Tensor CountNonzero(long? dim = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.count_nonzero(Handle.Value, dim)), Dtype.Int64, this.Device);

    /// <inheritdoc cref="TensorExtended.CountNonzero(long[])" />
    public Tensor CountNonzero(long[] dim)
        => FromInvocation(ScorchOp.Invoke(() => Operators.count_nonzero_dim_IntList(Handle.Value, dim)), Dtype.Int64, this.Device);

    /// <inheritdoc cref="TensorExtended.Cov" />
    public Tensor Cov(long correction = 1, Tensor fweights = null, Tensor aweights = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.cov(Handle.Value, correction, fweights is null ? IntPtr.Zero : fweights.Handle.Value, aweights is null ? IntPtr.Zero : aweights.Handle.Value)), this.Dtype, this.Device, this, fweights, aweights);

    /// <inheritdoc cref="TensorExtended.Cross" />
    public Tensor Cross(Tensor other, long? dim = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.cross(Handle.Value, other.Handle.Value, dim)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.CrowIndices" />
    public Tensor CrowIndices()
        => FromInvocation(ScorchOp.Invoke(() => Operators.crow_indices(Handle.Value)), Dtype.Int64, this.Device);

    /// <inheritdoc cref="TensorExtended.Cummax" />
    public (Tensor Values, Tensor Indices) Cummax(long dim)
    {
        (ScorchHandle v, ScorchHandle i) = ScorchOp.Invoke(() => Operators.cummax(Handle.Value, dim));
        return (FromInvocation(v, this.Dtype, this.Device, this), FromInvocation(i, Dtype.Int64, this.Device));
    }

    /// <inheritdoc cref="TensorExtended.Cummin" />
    public (Tensor Values, Tensor Indices) Cummin(long dim)
    {
        (ScorchHandle v, ScorchHandle i) = ScorchOp.Invoke(() => Operators.cummin(Handle.Value, dim));
        return (FromInvocation(v, this.Dtype, this.Device, this), FromInvocation(i, Dtype.Int64, this.Device));
    }

    /// <inheritdoc cref="TensorExtended.Cumprod" />
    public Tensor Cumprod(long dim, ScalarType? dtype = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.cumprod(Handle.Value, dim, dtype)), ResolveDtype(dtype), this.Device, this);

    /// <inheritdoc cref="TensorExtended.Cumsum" />
    public Tensor Cumsum(long dim, ScalarType? dtype = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.cumsum(Handle.Value, dim, dtype)), ResolveDtype(dtype), this.Device, this);

    /// <inheritdoc cref="TensorExtended.Data" />
    public Tensor Data()
        => FromInvocation(ScorchOp.Invoke(() => Operators.data(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Deg2rad" />
    public Tensor Deg2rad()
        => FromInvocation(ScorchOp.Invoke(() => Operators.deg2rad(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Dequantize" />
    public Tensor Dequantize()
        => FromInvocation(ScorchOp.Invoke(() => Operators.dequantize_self(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Det" />
    public Tensor Det()
        => FromInvocation(ScorchOp.Invoke(() => Operators.det(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Diag" />
    public Tensor Diag(long diagonal = 0)
        => FromInvocation(ScorchOp.Invoke(() => Operators.diag(Handle.Value, diagonal)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.DiagEmbed" />
    public Tensor DiagEmbed(long offset = 0, long dim1 = -2, long dim2 = -1)
        => FromInvocation(ScorchOp.Invoke(() => Operators.diag_embed(Handle.Value, offset, dim1, dim2)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Diagflat" />
    public Tensor Diagflat(long offset = 0)
        => FromInvocation(ScorchOp.Invoke(() => Operators.diagflat(Handle.Value, offset)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Diagonal" />
    public Tensor Diagonal(long offset = 0, long dim1 = 0, long dim2 = 1)
        => FromInvocation(ScorchOp.Invoke(() => Operators.diagonal(Handle.Value, offset, dim1, dim2)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.DiagonalScatter" />
    public Tensor DiagonalScatter(Tensor src, long offset = 0, long dim1 = 0, long dim2 = 1)
        => FromInvocation(ScorchOp.Invoke(() => Operators.diagonal_scatter(Handle.Value, src.Handle.Value, offset, dim1, dim2)), this.Dtype, this.Device, this, src);

    /// <inheritdoc cref="TensorExtended.Diff" />
    public Tensor Diff(long n = 1, long dim = -1, Tensor prepend = null, Tensor append = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.diff(Handle.Value, n, dim, prepend is null ? IntPtr.Zero : prepend.Handle.Value, append is null ? IntPtr.Zero : append.Handle.Value)), this.Dtype, this.Device, this, prepend, append);

    /// <inheritdoc cref="TensorExtended.Digamma" />
    public Tensor Digamma()
        => FromInvocation(ScorchOp.Invoke(() => Operators.digamma(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Dist" />
    public Tensor Dist(Tensor other, Scalar? p = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.dist(Handle.Value, other.Handle.Value, (p ?? 2).Raw)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Div(Scalar)" />
    public Tensor Div(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.div_Scalar(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Div(Tensor)" />
    public Tensor Div(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.div_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Divide(Scalar)" />
    public Tensor Divide(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.divide_Scalar(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Divide(Tensor)" />
    public Tensor Divide(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.divide_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Dot" />
    public Tensor Dot(Tensor tensor)
        => FromInvocation(ScorchOp.Invoke(() => Operators.dot(Handle.Value, tensor.Handle.Value)), this.Dtype, this.Device, this, tensor);

    /// <inheritdoc cref="TensorExtended.Erf" />
    public Tensor Erf()
        => FromInvocation(ScorchOp.Invoke(() => Operators.erf(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Erfc" />
    public Tensor Erfc()
        => FromInvocation(ScorchOp.Invoke(() => Operators.erfc(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Erfinv" />
    public Tensor Erfinv()
        => FromInvocation(ScorchOp.Invoke(() => Operators.erfinv(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Exp" />
    public Tensor Exp()
        => FromInvocation(ScorchOp.Invoke(() => Operators.exp(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Exp2" />
    public Tensor Exp2()
        => FromInvocation(ScorchOp.Invoke(() => Operators.exp2(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Expand" />
    public Tensor Expand(long[] size, bool @implicit = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.expand(Handle.Value, size, @implicit)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.ExpandAs" />
    public Tensor ExpandAs(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.expand_as(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Expm1" />
    public Tensor Expm1()
        => FromInvocation(ScorchOp.Invoke(() => Operators.expm1(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Fix" />
    public Tensor Fix()
        => FromInvocation(ScorchOp.Invoke(() => Operators.fix(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Flatten(long,long)" />
    public Tensor Flatten(long startDim = 0, long endDim = -1)
        => FromInvocation(ScorchOp.Invoke(() => Operators.flatten_using_ints(Handle.Value, startDim, endDim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Flip" />
    public Tensor Flip(long[] dims)
        => FromInvocation(ScorchOp.Invoke(() => Operators.flip(Handle.Value, dims)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Fliplr" />
    public Tensor Fliplr()
        => FromInvocation(ScorchOp.Invoke(() => Operators.fliplr(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Flipud" />
    public Tensor Flipud()
        => FromInvocation(ScorchOp.Invoke(() => Operators.flipud(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.FloatPower(Scalar)" />
    public Tensor FloatPower(Scalar exponent)
        => FromInvocation(ScorchOp.Invoke(() => Operators.float_power_Tensor_Scalar(Handle.Value, exponent.Raw)), Dtype.Float64, this.Device, this);

    /// <inheritdoc cref="TensorExtended.FloatPower(Tensor)" />
    public Tensor FloatPower(Tensor exponent)
        => FromInvocation(ScorchOp.Invoke(() => Operators.float_power_Tensor_Tensor(Handle.Value, exponent.Handle.Value)), Dtype.Float64, this.Device, this, exponent);

    /// <inheritdoc cref="TensorExtended.Floor" />
    public Tensor Floor()
        => FromInvocation(ScorchOp.Invoke(() => Operators.floor(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.FloorDivide(Tensor)" />
    public Tensor FloorDivide(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.floor_divide(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.FloorDivide(Scalar)" />
    public Tensor FloorDivide(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.floor_divide_Scalar(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Fmax" />
    public Tensor Fmax(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.fmax(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Fmin" />
    public Tensor Fmin(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.fmin(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Fmod(Scalar)" />
    public Tensor Fmod(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.fmod_Scalar(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Fmod(Tensor)" />
    public Tensor Fmod(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.fmod_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Frac" />
    public Tensor Frac()
        => FromInvocation(ScorchOp.Invoke(() => Operators.frac(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Frexp" />
    public (Tensor Mantissa, Tensor Exponent) Frexp()
    {
        (ScorchHandle m, ScorchHandle e) = ScorchOp.Invoke(() => Operators.frexp_Tensor(Handle.Value));
        // The mantissa and exponent are wrapped separately, each with its shape read from its own
        // handle. Only the mantissa has this tensor as its operand; the exponent is Int32.
        return (FromInvocation(m, this.Dtype, this.Device, this), FromInvocation(e, Dtype.Int32, this.Device));
    }

    /// <inheritdoc cref="TensorExtended.Gcd" />
    public Tensor Gcd(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.gcd(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Ge(Scalar)" />
    public Tensor Ge(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.ge_Scalar(Handle.Value, other.Raw)), Dtype.Bool, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Ge(Tensor)" />
    public Tensor Ge(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.ge_Tensor(Handle.Value, other.Handle.Value)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Geqrf" />
    public (Tensor A, Tensor Tau) Geqrf()
    {
        (ScorchHandle a, ScorchHandle tau) = ScorchOp.Invoke(() => Operators.geqrf(Handle.Value));
        return (FromInvocation(a, this.Dtype, this.Device, this), FromInvocation(tau, this.Dtype, this.Device, this));
    }

    /// <inheritdoc cref="TensorExtended.Ger" />
    public Tensor Ger(Tensor vec2)
        => FromInvocation(ScorchOp.Invoke(() => Operators.ger(Handle.Value, vec2.Handle.Value)), this.Dtype, this.Device, this, vec2);

    /// <inheritdoc cref="TensorExtended.Greater(Scalar)" />
    public Tensor Greater(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.greater_Scalar(Handle.Value, other.Raw)), Dtype.Bool, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Greater(Tensor)" />
    public Tensor Greater(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.greater_Tensor(Handle.Value, other.Handle.Value)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.GreaterEqual(Scalar)" />
    public Tensor GreaterEqual(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.greater_equal_Scalar(Handle.Value, other.Raw)), Dtype.Bool, this.Device, this);

    /// <inheritdoc cref="TensorExtended.GreaterEqual(Tensor)" />
    public Tensor GreaterEqual(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.greater_equal_Tensor(Handle.Value, other.Handle.Value)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Gt(Scalar)" />
    public Tensor Gt(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.gt_Scalar(Handle.Value, other.Raw)), Dtype.Bool, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Gt(Tensor)" />
    public Tensor Gt(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.gt_Tensor(Handle.Value, other.Handle.Value)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Hardshrink" />
    public Tensor Hardshrink(Scalar? lambd = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.hardshrink(Handle.Value, (lambd ?? 0.5).Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Heaviside" />
    public Tensor Heaviside(Tensor values)
        => FromInvocation(ScorchOp.Invoke(() => Operators.heaviside(Handle.Value, values.Handle.Value)), this.Dtype, this.Device, this, values);

    /// <inheritdoc cref="TensorExtended.Histc" />
    public Tensor Histc(long bins = 100, Scalar? min = null, Scalar? max = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.histc(Handle.Value, bins, (min ?? 0).Raw, (max ?? 0).Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Histogram(long,double[],Tensor,bool)" />
    public (Tensor Hist, Tensor BinEdges) Histogram(
        long bins = 100,
        double[] range = null,
        Tensor weight = null,
        bool density = false)
    {
        (ScorchHandle hist, ScorchHandle edges) = ScorchOp.Invoke(() => Operators.histogram_bin_ct(
            Handle.Value, bins, range, weight is null ? IntPtr.Zero : weight.Handle.Value, density));
        // A null weight is skipped as an operand by Produce. When a weight is given, it marks both
        // the counts and the edges.
        return (FromInvocation(hist, this.Dtype, this.Device, this, weight),
            FromInvocation(edges, this.Dtype, this.Device, this, weight));
    }

    /// <inheritdoc cref="TensorExtended.Histogram(Tensor,Tensor,bool)" />
    public (Tensor Hist, Tensor BinEdges) Histogram(Tensor bins, Tensor weight = null, bool density = false)
    {
        (ScorchHandle hist, ScorchHandle edges) = ScorchOp.Invoke(() => Operators.histogram_bins_tensor(
            Handle.Value, bins.Handle.Value, weight is null ? IntPtr.Zero : weight.Handle.Value, density));
        // Both the bins tensor and any weight are operands of both results.
        return (FromInvocation(hist, this.Dtype, this.Device, this, bins, weight),
            FromInvocation(edges, this.Dtype, this.Device, this, bins, weight));
    }

    /// <inheritdoc cref="TensorExtended.Hypot" />
    public Tensor Hypot(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.hypot(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.I0" />
    public Tensor I0()
        => FromInvocation(ScorchOp.Invoke(() => Operators.i0(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Igamma" />
    public Tensor Igamma(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.igamma(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Igammac" />
    public Tensor Igammac(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.igammac(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.IndexAdd" />
    public Tensor IndexAdd(long dim, Tensor index, Tensor source, Scalar? alpha = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.index_add(Handle.Value, dim, index.Handle.Value, source.Handle.Value, (alpha ?? 1).Raw)), this.Dtype, this.Device, this, index, source);

    /// <inheritdoc cref="TensorExtended.IndexCopy" />
    public Tensor IndexCopy(long dim, Tensor index, Tensor source)
        => FromInvocation(ScorchOp.Invoke(() => Operators.index_copy(Handle.Value, dim, index.Handle.Value, source.Handle.Value)), this.Dtype, this.Device, this, index, source);

    /// <inheritdoc cref="TensorExtended.IndexFill(long,Tensor,Scalar)" />
    public Tensor IndexFill(long dim, Tensor index, Scalar value)
        => FromInvocation(ScorchOp.Invoke(() => Operators.index_fill_int_Scalar(Handle.Value, dim, index.Handle.Value, value.Raw)), this.Dtype, this.Device, this, index);

    /// <inheritdoc cref="TensorExtended.IndexFill(long,Tensor,Tensor)" />
    public Tensor IndexFill(long dim, Tensor index, Tensor value)
        => FromInvocation(ScorchOp.Invoke(() => Operators.index_fill_int_Tensor(Handle.Value, dim, index.Handle.Value, value.Handle.Value)), this.Dtype, this.Device, this, index, value);

    /// <inheritdoc cref="TensorExtended.Inner" />
    public Tensor Inner(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.inner(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.IntRepr" />
    public Tensor IntRepr()
        => FromInvocation(ScorchOp.Invoke(() => Operators.int_repr(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Inverse" />
    public Tensor Inverse()
        => FromInvocation(ScorchOp.Invoke(() => Operators.inverse(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Isclose" />
    public Tensor Isclose(Tensor other, double rtol = 1e-05, double atol = 1e-08, bool equalNan = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.isclose(Handle.Value, other.Handle.Value, rtol, atol, equalNan)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Isfinite" />
    public Tensor Isfinite()
        => FromInvocation(ScorchOp.Invoke(() => Operators.isfinite(Handle.Value)), Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.Isinf" />
    public Tensor Isinf()
        => FromInvocation(ScorchOp.Invoke(() => Operators.isinf(Handle.Value)), Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.Isnan" />
    public Tensor Isnan()
        => FromInvocation(ScorchOp.Invoke(() => Operators.isnan(Handle.Value)), Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.Isneginf" />
    public Tensor Isneginf()
        => FromInvocation(ScorchOp.Invoke(() => Operators.isneginf(Handle.Value)), Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.Isposinf" />
    public Tensor Isposinf()
        => FromInvocation(ScorchOp.Invoke(() => Operators.isposinf(Handle.Value)), Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.Isreal" />
    public Tensor Isreal()
        => FromInvocation(ScorchOp.Invoke(() => Operators.isreal(Handle.Value)), Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.Istft" />
    public Tensor Istft(
        long nFft,
        long? hopLength = null,
        long? winLength = null,
        Tensor window = null,
        bool center = true,
        bool normalized = false,
        bool? onesided = null,
        long? length = null,
        bool returnComplex = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.istft(
            Handle.Value, nFft, hopLength, winLength,
            window is null ? IntPtr.Zero : window.Handle.Value,
            center, normalized, onesided, length, returnComplex)), this.Dtype, this.Device, this, window);

    /// <inheritdoc cref="TensorExtended.Kron" />
    public Tensor Kron(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.kron(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Kthvalue" />
    public (Tensor Values, Tensor Indices) Kthvalue(long k, long dim = -1, bool keepdim = false)
    {
        (ScorchHandle v, ScorchHandle i) = ScorchOp.Invoke(() => Operators.kthvalue(Handle.Value, k, dim, keepdim));
        return (FromInvocation(v, this.Dtype, this.Device, this), FromInvocation(i, Dtype.Int64, this.Device));
    }

    /// <inheritdoc cref="TensorExtended.Lcm" />
    public Tensor Lcm(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.lcm(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Ldexp(Tensor)" />
    public Tensor Ldexp(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.ldexp_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Le(Scalar)" />
    public Tensor Le(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.le_Scalar(Handle.Value, other.Raw)), Dtype.Bool, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Le(Tensor)" />
    public Tensor Le(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.le_Tensor(Handle.Value, other.Handle.Value)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Lerp(Tensor,Scalar)" />
    public Tensor Lerp(Tensor end, Scalar weight)
        => FromInvocation(ScorchOp.Invoke(() => Operators.lerp_Scalar(Handle.Value, end.Handle.Value, weight.Raw)), this.Dtype, this.Device, this, end);

    /// <inheritdoc cref="TensorExtended.Lerp(Tensor,Tensor)" />
    public Tensor Lerp(Tensor end, Tensor weight)
        => FromInvocation(ScorchOp.Invoke(() => Operators.lerp_Tensor(Handle.Value, end.Handle.Value, weight.Handle.Value)), this.Dtype, this.Device, this, end, weight);

    /// <inheritdoc cref="TensorExtended.Less(Scalar)" />
    public Tensor Less(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.less_Scalar(Handle.Value, other.Raw)), Dtype.Bool, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Less(Tensor)" />
    public Tensor Less(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.less_Tensor(Handle.Value, other.Handle.Value)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.LessEqual(Scalar)" />
    public Tensor LessEqual(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.less_equal_Scalar(Handle.Value, other.Raw)), Dtype.Bool, this.Device, this);

    /// <inheritdoc cref="TensorExtended.LessEqual(Tensor)" />
    public Tensor LessEqual(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.less_equal_Tensor(Handle.Value, other.Handle.Value)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Lgamma" />
    public Tensor Lgamma()
        => FromInvocation(ScorchOp.Invoke(() => Operators.lgamma(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Log" />
    public Tensor Log()
        => FromInvocation(ScorchOp.Invoke(() => Operators.log(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Log10" />
    public Tensor Log10()
        => FromInvocation(ScorchOp.Invoke(() => Operators.log10(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Log1p" />
    public Tensor Log1p()
        => FromInvocation(ScorchOp.Invoke(() => Operators.log1p(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Log2" />
    public Tensor Log2()
        => FromInvocation(ScorchOp.Invoke(() => Operators.log2(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Logaddexp" />
    public Tensor Logaddexp(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.logaddexp(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Logaddexp2" />
    public Tensor Logaddexp2(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.logaddexp2(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Logcumsumexp" />
    public Tensor Logcumsumexp(long dim)
        => FromInvocation(ScorchOp.Invoke(() => Operators.logcumsumexp(Handle.Value, dim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Logdet" />
    public Tensor Logdet()
        => FromInvocation(ScorchOp.Invoke(() => Operators.logdet(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.LogicalAnd" />
    public Tensor LogicalAnd(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.logical_and(Handle.Value, other.Handle.Value)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.LogicalNot" />
    public Tensor LogicalNot()
        => FromInvocation(ScorchOp.Invoke(() => Operators.logical_not(Handle.Value)), Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.LogicalOr" />
    public Tensor LogicalOr(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.logical_or(Handle.Value, other.Handle.Value)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.LogicalXor" />
    public Tensor LogicalXor(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.logical_xor(Handle.Value, other.Handle.Value)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Logit" />
    public Tensor Logit(double? eps = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.logit(Handle.Value, eps)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Logsumexp" />
    public Tensor Logsumexp(long[] dim, bool keepdim = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.logsumexp(Handle.Value, dim, keepdim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Lt(Scalar)" />
    public Tensor Lt(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.lt_Scalar(Handle.Value, other.Raw)), Dtype.Bool, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Lt(Tensor)" />
    public Tensor Lt(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.lt_Tensor(Handle.Value, other.Handle.Value)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.LuSolve" />
    public Tensor LuSolve(Tensor lUData, Tensor lUPivots)
        => FromInvocation(ScorchOp.Invoke(() => Operators.lu_solve(Handle.Value, lUData.Handle.Value, lUPivots.Handle.Value)), this.Dtype, this.Device, this, lUData, lUPivots);

    /// <inheritdoc cref="TensorExtended.MH" />
    public Tensor MH()
        => FromInvocation(ScorchOp.Invoke(() => Operators.mH(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.MT" />
    public Tensor MT()
        => FromInvocation(ScorchOp.Invoke(() => Operators.mT(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.MaskedFill(Tensor,Scalar)" />
    public Tensor MaskedFill(Tensor mask, Scalar value)
        => FromInvocation(ScorchOp.Invoke(() => Operators.masked_fill_Scalar(Handle.Value, mask.Handle.Value, value.Raw)), this.Dtype, this.Device, this, mask);

    /// <inheritdoc cref="TensorExtended.MaskedFill(Tensor,Tensor)" />
    public Tensor MaskedFill(Tensor mask, Tensor value)
        => FromInvocation(ScorchOp.Invoke(() => Operators.masked_fill_Tensor(Handle.Value, mask.Handle.Value, value.Handle.Value)), this.Dtype, this.Device, this, mask, value);

    /// <inheritdoc cref="TensorExtended.MaskedScatter" />
    public Tensor MaskedScatter(Tensor mask, Tensor source)
        => FromInvocation(ScorchOp.Invoke(() => Operators.masked_scatter(Handle.Value, mask.Handle.Value, source.Handle.Value)), this.Dtype, this.Device, this, mask, source);

    /// <inheritdoc cref="TensorExtended.MaskedSelect" />
    public Tensor MaskedSelect(Tensor mask)
        => FromInvocation(ScorchOp.Invoke(() => Operators.masked_select(Handle.Value, mask.Handle.Value)), this.Dtype, this.Device, this, mask);

    /// <inheritdoc cref="TensorExtended.MatrixH" />
    public Tensor MatrixH()
        => FromInvocation(ScorchOp.Invoke(() => Operators.matrix_H(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.MatrixExp" />
    public Tensor MatrixExp()
        => FromInvocation(ScorchOp.Invoke(() => Operators.matrix_exp(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.MatrixPower" />
    public Tensor MatrixPower(long n)
        => FromInvocation(ScorchOp.Invoke(() => Operators.matrix_power(Handle.Value, n)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Max()" />
    public Tensor Max()
        => FromInvocation(ScorchOp.Invoke(() => Operators.max(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Max(long,bool)" />
    public (Tensor Values, Tensor Indices) Max(long dim, bool keepdim = false)
    {
        (ScorchHandle v, ScorchHandle i) = ScorchOp.Invoke(() => Operators.max_dim(Handle.Value, dim, keepdim));
        return (FromInvocation(v, this.Dtype, this.Device, this), FromInvocation(i, Dtype.Int64, this.Device));
    }

    /// <inheritdoc cref="TensorExtended.Max(Tensor)" />
    public Tensor Max(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.max_other(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Maximum" />
    public Tensor Maximum(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.maximum(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Median()" />
    public Tensor Median()
        => FromInvocation(ScorchOp.Invoke(() => Operators.median(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Median(long,bool)" />
    public (Tensor Values, Tensor Indices) Median(long dim, bool keepdim = false)
    {
        (ScorchHandle v, ScorchHandle i) = ScorchOp.Invoke(() => Operators.median_dim(Handle.Value, dim, keepdim));
        return (FromInvocation(v, this.Dtype, this.Device, this), FromInvocation(i, Dtype.Int64, this.Device));
    }

    /// <inheritdoc cref="TensorExtended.Min()" />
    public Tensor Min()
        => FromInvocation(ScorchOp.Invoke(() => Operators.min(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Min(long,bool)" />
    public (Tensor Values, Tensor Indices) Min(long dim, bool keepdim = false)
    {
        (ScorchHandle v, ScorchHandle i) = ScorchOp.Invoke(() => Operators.min_dim(Handle.Value, dim, keepdim));
        return (FromInvocation(v, this.Dtype, this.Device, this), FromInvocation(i, Dtype.Int64, this.Device));
    }

    /// <inheritdoc cref="TensorExtended.Min(Tensor)" />
    public Tensor Min(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.min_other(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Minimum" />
    public Tensor Minimum(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.minimum(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Mm" />
    public Tensor Mm(Tensor mat2)
        => FromInvocation(ScorchOp.Invoke(() => Operators.mm(Handle.Value, mat2.Handle.Value)), this.Dtype, this.Device, this, mat2);

    /// <inheritdoc cref="TensorExtended.Mode" />
    public (Tensor Values, Tensor Indices) Mode(long dim = -1, bool keepdim = false)
    {
        (ScorchHandle v, ScorchHandle i) = ScorchOp.Invoke(() => Operators.mode(Handle.Value, dim, keepdim));
        return (FromInvocation(v, this.Dtype, this.Device, this), FromInvocation(i, Dtype.Int64, this.Device));
    }

    /// <inheritdoc cref="TensorExtended.Moveaxis(long,long)" />
    public Tensor Moveaxis(long source, long destination)
        => FromInvocation(ScorchOp.Invoke(() => Operators.moveaxis_int(Handle.Value, source, destination)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Moveaxis(long[],long[])" />
    public Tensor Moveaxis(long[] source, long[] destination)
        => FromInvocation(ScorchOp.Invoke(() => Operators.moveaxis_intlist(Handle.Value, source, destination)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Movedim(long,long)" />
    public Tensor Movedim(long source, long destination)
        => FromInvocation(ScorchOp.Invoke(() => Operators.movedim_int(Handle.Value, source, destination)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Movedim(long[],long[])" />
    public Tensor Movedim(long[] source, long[] destination)
        => FromInvocation(ScorchOp.Invoke(() => Operators.movedim_intlist(Handle.Value, source, destination)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Msort" />
    public Tensor Msort()
        => FromInvocation(ScorchOp.Invoke(() => Operators.msort(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Multiply(Scalar)" />
    public Tensor Multiply(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.multiply_Scalar(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Multiply(Tensor)" />
    public Tensor Multiply(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.multiply_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Mv" />
    public Tensor Mv(Tensor vec)
        => FromInvocation(ScorchOp.Invoke(() => Operators.mv(Handle.Value, vec.Handle.Value)), this.Dtype, this.Device, this, vec);

    /// <inheritdoc cref="TensorExtended.Mvlgamma" />
    public Tensor Mvlgamma(long p)
        => FromInvocation(ScorchOp.Invoke(() => Operators.mvlgamma(Handle.Value, p)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.NanToNum" />
    public Tensor NanToNum(double? nan = null, double? posinf = null, double? neginf = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.nan_to_num(Handle.Value, nan, posinf, neginf)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Nanmean" />
    public Tensor Nanmean(long[] dim = null, bool keepdim = false, ScalarType? dtype = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.nanmean(Handle.Value, dim, keepdim, dtype)), ResolveDtype(dtype), this.Device, this);

    /// <inheritdoc cref="TensorExtended.Nanmedian()" />
    public Tensor Nanmedian()
        => FromInvocation(ScorchOp.Invoke(() => Operators.nanmedian(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Nanmedian(long,bool)" />
    public (Tensor Values, Tensor Indices) Nanmedian(long dim, bool keepdim = false)
    {
        (ScorchHandle v, ScorchHandle i) = ScorchOp.Invoke(() => Operators.nanmedian_dim(Handle.Value, dim, keepdim));
        return (FromInvocation(v, this.Dtype, this.Device, this), FromInvocation(i, Dtype.Int64, this.Device));
    }

    /// <inheritdoc cref="TensorExtended.Nansum" />
    public Tensor Nansum(long[] dim = null, bool keepdim = false, ScalarType? dtype = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.nansum(Handle.Value, dim, keepdim, dtype)), ResolveDtype(dtype), this.Device, this);

    /// <inheritdoc cref="TensorExtended.Narrow(long,long,long)" />
    public Tensor Narrow(long dim, long start, long length)
        => FromInvocation(ScorchOp.Invoke(() => Operators.narrow(Handle.Value, dim, start, length)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Narrow(long,Tensor,long)" />
    public Tensor Narrow(long dim, Tensor start, long length)
        => FromInvocation(ScorchOp.Invoke(() => Operators.narrow_Tensor(Handle.Value, dim, start.Handle.Value, length)), this.Dtype, this.Device, this, start);

    /// <inheritdoc cref="TensorExtended.NarrowCopy" />
    public Tensor NarrowCopy(long dim, long start, long length)
        => FromInvocation(ScorchOp.Invoke(() => Operators.narrow_copy(Handle.Value, dim, start, length)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Ne(Scalar)" />
    public Tensor Ne(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.ne_Scalar(Handle.Value, other.Raw)), Dtype.Bool, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Ne(Tensor)" />
    public Tensor Ne(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.ne_Tensor(Handle.Value, other.Handle.Value)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Negative" />
    public Tensor Negative()
        => FromInvocation(ScorchOp.Invoke(() => Operators.negative(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Nextafter" />
    public Tensor Nextafter(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.nextafter(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Nonzero" />
    public Tensor Nonzero()
        => FromInvocation(ScorchOp.Invoke(() => Operators.nonzero(Handle.Value)), Dtype.Int64, this.Device);

    /// <inheritdoc cref="TensorExtended.NonzeroStatic" />
    public Tensor NonzeroStatic(long size, long fillValue = -1)
        => FromInvocation(ScorchOp.Invoke(() => Operators.nonzero_static(Handle.Value, size, fillValue)), Dtype.Int64, this.Device);

    /// <inheritdoc cref="TensorExtended.Norm(Scalar)" />
    public Tensor Norm(Scalar? p = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.norm_Scalar(Handle.Value, (p ?? 2).Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.NotEqual(Scalar)" />
    public Tensor NotEqual(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.not_equal_Scalar(Handle.Value, other.Raw)), Dtype.Bool, this.Device, this);

    /// <inheritdoc cref="TensorExtended.NotEqual(Tensor)" />
    public Tensor NotEqual(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.not_equal_Tensor(Handle.Value, other.Handle.Value)), Dtype.Bool, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.NumpyT" />
    public Tensor NumpyT()
        => FromInvocation(ScorchOp.Invoke(() => Operators.numpy_T(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Orgqr" />
    public Tensor Orgqr(Tensor input2)
        => FromInvocation(ScorchOp.Invoke(() => Operators.orgqr(Handle.Value, input2.Handle.Value)), this.Dtype, this.Device, this, input2);

    /// <inheritdoc cref="TensorExtended.Ormqr" />
    public Tensor Ormqr(Tensor input2, Tensor input3, bool left = true, bool transpose = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.ormqr(Handle.Value, input2.Handle.Value, input3.Handle.Value, left, transpose)), this.Dtype, this.Device, this, input2, input3);

    /// <inheritdoc cref="TensorExtended.Outer" />
    public Tensor Outer(Tensor vec2)
        => FromInvocation(ScorchOp.Invoke(() => Operators.outer(Handle.Value, vec2.Handle.Value)), this.Dtype, this.Device, this, vec2);

    /// <inheritdoc cref="TensorExtended.Permute" />
    public Tensor Permute(long[] dims)
        => FromInvocation(ScorchOp.Invoke(() => Operators.permute(Handle.Value, dims)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Pinverse" />
    public Tensor Pinverse(double rcond = 1e-15)
        => FromInvocation(ScorchOp.Invoke(() => Operators.pinverse(Handle.Value, rcond)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Positive" />
    public Tensor Positive()
        => FromInvocation(ScorchOp.Invoke(() => Operators.positive(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Pow(Scalar)" />
    public Tensor Pow(Scalar exponent)
        => FromInvocation(ScorchOp.Invoke(() => Operators.pow_Tensor_Scalar(Handle.Value, exponent.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Pow(Tensor)" />
    public Tensor Pow(Tensor exponent)
        => FromInvocation(ScorchOp.Invoke(() => Operators.pow_Tensor_Tensor(Handle.Value, exponent.Handle.Value)), this.Dtype, this.Device, this, exponent);

    /// <inheritdoc cref="TensorExtended.Prelu" />
    public Tensor Prelu(Tensor weight)
        => FromInvocation(ScorchOp.Invoke(() => Operators.prelu(Handle.Value, weight.Handle.Value)), this.Dtype, this.Device, this, weight);

    /// <inheritdoc cref="TensorExtended.Prod()" />
    public Tensor Prod(ScalarType? dtype = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.prod(Handle.Value, dtype)), ResolveDtype(dtype), this.Device, this);

    /// <inheritdoc cref="TensorExtended.Prod(long,bool)" />
    public Tensor Prod(long dim, bool keepdim = false, ScalarType? dtype = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.prod_dim_int(Handle.Value, dim, keepdim, dtype)), ResolveDtype(dtype), this.Device, this);

    /// <inheritdoc cref="TensorExtended.Put" />
    public Tensor Put(Tensor index, Tensor source, bool accumulate = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.put(Handle.Value, index.Handle.Value, source.Handle.Value, accumulate)), this.Dtype, this.Device, this, index, source);

    /// <inheritdoc cref="TensorExtended.QPerChannelScales" />
    public Tensor QPerChannelScales()
        => FromInvocation(ScorchOp.Invoke(() => Operators.q_per_channel_scales(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.QPerChannelZeroPoints" />
    public Tensor QPerChannelZeroPoints()
        => FromInvocation(ScorchOp.Invoke(() => Operators.q_per_channel_zero_points(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Qr" />
    public (Tensor Q, Tensor R) Qr(bool some = true)
    {
        (ScorchHandle q, ScorchHandle r) = ScorchOp.Invoke(() => Operators.qr(Handle.Value, some));
        return (FromInvocation(q, this.Dtype, this.Device, this), FromInvocation(r, this.Dtype, this.Device, this));
    }

    /// <inheritdoc cref="TensorExtended.Rad2deg" />
    public Tensor Rad2deg()
        => FromInvocation(ScorchOp.Invoke(() => Operators.rad2deg(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Ravel" />
    public Tensor Ravel()
        => FromInvocation(ScorchOp.Invoke(() => Operators.ravel(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Reciprocal" />
    public Tensor Reciprocal()
        => FromInvocation(ScorchOp.Invoke(() => Operators.reciprocal(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Remainder(Scalar)" />
    public Tensor Remainder(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.remainder_Scalar(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Remainder(Tensor)" />
    public Tensor Remainder(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.remainder_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Renorm" />
    public Tensor Renorm(Scalar p, long dim, Scalar maxnorm)
        => FromInvocation(ScorchOp.Invoke(() => Operators.renorm(Handle.Value, p.Raw, dim, maxnorm.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Repeat" />
    public Tensor Repeat(long[] repeats)
        => FromInvocation(ScorchOp.Invoke(() => Operators.repeat(Handle.Value, repeats)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.RepeatInterleave(Tensor,long?,long?)" />
    public Tensor RepeatInterleave(Tensor repeats, long? dim = null, long? outputSize = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.repeat_interleave_self_Tensor(Handle.Value, repeats.Handle.Value, dim, outputSize)), this.Dtype, this.Device, this, repeats);

    /// <inheritdoc cref="TensorExtended.RepeatInterleave(long,long?,long?)" />
    public Tensor RepeatInterleave(long repeats, long? dim = null, long? outputSize = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.repeat_interleave_self_int(Handle.Value, repeats, dim, outputSize)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.ReshapeAs" />
    public Tensor ReshapeAs(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.reshape_as(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.ResolveConj" />
    public Tensor ResolveConj()
        => FromInvocation(ScorchOp.Invoke(() => Operators.resolve_conj(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.ResolveNeg" />
    public Tensor ResolveNeg()
        => FromInvocation(ScorchOp.Invoke(() => Operators.resolve_neg(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Round()" />
    public Tensor Round()
        => FromInvocation(ScorchOp.Invoke(() => Operators.round(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Round(long)" />
    public Tensor Round(long decimals)
        => FromInvocation(ScorchOp.Invoke(() => Operators.round_decimals(Handle.Value, decimals)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.RowIndices" />
    public Tensor RowIndices()
        => FromInvocation(ScorchOp.Invoke(() => Operators.row_indices(Handle.Value)), Dtype.Int64, this.Device);

    /// <inheritdoc cref="TensorExtended.Rsqrt" />
    public Tensor Rsqrt()
        => FromInvocation(ScorchOp.Invoke(() => Operators.rsqrt(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Scatter(long,Tensor,Tensor)" />
    public Tensor Scatter(long dim, Tensor index, Tensor src)
        => FromInvocation(ScorchOp.Invoke(() => Operators.scatter_src(Handle.Value, dim, index.Handle.Value, src.Handle.Value)), this.Dtype, this.Device, this, index, src);

    /// <inheritdoc cref="TensorExtended.Scatter(long,Tensor,Scalar)" />
    public Tensor Scatter(long dim, Tensor index, Scalar value)
        => FromInvocation(ScorchOp.Invoke(() => Operators.scatter_value(Handle.Value, dim, index.Handle.Value, value.Raw)), this.Dtype, this.Device, this, index);

    /// <inheritdoc cref="TensorExtended.ScatterAdd" />
    public Tensor ScatterAdd(long dim, Tensor index, Tensor src)
        => FromInvocation(ScorchOp.Invoke(() => Operators.scatter_add(Handle.Value, dim, index.Handle.Value, src.Handle.Value)), this.Dtype, this.Device, this, index, src);

    /// <inheritdoc cref="TensorExtended.Select" />
    public Tensor Select(long dim, long index)
        => FromInvocation(ScorchOp.Invoke(() => Operators.select_int(Handle.Value, dim, index)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.SelectScatter" />
    public Tensor SelectScatter(Tensor src, long dim, long index)
        => FromInvocation(ScorchOp.Invoke(() => Operators.select_scatter(Handle.Value, src.Handle.Value, dim, index)), this.Dtype, this.Device, this, src);

    /// <inheritdoc cref="TensorExtended.Sgn" />
    public Tensor Sgn()
        => FromInvocation(ScorchOp.Invoke(() => Operators.sgn(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Sigmoid" />
    public Tensor Sigmoid()
        => FromInvocation(ScorchOp.Invoke(() => Operators.sigmoid(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Sign" />
    public Tensor Sign()
        => FromInvocation(ScorchOp.Invoke(() => Operators.sign(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Signbit" />
    public Tensor Signbit()
        => FromInvocation(ScorchOp.Invoke(() => Operators.signbit(Handle.Value)), Dtype.Bool, this.Device);

    /// <inheritdoc cref="TensorExtended.Sin" />
    public Tensor Sin()
        => FromInvocation(ScorchOp.Invoke(() => Operators.sin(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Sinc" />
    public Tensor Sinc()
        => FromInvocation(ScorchOp.Invoke(() => Operators.sinc(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Sinh" />
    public Tensor Sinh()
        => FromInvocation(ScorchOp.Invoke(() => Operators.sinh(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Slice(long,long?,long?,long)" />
    public Tensor Slice(long dim = 0, long? start = null, long? end = null, long step = 1)
        => FromInvocation(ScorchOp.Invoke(() => Operators.slice_Tensor(Handle.Value, dim, start, end, step)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.SliceInverse" />
    public Tensor SliceInverse(Tensor src, long dim = 0, long? start = null, long? end = null, long step = 1)
        => FromInvocation(ScorchOp.Invoke(() => Operators.slice_inverse(Handle.Value, src.Handle.Value, dim, start, end, step)), this.Dtype, this.Device, this, src);

    /// <inheritdoc cref="TensorExtended.SliceScatter" />
    public Tensor SliceScatter(Tensor src, long dim = 0, long? start = null, long? end = null, long step = 1)
        => FromInvocation(ScorchOp.Invoke(() => Operators.slice_scatter(Handle.Value, src.Handle.Value, dim, start, end, step)), this.Dtype, this.Device, this, src);

    /// <inheritdoc cref="TensorExtended.Slogdet" />
    public (Tensor Sign, Tensor LogAbsDet) Slogdet()
    {
        (ScorchHandle s, ScorchHandle l) = ScorchOp.Invoke(() => Operators.slogdet(Handle.Value));
        return (FromInvocation(s, this.Dtype, this.Device, this), FromInvocation(l, this.Dtype, this.Device, this));
    }

    /// <inheritdoc cref="TensorExtended.Smm" />
    public Tensor Smm(Tensor mat2)
        => FromInvocation(ScorchOp.Invoke(() => Operators.smm(Handle.Value, mat2.Handle.Value)), this.Dtype, this.Device, this, mat2);

    /// <inheritdoc cref="TensorExtended.Sort(long,bool)" />
    public (Tensor Values, Tensor Indices) Sort(long dim = -1, bool descending = false)
    {
        (ScorchHandle v, ScorchHandle i) = ScorchOp.Invoke(() => Operators.sort(Handle.Value, dim, descending));
        return (FromInvocation(v, this.Dtype, this.Device, this), FromInvocation(i, Dtype.Int64, this.Device));
    }

    /// <inheritdoc cref="TensorExtended.Sort(bool,long,bool)" />
    public (Tensor Values, Tensor Indices) Sort(bool? stable, long dim = -1, bool descending = false)
    {
        (ScorchHandle v, ScorchHandle i) = ScorchOp.Invoke(() => Operators.sort_stable(Handle.Value, stable, dim, descending));
        return (FromInvocation(v, this.Dtype, this.Device, this), FromInvocation(i, Dtype.Int64, this.Device));
    }

    /// <inheritdoc cref="TensorExtended.SparseMask" />
    public Tensor SparseMask(Tensor mask)
        => FromInvocation(ScorchOp.Invoke(() => Operators.sparse_mask(Handle.Value, mask.Handle.Value)), this.Dtype, this.Device, this, mask);

    /// <inheritdoc cref="TensorExtended.Sqrt" />
    public Tensor Sqrt()
        => FromInvocation(ScorchOp.Invoke(() => Operators.sqrt(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Square" />
    public Tensor Square()
        => FromInvocation(ScorchOp.Invoke(() => Operators.square(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Squeeze()" />
    public Tensor Squeeze()
        => FromInvocation(ScorchOp.Invoke(() => Operators.squeeze(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Squeeze(long)" />
    public Tensor Squeeze(long dim)
        => FromInvocation(ScorchOp.Invoke(() => Operators.squeeze_dim(Handle.Value, dim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Squeeze(long[])" />
    public Tensor Squeeze(long[] dim)
        => FromInvocation(ScorchOp.Invoke(() => Operators.squeeze_dims(Handle.Value, dim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Sspaddmm" />
    public Tensor Sspaddmm(Tensor mat1, Tensor mat2, Scalar? beta = null, Scalar? alpha = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.sspaddmm(Handle.Value, mat1.Handle.Value, mat2.Handle.Value, (beta ?? 1).Raw, (alpha ?? 1).Raw)), this.Dtype, this.Device, this, mat1, mat2);

    /// <inheritdoc cref="TensorExtended.Std(bool)" />
    public Tensor Std(bool unbiased = true)
        => FromInvocation(ScorchOp.Invoke(() => Operators.std(Handle.Value, unbiased)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Std(long[],bool,bool)" />
    public Tensor Std(long[] dim, bool unbiased = true, bool keepdim = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.std_dim(Handle.Value, dim, unbiased, keepdim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Stft" />
    public Tensor Stft(
        long nFft,
        long? hopLength = null,
        long? winLength = null,
        Tensor window = null,
        bool normalized = false,
        bool? onesided = null,
        bool? returnComplex = null,
        bool? alignToWindow = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.stft(
            Handle.Value, nFft, hopLength, winLength,
            window is null ? IntPtr.Zero : window.Handle.Value,
            normalized, onesided, returnComplex, alignToWindow)), this.Dtype, this.Device, this, window);

    /// <inheritdoc cref="TensorExtended.Subtract(Scalar,Scalar?)" />
    public Tensor Subtract(Scalar other, Scalar? alpha = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.subtract_Scalar(Handle.Value, other.Raw, (alpha ?? 1).Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Subtract(Tensor,Scalar?)" />
    public Tensor Subtract(Tensor other, Scalar? alpha = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.subtract_Tensor(Handle.Value, other.Handle.Value, (alpha ?? 1).Raw)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.SumToSize" />
    public Tensor SumToSize(long[] size)
        => FromInvocation(ScorchOp.Invoke(() => Operators.sum_to_size(Handle.Value, size)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Svd" />
    public (Tensor U, Tensor S, Tensor V) Svd(bool some = true, bool computeUv = true)
    {
        (ScorchHandle u, ScorchHandle s, ScorchHandle v) = ScorchOp.Invoke(() => Operators.svd(Handle.Value, some, computeUv));
        // Three handles are wrapped separately. The shape of each is read back on its own, so U, S
        // and V may differ in rank.
        return (FromInvocation(u, this.Dtype, this.Device, this),
            FromInvocation(s, this.Dtype, this.Device, this),
            FromInvocation(v, this.Dtype, this.Device, this));
    }

    /// <inheritdoc cref="TensorExtended.Swapaxes" />
    public Tensor Swapaxes(long axis0, long axis1)
        => FromInvocation(ScorchOp.Invoke(() => Operators.swapaxes(Handle.Value, axis0, axis1)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Swapdims" />
    public Tensor Swapdims(long dim0, long dim1)
        => FromInvocation(ScorchOp.Invoke(() => Operators.swapdims(Handle.Value, dim0, dim1)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.T" />
    public Tensor T()
        => FromInvocation(ScorchOp.Invoke(() => Operators.t(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Take" />
    public Tensor Take(Tensor index)
        => FromInvocation(ScorchOp.Invoke(() => Operators.take(Handle.Value, index.Handle.Value)), this.Dtype, this.Device, this, index);

    /// <inheritdoc cref="TensorExtended.TakeAlongDim" />
    public Tensor TakeAlongDim(Tensor indices, long? dim = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.take_along_dim(Handle.Value, indices.Handle.Value, dim)), this.Dtype, this.Device, this, indices);

    /// <inheritdoc cref="TensorExtended.Tan" />
    public Tensor Tan()
        => FromInvocation(ScorchOp.Invoke(() => Operators.tan(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Tanh" />
    public Tensor Tanh()
        => FromInvocation(ScorchOp.Invoke(() => Operators.tanh(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Tile" />
    public Tensor Tile(long[] dims)
        => FromInvocation(ScorchOp.Invoke(() => Operators.tile(Handle.Value, dims)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.To(ScalarType,bool,bool,MemoryFormat?)" />
    public Tensor To(ScalarType dtype, bool nonBlocking = false, bool copy = false, MemoryFormat? memoryFormat = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.to_dtype(Handle.Value, dtype, nonBlocking, copy, memoryFormat)), new Dtype(dtype), this.Device, this);

    /// <inheritdoc cref="TensorExtended.To(Tensor,bool,bool,MemoryFormat?)" />
    public Tensor To(Tensor other, bool nonBlocking = false, bool copy = false, MemoryFormat? memoryFormat = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.to_other(Handle.Value, other.Handle.Value, nonBlocking, copy, memoryFormat)), other.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.ToMkldnn" />
    public Tensor ToMkldnn(ScalarType? dtype = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.to_mkldnn(Handle.Value, dtype)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.ToPaddedTensor" />
    public Tensor ToPaddedTensor(double padding, long[] outputSize = null)
        => FromInvocation(ScorchOp.Invoke(() => Operators.to_padded_tensor(Handle.Value, padding, outputSize)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Topk" />
    public (Tensor Values, Tensor Indices) Topk(long k, long dim = -1, bool largest = true, bool sorted = true)
    {
        (ScorchHandle v, ScorchHandle i) = ScorchOp.Invoke(() => Operators.topk(Handle.Value, k, dim, largest, sorted));
        return (FromInvocation(v, this.Dtype, this.Device, this), FromInvocation(i, Dtype.Int64, this.Device));
    }

    /// <inheritdoc cref="TensorExtended.Trace" />
    public Tensor Trace()
        => FromInvocation(ScorchOp.Invoke(() => Operators.trace(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Transpose" />
    public Tensor Transpose(long dim0, long dim1)
        => FromInvocation(ScorchOp.Invoke(() => Operators.transpose_int(Handle.Value, dim0, dim1)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.TriangularSolve" />
    public (Tensor Solution, Tensor CloneOfCoefficients) TriangularSolve(
        Tensor a, bool upper = true, bool transpose = false, bool unitriangular = false)
    {
        (ScorchHandle solution, ScorchHandle clone) = ScorchOp.Invoke(
            () => Operators.triangular_solve(Handle.Value, a.Handle.Value, upper, transpose, unitriangular));
        // The coefficient tensor a is an operand of both results, so either one requires a
        // gradient when a does.
        return (FromInvocation(solution, this.Dtype, this.Device, this, a),
            FromInvocation(clone, this.Dtype, this.Device, this, a));
    }

    /// <inheritdoc cref="TensorExtended.Tril" />
    public Tensor Tril(long diagonal = 0)
        => FromInvocation(ScorchOp.Invoke(() => Operators.tril(Handle.Value, diagonal)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Triu" />
    public Tensor Triu(long diagonal = 0)
        => FromInvocation(ScorchOp.Invoke(() => Operators.triu(Handle.Value, diagonal)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.TrueDivide(Scalar)" />
    public Tensor TrueDivide(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.true_divide_Scalar(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.TrueDivide(Tensor)" />
    public Tensor TrueDivide(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.true_divide_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Trunc" />
    public Tensor Trunc()
        => FromInvocation(ScorchOp.Invoke(() => Operators.trunc(Handle.Value)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.TypeAs" />
    public Tensor TypeAs(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.type_as(Handle.Value, other.Handle.Value)), other.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Unflatten" />
    public Tensor Unflatten(long dim, long[] sizes)
        => FromInvocation(ScorchOp.Invoke(() => Operators.unflatten_int(Handle.Value, dim, sizes)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Unfold" />
    public Tensor Unfold(long dimension, long size, long step)
        => FromInvocation(ScorchOp.Invoke(() => Operators.unfold(Handle.Value, dimension, size, step)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Unsqueeze" />
    public Tensor Unsqueeze(long dim)
        => FromInvocation(ScorchOp.Invoke(() => Operators.unsqueeze(Handle.Value, dim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Var(bool)" />
    public Tensor Var(bool unbiased = true)
        => FromInvocation(ScorchOp.Invoke(() => Operators.var(Handle.Value, unbiased)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Var(long[],bool,bool)" />
    public Tensor Var(long[] dim, bool unbiased = true, bool keepdim = false)
        => FromInvocation(ScorchOp.Invoke(() => Operators.var_dim(Handle.Value, dim, unbiased, keepdim)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Vdot" />
    public Tensor Vdot(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.vdot(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.View(long[])" />
    public Tensor View(long[] size)
        => FromInvocation(ScorchOp.Invoke(() => Operators.view(Handle.Value, size)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.View(ScalarType)" />
    public Tensor View(ScalarType dtype)
        => FromInvocation(ScorchOp.Invoke(() => Operators.view_dtype(Handle.Value, dtype)), new Dtype(dtype), this.Device, this);

    /// <inheritdoc cref="TensorExtended.ViewAs" />
    public Tensor ViewAs(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.view_as(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);

    /// <inheritdoc cref="TensorExtended.Xlogy(Scalar)" />
    public Tensor Xlogy(Scalar other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.xlogy_Scalar_Other(Handle.Value, other.Raw)), this.Dtype, this.Device, this);

    /// <inheritdoc cref="TensorExtended.Xlogy(Tensor)" />
    public Tensor Xlogy(Tensor other)
        => FromInvocation(ScorchOp.Invoke(() => Operators.xlogy_Tensor(Handle.Value, other.Handle.Value)), this.Dtype, this.Device, this, other);
}
