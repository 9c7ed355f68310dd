// Stands in for the generated binding of the native Scorch runtime, which is not available here:
// one member for each operator that Axiom.Core calls, each handed on to Debian's libtorch 1.13.1
// through ScorchRuntime.cs and native/scorch.cpp.
namespace Scorch.Bindings;

/// <summary>The Scorch operators, named after the operator and its overload.</summary>
public static class Operators
{
    public static nint _addmm_activation(nint self, nint mat1, nint mat2, ScorchScalar beta, ScorchScalar alpha, bool useGelu)
        => new Call("_addmm_activation").A(self).A(mat1).A(mat2).A(beta).A(alpha).A(useGelu).Tensor();

    public static nint _autocast_to_full_precision(nint self, bool cudaEnabled, bool cpuEnabled)
        => new Call("_autocast_to_full_precision").A(self).A(cudaEnabled).A(cpuEnabled).Tensor();

    public static nint _autocast_to_reduced_precision(nint self, bool cudaEnabled, bool cpuEnabled, ScalarType cudaDtype, ScalarType cpuDtype)
        => new Call("_autocast_to_reduced_precision").A(self).A(cudaEnabled).A(cpuEnabled).A(cudaDtype).A(cpuDtype).Tensor();

    public static void _backward(nint self, nint[] inputs, nint gradient, bool? retainGraph, bool createGraph)
        => new Call("_backward").A(self).A(inputs).A(gradient).A(retainGraph).A(createGraph).Run();

    public static nint _conj(nint self)
        => new Call("_conj").A(self).Tensor();

    public static nint _conj_physical(nint self)
        => new Call("_conj_physical").A(self).Tensor();

    public static nint _fw_primal(nint self, long level)
        => new Call("_fw_primal").A(self).A(level).Tensor();

    public static nint _indices(nint self)
        => new Call("_indices").A(self).Tensor();

    public static nint _is_all_true(nint self)
        => new Call("_is_all_true").A(self).Tensor();

    public static nint _is_any_true(nint self)
        => new Call("_is_any_true").A(self).Tensor();

    public static nint _lazy_clone(nint self)
        => new Call("_lazy_clone").A(self).Tensor();

    public static nint _neg_view(nint self)
        => new Call("_neg_view").A(self).Tensor();

    public static nint _nested_tensor_size(nint self)
        => new Call("_nested_tensor_size").A(self).Tensor();

    public static nint _nested_tensor_storage_offsets(nint self)
        => new Call("_nested_tensor_storage_offsets").A(self).Tensor();

    public static nint _nested_tensor_strides(nint self)
        => new Call("_nested_tensor_strides").A(self).Tensor();

    public static nint _reshape_alias(nint self, long[] size, long[] stride)
        => new Call("_reshape_alias").A(self).A(size).A(stride).Tensor();

    public static nint _sparse_mask_projection(nint self, nint mask, bool accumulateMatches)
        => new Call("_sparse_mask_projection").A(self).A(mask).A(accumulateMatches).Tensor();

    public static nint _to_copy(nint self, ScalarType? dtype, Layout? layout, ScorchDevice? device, bool? pinMemory, bool nonBlocking, MemoryFormat? memoryFormat)
        => new Call("_to_copy").A(self).A(dtype).A(layout).A(device).A(pinMemory).A(nonBlocking).A(memoryFormat).Tensor();

    public static nint _to_dense(nint self, ScalarType? dtype, bool? maskedGrad)
        => new Call("_to_dense").A(self).A(dtype).A(maskedGrad).Tensor();

    public static nint _to_sparse(nint self, Layout? layout, long[] blocksize, long? denseDim)
        => new Call("_to_sparse").A(self).A(layout).A(blocksize).A(denseDim).Tensor();

    public static nint _to_sparse_bsc(nint self, long[] blocksize, long? denseDim)
        => new Call("_to_sparse_bsc").A(self).A(blocksize).A(denseDim).Tensor();

    public static nint _to_sparse_bsr(nint self, long[] blocksize, long? denseDim)
        => new Call("_to_sparse_bsr").A(self).A(blocksize).A(denseDim).Tensor();

    public static nint _to_sparse_csc(nint self, long? denseDim)
        => new Call("_to_sparse_csc").A(self).A(denseDim).Tensor();

    public static nint _to_sparse_csr(nint self, long? denseDim)
        => new Call("_to_sparse_csr").A(self).A(denseDim).Tensor();

    public static nint _to_sparse_sparse_dim(nint self, long sparseDim)
        => new Call("_to_sparse_sparse_dim").A(self).A(sparseDim).Tensor();

    public static nint _values(nint self)
        => new Call("_values").A(self).Tensor();

    public static nint abs(nint self)
        => new Call("abs").A(self).Tensor();

    public static nint absolute(nint self)
        => new Call("absolute").A(self).Tensor();

    public static nint acos(nint self)
        => new Call("acos").A(self).Tensor();

    public static nint acosh(nint self)
        => new Call("acosh").A(self).Tensor();

    public static nint adaptive_avg_pool2d(nint self, long[] outputSize)
        => new Call("adaptive_avg_pool2d").A(self).A(outputSize).Tensor();

    public static (nint, nint) adaptive_max_pool2d(nint self, long[] outputSize)
        => new Call("adaptive_max_pool2d").A(self).A(outputSize).Tensors2();

    public static nint add_Tensor(nint self, nint other, ScorchScalar alpha)
        => new Call("add", "Tensor").A(self).A(other).A(alpha).Tensor();

    public static nint add__Scalar(nint self, ScorchScalar other, ScorchScalar alpha)
        => new Call("add_", "Scalar").A(self).A(other).A(alpha).Tensor();

    public static nint add__Tensor(nint self, nint other, ScorchScalar alpha)
        => new Call("add_", "Tensor").A(self).A(other).A(alpha).Tensor();

    public static nint addbmm(nint self, nint batch1, nint batch2, ScorchScalar beta, ScorchScalar alpha)
        => new Call("addbmm").A(self).A(batch1).A(batch2).A(beta).A(alpha).Tensor();

    public static nint addcdiv(nint self, nint tensor1, nint tensor2, ScorchScalar value)
        => new Call("addcdiv").A(self).A(tensor1).A(tensor2).A(value).Tensor();

    public static nint addcdiv_(nint self, nint tensor1, nint tensor2, ScorchScalar value)
        => new Call("addcdiv_").A(self).A(tensor1).A(tensor2).A(value).Tensor();

    public static nint addcmul(nint self, nint tensor1, nint tensor2, ScorchScalar value)
        => new Call("addcmul").A(self).A(tensor1).A(tensor2).A(value).Tensor();

    public static nint addcmul_(nint self, nint tensor1, nint tensor2, ScorchScalar value)
        => new Call("addcmul_").A(self).A(tensor1).A(tensor2).A(value).Tensor();

    public static nint addmm(nint self, nint mat1, nint mat2, ScorchScalar beta, ScorchScalar alpha)
        => new Call("addmm").A(self).A(mat1).A(mat2).A(beta).A(alpha).Tensor();

    public static nint addmv(nint self, nint mat, nint vec, ScorchScalar beta, ScorchScalar alpha)
        => new Call("addmv").A(self).A(mat).A(vec).A(beta).A(alpha).Tensor();

    public static nint addr(nint self, nint vec1, nint vec2, ScorchScalar beta, ScorchScalar alpha)
        => new Call("addr").A(self).A(vec1).A(vec2).A(beta).A(alpha).Tensor();

    public static nint adjoint(nint self)
        => new Call("adjoint").A(self).Tensor();

    public static nint alias(nint self)
        => new Call("alias").A(self).Tensor();

    public static nint all(nint self)
        => new Call("all").A(self).Tensor();

    public static nint all_dim(nint self, long dim, bool keepdim)
        => new Call("all", "dim").A(self).A(dim).A(keepdim).Tensor();

    public static nint all_dims(nint self, long[] dim, bool keepdim)
        => new Call("all_dims").A(self).A(dim).A(keepdim).Tensor();

    public static bool allclose(nint self, nint other, double rtol, double atol, bool equalNan)
        => new Call("allclose").A(self).A(other).A(rtol).A(atol).A(equalNan).Bool();

    public static nint amax(nint self, long[] dim, bool keepdim)
        => new Call("amax").A(self).A(dim).A(keepdim).Tensor();

    public static (nint, nint) aminmax(nint self, long? dim, bool keepdim)
        => new Call("aminmax").A(self).A(dim).A(keepdim).Tensors2();

    public static nint angle(nint self)
        => new Call("angle").A(self).Tensor();

    public static nint any(nint self)
        => new Call("any").A(self).Tensor();

    public static nint any_dim(nint self, long dim, bool keepdim)
        => new Call("any", "dim").A(self).A(dim).A(keepdim).Tensor();

    public static nint any_dims(nint self, long[] dim, bool keepdim)
        => new Call("any_dims").A(self).A(dim).A(keepdim).Tensor();

    public static nint arccos(nint self)
        => new Call("arccos").A(self).Tensor();

    public static nint arccosh(nint self)
        => new Call("arccosh").A(self).Tensor();

    public static nint arcsin(nint self)
        => new Call("arcsin").A(self).Tensor();

    public static nint arcsinh(nint self)
        => new Call("arcsinh").A(self).Tensor();

    public static nint arctan(nint self)
        => new Call("arctan").A(self).Tensor();

    public static nint arctan2(nint self, nint other)
        => new Call("arctan2").A(self).A(other).Tensor();

    public static nint arctanh(nint self)
        => new Call("arctanh").A(self).Tensor();

    public static nint argmax(nint self, long? dim, bool keepdim)
        => new Call("argmax").A(self).A(dim).A(keepdim).Tensor();

    public static nint argmin(nint self, long? dim, bool keepdim)
        => new Call("argmin").A(self).A(dim).A(keepdim).Tensor();

    public static nint argsort(nint self, long dim, bool descending)
        => new Call("argsort").A(self).A(dim).A(descending).Tensor();

    public static nint argsort_stable(nint self, bool stable, long dim, bool descending)
        => new Call("argsort", "stable").A(self).A(stable).A(dim).A(descending).Tensor();

    public static nint argwhere(nint self)
        => new Call("argwhere").A(self).Tensor();

    public static nint as_strided(nint self, long[] size, long[] stride, long? storageOffset)
        => new Call("as_strided").A(self).A(size).A(stride).A(storageOffset).Tensor();

    public static nint as_strided_scatter(nint self, nint src, long[] size, long[] stride, long? storageOffset)
        => new Call("as_strided_scatter").A(self).A(src).A(size).A(stride).A(storageOffset).Tensor();

    public static nint asin(nint self)
        => new Call("asin").A(self).Tensor();

    public static nint asinh(nint self)
        => new Call("asinh").A(self).Tensor();

    public static nint atan(nint self)
        => new Call("atan").A(self).Tensor();

    public static nint atan2(nint self, nint other)
        => new Call("atan2").A(self).A(other).Tensor();

    public static nint atanh(nint self)
        => new Call("atanh").A(self).Tensor();

    public static nint avg_pool2d(nint self, long[] kernelSize, long[] stride, long[] padding, bool ceilMode, bool countIncludePad, long? divisorOverride)
        => new Call("avg_pool2d").A(self).A(kernelSize).A(stride).A(padding).A(ceilMode).A(countIncludePad).A(divisorOverride).Tensor();

    public static nint baddbmm(nint self, nint batch1, nint batch2, ScorchScalar beta, ScorchScalar alpha)
        => new Call("baddbmm").A(self).A(batch1).A(batch2).A(beta).A(alpha).Tensor();

    public static nint bincount(nint self, nint weights, long minlength)
        => new Call("bincount").A(self).A(weights).A(minlength).Tensor();

    public static nint bitwise_and_Scalar(nint self, ScorchScalar other)
        => new Call("bitwise_and", "Scalar").A(self).A(other).Tensor();

    public static nint bitwise_and_Tensor(nint self, nint other)
        => new Call("bitwise_and", "Tensor").A(self).A(other).Tensor();

    public static nint bitwise_left_shift_Tensor(nint self, nint other)
        => new Call("bitwise_left_shift", "Tensor").A(self).A(other).Tensor();

    public static nint bitwise_left_shift_Tensor_Scalar(nint self, ScorchScalar other)
        => new Call("bitwise_left_shift", "Tensor_Scalar").A(self).A(other).Tensor();

    public static nint bitwise_not(nint self)
        => new Call("bitwise_not").A(self).Tensor();

    public static nint bitwise_or_Scalar(nint self, ScorchScalar other)
        => new Call("bitwise_or", "Scalar").A(self).A(other).Tensor();

    public static nint bitwise_or_Tensor(nint self, nint other)
        => new Call("bitwise_or", "Tensor").A(self).A(other).Tensor();

    public static nint bitwise_right_shift_Tensor(nint self, nint other)
        => new Call("bitwise_right_shift", "Tensor").A(self).A(other).Tensor();

    public static nint bitwise_right_shift_Tensor_Scalar(nint self, ScorchScalar other)
        => new Call("bitwise_right_shift", "Tensor_Scalar").A(self).A(other).Tensor();

    public static nint bitwise_xor_Scalar(nint self, ScorchScalar other)
        => new Call("bitwise_xor", "Scalar").A(self).A(other).Tensor();

    public static nint bitwise_xor_Tensor(nint self, nint other)
        => new Call("bitwise_xor", "Tensor").A(self).A(other).Tensor();

    public static nint bmm(nint self, nint mat2)
        => new Call("bmm").A(self).A(mat2).Tensor();

    public static nint broadcast_to(nint self, long[] size)
        => new Call("broadcast_to").A(self).A(size).Tensor();

    public static nint cat(nint[] tensors, long dim)
        => new Call("cat").A(tensors).A(dim).Tensor();

    public static nint ccol_indices(nint self)
        => new Call("ccol_indices").A(self).Tensor();

    public static nint ceil(nint self)
        => new Call("ceil").A(self).Tensor();

    public static nint chalf(nint self, MemoryFormat? memoryFormat)
        => new Call("chalf").A(self).A(memoryFormat).Tensor();

    public static nint cholesky(nint self, bool upper)
        => new Call("cholesky").A(self).A(upper).Tensor();

    public static nint cholesky_inverse(nint self, bool upper)
        => new Call("cholesky_inverse").A(self).A(upper).Tensor();

    public static nint cholesky_solve(nint self, nint input2, bool upper)
        => new Call("cholesky_solve").A(self).A(input2).A(upper).Tensor();

    public static nint clamp_(nint self, ScorchScalar? min, ScorchScalar? max)
        => new Call("clamp_").A(self).A(min).A(max).Tensor();

    public static nint clamp_Tensor(nint self, nint min, nint max)
        => new Call("clamp", "Tensor").A(self).A(min).A(max).Tensor();

    public static nint clamp_max(nint self, ScorchScalar max)
        => new Call("clamp_max").A(self).A(max).Tensor();

    public static nint clamp_max_Tensor(nint self, nint max)
        => new Call("clamp_max", "Tensor").A(self).A(max).Tensor();

    public static nint clamp_min(nint self, ScorchScalar min)
        => new Call("clamp_min").A(self).A(min).Tensor();

    public static nint clamp_min_Tensor(nint self, nint min)
        => new Call("clamp_min", "Tensor").A(self).A(min).Tensor();

    public static nint clip_Tensor(nint self, nint min, nint max)
        => new Call("clip", "Tensor").A(self).A(min).A(max).Tensor();

    public static nint clone(nint self, MemoryFormat? memoryFormat)
        => new Call("clone").A(self).A(memoryFormat).Tensor();

    public static nint coalesce(nint self)
        => new Call("coalesce").A(self).Tensor();

    public static nint col_indices(nint self)
        => new Call("col_indices").A(self).Tensor();

    public static nint conv1d(nint input, nint weight, nint bias, long[] stride, long[] padding, long[] dilation, long groups)
        => new Call("conv1d").A(input).A(weight).A(bias).A(stride).A(padding).A(dilation).A(groups).Tensor();

    public static nint conv2d(nint input, nint weight, nint bias, long[] stride, long[] padding, long[] dilation, long groups)
        => new Call("conv2d").A(input).A(weight).A(bias).A(stride).A(padding).A(dilation).A(groups).Tensor();

    public static nint conv_transpose1d(nint input, nint weight, nint bias, long[] stride, long[] padding, long[] outputPadding, long groups, long[] dilation)
        => new Call("conv_transpose1d").A(input).A(weight).A(bias).A(stride).A(padding).A(outputPadding).A(groups).A(dilation).Tensor();

    public static nint conv_transpose2d_input(nint input, nint weight, nint bias, long[] stride, long[] padding, long[] outputPadding, long groups, long[] dilation)
        => new Call("conv_transpose2d", "input").A(input).A(weight).A(bias).A(stride).A(padding).A(outputPadding).A(groups).A(dilation).Tensor();

    public static nint copy_(nint self, nint src, bool nonBlocking = false)
        => new Call("copy_").A(self).A(src).A(nonBlocking).Tensor();

    public static nint copysign_Scalar(nint self, ScorchScalar other)
        => new Call("copysign", "Scalar").A(self).A(other).Tensor();

    public static nint copysign_Tensor(nint self, nint other)
        => new Call("copysign", "Tensor").A(self).A(other).Tensor();

    public static nint corrcoef(nint self)
        => new Call("corrcoef").A(self).Tensor();

    public static nint cos(nint self)
        => new Call("cos").A(self).Tensor();

    public static nint cosh(nint self)
        => new Call("cosh").A(self).Tensor();

    public static nint count_nonzero(nint self, long? dim)
        => new Call("count_nonzero").A(self).A(dim).Tensor();

    public static nint count_nonzero_dim_IntList(nint self, long[] dim)
        => new Call("count_nonzero", "dim_IntList").A(self).A(dim).Tensor();

    public static nint cov(nint self, long correction, nint fweights, nint aweights)
        => new Call("cov").A(self).A(correction).A(fweights).A(aweights).Tensor();

    public static nint cross(nint self, nint other, long? dim)
        => new Call("cross").A(self).A(other).A(dim).Tensor();

    public static nint crow_indices(nint self)
        => new Call("crow_indices").A(self).Tensor();

    public static nint ctc_loss_IntList(nint logProbs, nint targets, long[] inputLengths, long[] targetLengths, long blank, long reduction, bool zeroInfinity)
        => new Call("ctc_loss", "IntList").A(logProbs).A(targets).A(inputLengths).A(targetLengths).A(blank).A(reduction).A(zeroInfinity).Tensor();

    public static nint ctc_loss_Tensor(nint logProbs, nint targets, nint inputLengths, nint targetLengths, long blank, long reduction, bool zeroInfinity)
        => new Call("ctc_loss", "Tensor").A(logProbs).A(targets).A(inputLengths).A(targetLengths).A(blank).A(reduction).A(zeroInfinity).Tensor();

    public static (nint, nint) cummax(nint self, long dim)
        => new Call("cummax").A(self).A(dim).Tensors2();

    public static (nint, nint) cummin(nint self, long dim)
        => new Call("cummin").A(self).A(dim).Tensors2();

    public static nint cumprod(nint self, long dim, ScalarType? dtype)
        => new Call("cumprod").A(self).A(dim).A(dtype).Tensor();

    public static nint cumsum(nint self, long dim, ScalarType? dtype)
        => new Call("cumsum").A(self).A(dim).A(dtype).Tensor();

    public static nint data(nint self)
        => new Call("data").A(self).Tensor();

    public static nint deg2rad(nint self)
        => new Call("deg2rad").A(self).Tensor();

    public static nint dequantize_self(nint self)
        => new Call("dequantize", "self").A(self).Tensor();

    public static nint det(nint self)
        => new Call("det").A(self).Tensor();

    public static nint detach(nint self)
        => new Call("detach").A(self).Tensor();

    public static nint diag(nint self, long diagonal)
        => new Call("diag").A(self).A(diagonal).Tensor();

    public static nint diag_embed(nint self, long offset, long dim1, long dim2)
        => new Call("diag_embed").A(self).A(offset).A(dim1).A(dim2).Tensor();

    public static nint diagflat(nint self, long offset)
        => new Call("diagflat").A(self).A(offset).Tensor();

    public static nint diagonal(nint self, long offset, long dim1, long dim2)
        => new Call("diagonal").A(self).A(offset).A(dim1).A(dim2).Tensor();

    public static nint diagonal_scatter(nint self, nint src, long offset, long dim1, long dim2)
        => new Call("diagonal_scatter").A(self).A(src).A(offset).A(dim1).A(dim2).Tensor();

    public static nint diff(nint self, long n, long dim, nint prepend, nint append)
        => new Call("diff").A(self).A(n).A(dim).A(prepend).A(append).Tensor();

    public static nint digamma(nint self)
        => new Call("digamma").A(self).Tensor();

    public static long dim(nint self) => Native.scorch_dim(self);

    public static nint dist(nint self, nint other, ScorchScalar p)
        => new Call("dist").A(self).A(other).A(p).Tensor();

    public static nint div_Scalar(nint self, ScorchScalar other)
        => new Call("div", "Scalar").A(self).A(other).Tensor();

    public static nint div_Tensor(nint self, nint other)
        => new Call("div", "Tensor").A(self).A(other).Tensor();

    public static nint divide_Scalar(nint self, ScorchScalar other)
        => new Call("divide", "Scalar").A(self).A(other).Tensor();

    public static nint divide_Tensor(nint self, nint other)
        => new Call("divide", "Tensor").A(self).A(other).Tensor();

    public static nint dot(nint self, nint tensor)
        => new Call("dot").A(self).A(tensor).Tensor();

    public static nint eq_Tensor(nint self, nint other)
        => new Call("eq", "Tensor").A(self).A(other).Tensor();

    public static bool equal(nint self, nint other)
        => new Call("equal").A(self).A(other).Bool();

    public static nint erf(nint self)
        => new Call("erf").A(self).Tensor();

    public static nint erfc(nint self)
        => new Call("erfc").A(self).Tensor();

    public static nint erfinv(nint self)
        => new Call("erfinv").A(self).Tensor();

    public static nint exp(nint self)
        => new Call("exp").A(self).Tensor();

    public static nint exp2(nint self)
        => new Call("exp2").A(self).Tensor();

    public static nint expand(nint self, long[] size, bool @implicit)
        => new Call("expand").A(self).A(size).A(@implicit).Tensor();

    public static nint expand_as(nint self, nint other)
        => new Call("expand_as").A(self).A(other).Tensor();

    public static nint expm1(nint self)
        => new Call("expm1").A(self).Tensor();

    public static nint fix(nint self)
        => new Call("fix").A(self).Tensor();

    public static nint flatten_using_ints(nint self, long startDim, long endDim)
        => new Call("flatten", "using_ints").A(self).A(startDim).A(endDim).Tensor();

    public static nint flip(nint self, long[] dims)
        => new Call("flip").A(self).A(dims).Tensor();

    public static nint fliplr(nint self)
        => new Call("fliplr").A(self).Tensor();

    public static nint flipud(nint self)
        => new Call("flipud").A(self).Tensor();

    public static nint float_power_Tensor_Scalar(nint self, ScorchScalar exponent)
        => new Call("float_power", "Tensor_Scalar").A(self).A(exponent).Tensor();

    public static nint float_power_Tensor_Tensor(nint self, nint exponent)
        => new Call("float_power", "Tensor_Tensor").A(self).A(exponent).Tensor();

    public static nint floor(nint self)
        => new Call("floor").A(self).Tensor();

    public static nint floor_divide(nint self, nint other)
        => new Call("floor_divide").A(self).A(other).Tensor();

    public static nint floor_divide_Scalar(nint self, ScorchScalar other)
        => new Call("floor_divide", "Scalar").A(self).A(other).Tensor();

    public static nint fmax(nint self, nint other)
        => new Call("fmax").A(self).A(other).Tensor();

    public static nint fmin(nint self, nint other)
        => new Call("fmin").A(self).A(other).Tensor();

    public static nint fmod_Scalar(nint self, ScorchScalar other)
        => new Call("fmod", "Scalar").A(self).A(other).Tensor();

    public static nint fmod_Tensor(nint self, nint other)
        => new Call("fmod", "Tensor").A(self).A(other).Tensor();

    public static nint frac(nint self)
        => new Call("frac").A(self).Tensor();

    public static (nint, nint) frexp_Tensor(nint self)
        => new Call("frexp", "Tensor").A(self).Tensors2();

    public static nint from_file(string filename, bool? shared, long? size, ScalarType? dtype, Layout? layout, ScorchDevice? device, bool? pinMemory)
        => new Call("from_file").A(filename).A(shared).A(size).A(dtype).A(layout).A(device).A(pinMemory).Tensor();

    public static nint full(long[] size, ScorchScalar fillValue, ScalarType? dtype, Layout? layout, ScorchDevice? device, bool? pinMemory)
        => new Call("full").A(size).A(fillValue).A(dtype).A(layout).A(device).A(pinMemory).Tensor();

    public static nint gather(nint self, long dim, nint index, bool sparseGrad)
        => new Call("gather").A(self).A(dim).A(index).A(sparseGrad).Tensor();

    public static nint gcd(nint self, nint other)
        => new Call("gcd").A(self).A(other).Tensor();

    public static nint ge_Scalar(nint self, ScorchScalar other)
        => new Call("ge", "Scalar").A(self).A(other).Tensor();

    public static nint ge_Tensor(nint self, nint other)
        => new Call("ge", "Tensor").A(self).A(other).Tensor();

    public static nint gelu(nint self, string approximate)
        => new Call("gelu").A(self).A(approximate).Tensor();

    public static (nint, nint) geqrf(nint self)
        => new Call("geqrf").A(self).Tensors2();

    public static nint ger(nint self, nint vec2)
        => new Call("ger").A(self).A(vec2).Tensor();

    public static nint greater_Scalar(nint self, ScorchScalar other)
        => new Call("greater", "Scalar").A(self).A(other).Tensor();

    public static nint greater_Tensor(nint self, nint other)
        => new Call("greater", "Tensor").A(self).A(other).Tensor();

    public static nint greater_equal_Scalar(nint self, ScorchScalar other)
        => new Call("greater_equal", "Scalar").A(self).A(other).Tensor();

    public static nint greater_equal_Tensor(nint self, nint other)
        => new Call("greater_equal", "Tensor").A(self).A(other).Tensor();

    public static nint gt_Scalar(nint self, ScorchScalar other)
        => new Call("gt", "Scalar").A(self).A(other).Tensor();

    public static nint gt_Tensor(nint self, nint other)
        => new Call("gt", "Tensor").A(self).A(other).Tensor();

    public static nint hardshrink(nint self, ScorchScalar lambd)
        => new Call("hardshrink").A(self).A(lambd).Tensor();

    public static nint heaviside(nint self, nint values)
        => new Call("heaviside").A(self).A(values).Tensor();

    public static nint histc(nint self, long bins, ScorchScalar min, ScorchScalar max)
        => new Call("histc").A(self).A(bins).A(min).A(max).Tensor();

    public static (nint, nint) histogram_bin_ct(nint self, long bins, double[] range, nint weight, bool density)
        => new Call("histogram", "bin_ct").A(self).A(bins).A(range).A(weight).A(density).Tensors2();

    public static (nint, nint) histogram_bins_tensor(nint self, nint bins, nint weight, bool density)
        => new Call("histogram", "bins_tensor").A(self).A(bins).A(weight).A(density).Tensors2();

    public static nint hypot(nint self, nint other)
        => new Call("hypot").A(self).A(other).Tensor();

    public static nint i0(nint self)
        => new Call("i0").A(self).Tensor();

    public static nint igamma(nint self, nint other)
        => new Call("igamma").A(self).A(other).Tensor();

    public static nint igammac(nint self, nint other)
        => new Call("igammac").A(self).A(other).Tensor();

    public static nint index_add(nint self, long dim, nint index, nint source, ScorchScalar alpha)
        => new Call("index_add").A(self).A(dim).A(index).A(source).A(alpha).Tensor();

    public static nint index_copy(nint self, long dim, nint index, nint source)
        => new Call("index_copy").A(self).A(dim).A(index).A(source).Tensor();

    public static nint index_fill_int_Scalar(nint self, long dim, nint index, ScorchScalar value)
        => new Call("index_fill", "int_Scalar").A(self).A(dim).A(index).A(value).Tensor();

    public static nint index_fill_int_Tensor(nint self, long dim, nint index, nint value)
        => new Call("index_fill", "int_Tensor").A(self).A(dim).A(index).A(value).Tensor();

    public static nint index_select(nint self, long dim, nint index)
        => new Call("index_select").A(self).A(dim).A(index).Tensor();

    public static nint inner(nint self, nint other)
        => new Call("inner").A(self).A(other).Tensor();

    public static nint int_repr(nint self)
        => new Call("int_repr").A(self).Tensor();

    public static nint inverse(nint self)
        => new Call("inverse").A(self).Tensor();

    public static bool is_nonzero(nint self)
        => new Call("is_nonzero").A(self).Bool();

    public static nint isclose(nint self, nint other, double rtol, double atol, bool equalNan)
        => new Call("isclose").A(self).A(other).A(rtol).A(atol).A(equalNan).Tensor();

    public static nint isfinite(nint self)
        => new Call("isfinite").A(self).Tensor();

    public static nint isinf(nint self)
        => new Call("isinf").A(self).Tensor();

    public static nint isnan(nint self)
        => new Call("isnan").A(self).Tensor();

    public static nint isneginf(nint self)
        => new Call("isneginf").A(self).Tensor();

    public static nint isposinf(nint self)
        => new Call("isposinf").A(self).Tensor();

    public static nint isreal(nint self)
        => new Call("isreal").A(self).Tensor();

    public static nint istft(nint self, long nFft, long? hopLength, long? winLength, nint window, bool center, bool normalized, bool? onesided, long? length, bool returnComplex)
        => new Call("istft").A(self).A(nFft).A(hopLength).A(winLength).A(window).A(center).A(normalized).A(onesided).A(length).A(returnComplex).Tensor();

    public static ScorchScalar item(nint self)
        => new Call("item").A(self).Scalar();

    public static nint kron(nint self, nint other)
        => new Call("kron").A(self).A(other).Tensor();

    public static (nint, nint) kthvalue(nint self, long k, long dim, bool keepdim)
        => new Call("kthvalue").A(self).A(k).A(dim).A(keepdim).Tensors2();

    public static nint lcm(nint self, nint other)
        => new Call("lcm").A(self).A(other).Tensor();

    public static nint ldexp_Tensor(nint self, nint other)
        => new Call("ldexp", "Tensor").A(self).A(other).Tensor();

    public static nint le_Scalar(nint self, ScorchScalar other)
        => new Call("le", "Scalar").A(self).A(other).Tensor();

    public static nint le_Tensor(nint self, nint other)
        => new Call("le", "Tensor").A(self).A(other).Tensor();

    public static nint lerp_Scalar(nint self, nint end, ScorchScalar weight)
        => new Call("lerp", "Scalar").A(self).A(end).A(weight).Tensor();

    public static nint lerp_Tensor(nint self, nint end, nint weight)
        => new Call("lerp", "Tensor").A(self).A(end).A(weight).Tensor();

    public static nint lerp__Scalar(nint self, nint end, ScorchScalar weight)
        => new Call("lerp_", "Scalar").A(self).A(end).A(weight).Tensor();

    public static nint less_Scalar(nint self, ScorchScalar other)
        => new Call("less", "Scalar").A(self).A(other).Tensor();

    public static nint less_Tensor(nint self, nint other)
        => new Call("less", "Tensor").A(self).A(other).Tensor();

    public static nint less_equal_Scalar(nint self, ScorchScalar other)
        => new Call("less_equal", "Scalar").A(self).A(other).Tensor();

    public static nint less_equal_Tensor(nint self, nint other)
        => new Call("less_equal", "Tensor").A(self).A(other).Tensor();

    public static nint lgamma(nint self)
        => new Call("lgamma").A(self).Tensor();

    public static nint log(nint self)
        => new Call("log").A(self).Tensor();

    public static nint log10(nint self)
        => new Call("log10").A(self).Tensor();

    public static nint log1p(nint self)
        => new Call("log1p").A(self).Tensor();

    public static nint log2(nint self)
        => new Call("log2").A(self).Tensor();

    public static nint log_softmax_int(nint self, long dim, ScalarType? dtype)
        => new Call("log_softmax", "int").A(self).A(dim).A(dtype).Tensor();

    public static nint logaddexp(nint self, nint other)
        => new Call("logaddexp").A(self).A(other).Tensor();

    public static nint logaddexp2(nint self, nint other)
        => new Call("logaddexp2").A(self).A(other).Tensor();

    public static nint logcumsumexp(nint self, long dim)
        => new Call("logcumsumexp").A(self).A(dim).Tensor();

    public static nint logdet(nint self)
        => new Call("logdet").A(self).Tensor();

    public static nint logical_and(nint self, nint other)
        => new Call("logical_and").A(self).A(other).Tensor();

    public static nint logical_not(nint self)
        => new Call("logical_not").A(self).Tensor();

    public static nint logical_or(nint self, nint other)
        => new Call("logical_or").A(self).A(other).Tensor();

    public static nint logical_xor(nint self, nint other)
        => new Call("logical_xor").A(self).A(other).Tensor();

    public static nint logit(nint self, double? eps)
        => new Call("logit").A(self).A(eps).Tensor();

    public static nint logsumexp(nint self, long[] dim, bool keepdim)
        => new Call("logsumexp").A(self).A(dim).A(keepdim).Tensor();

    public static nint lt_Scalar(nint self, ScorchScalar other)
        => new Call("lt", "Scalar").A(self).A(other).Tensor();

    public static nint lt_Tensor(nint self, nint other)
        => new Call("lt", "Tensor").A(self).A(other).Tensor();

    public static nint lu_solve(nint self, nint lUData, nint lUPivots)
        => new Call("lu_solve").A(self).A(lUData).A(lUPivots).Tensor();

    public static nint mH(nint self)
        => new Call("mH").A(self).Tensor();

    public static nint mT(nint self)
        => new Call("mT").A(self).Tensor();

    public static nint masked_fill_Scalar(nint self, nint mask, ScorchScalar value)
        => new Call("masked_fill", "Scalar").A(self).A(mask).A(value).Tensor();

    public static nint masked_fill_Tensor(nint self, nint mask, nint value)
        => new Call("masked_fill", "Tensor").A(self).A(mask).A(value).Tensor();

    public static nint masked_scatter(nint self, nint mask, nint source)
        => new Call("masked_scatter").A(self).A(mask).A(source).Tensor();

    public static nint masked_select(nint self, nint mask)
        => new Call("masked_select").A(self).A(mask).Tensor();

    public static nint matmul(nint self, nint other)
        => new Call("matmul").A(self).A(other).Tensor();

    public static nint matrix_H(nint self)
        => new Call("matrix_H").A(self).Tensor();

    public static nint matrix_exp(nint self)
        => new Call("matrix_exp").A(self).Tensor();

    public static nint matrix_power(nint self, long n)
        => new Call("matrix_power").A(self).A(n).Tensor();

    public static nint max(nint self)
        => new Call("max").A(self).Tensor();

    public static (nint, nint) max_dim(nint self, long dim, bool keepdim)
        => new Call("max", "dim").A(self).A(dim).A(keepdim).Tensors2();

    public static nint max_other(nint self, nint other)
        => new Call("max", "other").A(self).A(other).Tensor();

    public static nint max_pool2d(nint self, long[] kernelSize, long[] stride, long[] padding, long[] dilation, bool ceilMode)
        => new Call("max_pool2d").A(self).A(kernelSize).A(stride).A(padding).A(dilation).A(ceilMode).Tensor();

    public static nint maximum(nint self, nint other)
        => new Call("maximum").A(self).A(other).Tensor();

    public static nint mean_dim(nint self, long[] dim, bool keepdim, ScalarType? dtype)
        => new Call("mean", "dim").A(self).A(dim).A(keepdim).A(dtype).Tensor();

    public static nint median(nint self)
        => new Call("median").A(self).Tensor();

    public static (nint, nint) median_dim(nint self, long dim, bool keepdim)
        => new Call("median", "dim").A(self).A(dim).A(keepdim).Tensors2();

    public static nint min(nint self)
        => new Call("min").A(self).Tensor();

    public static (nint, nint) min_dim(nint self, long dim, bool keepdim)
        => new Call("min", "dim").A(self).A(dim).A(keepdim).Tensors2();

    public static nint min_other(nint self, nint other)
        => new Call("min", "other").A(self).A(other).Tensor();

    public static nint minimum(nint self, nint other)
        => new Call("minimum").A(self).A(other).Tensor();

    public static nint mm(nint self, nint mat2)
        => new Call("mm").A(self).A(mat2).Tensor();

    public static (nint, nint) mode(nint self, long dim, bool keepdim)
        => new Call("mode").A(self).A(dim).A(keepdim).Tensors2();

    public static nint moveaxis_int(nint self, long source, long destination)
        => new Call("moveaxis", "int").A(self).A(source).A(destination).Tensor();

    public static nint moveaxis_intlist(nint self, long[] source, long[] destination)
        => new Call("moveaxis", "intlist").A(self).A(source).A(destination).Tensor();

    public static nint movedim_int(nint self, long source, long destination)
        => new Call("movedim", "int").A(self).A(source).A(destination).Tensor();

    public static nint movedim_intlist(nint self, long[] source, long[] destination)
        => new Call("movedim", "intlist").A(self).A(source).A(destination).Tensor();

    public static nint msort(nint self)
        => new Call("msort").A(self).Tensor();

    public static nint mul_Tensor(nint self, nint other)
        => new Call("mul", "Tensor").A(self).A(other).Tensor();

    public static nint mul__Scalar(nint self, ScorchScalar other)
        => new Call("mul_", "Scalar").A(self).A(other).Tensor();

    public static nint multiply_Scalar(nint self, ScorchScalar other)
        => new Call("multiply", "Scalar").A(self).A(other).Tensor();

    public static nint multiply_Tensor(nint self, nint other)
        => new Call("multiply", "Tensor").A(self).A(other).Tensor();

    public static nint mv(nint self, nint vec)
        => new Call("mv").A(self).A(vec).Tensor();

    public static nint mvlgamma(nint self, long p)
        => new Call("mvlgamma").A(self).A(p).Tensor();

    public static nint nan_to_num(nint self, double? nan, double? posinf, double? neginf)
        => new Call("nan_to_num").A(self).A(nan).A(posinf).A(neginf).Tensor();

    public static nint nanmean(nint self, long[] dim, bool keepdim, ScalarType? dtype)
        => new Call("nanmean").A(self).A(dim).A(keepdim).A(dtype).Tensor();

    public static nint nanmedian(nint self)
        => new Call("nanmedian").A(self).Tensor();

    public static (nint, nint) nanmedian_dim(nint self, long dim, bool keepdim)
        => new Call("nanmedian", "dim").A(self).A(dim).A(keepdim).Tensors2();

    public static nint nansum(nint self, long[] dim, bool keepdim, ScalarType? dtype)
        => new Call("nansum").A(self).A(dim).A(keepdim).A(dtype).Tensor();

    public static nint narrow(nint self, long dim, long start, long length)
        => new Call("narrow").A(self).A(dim).A(start).A(length).Tensor();

    public static nint narrow_Tensor(nint self, long dim, nint start, long length)
        => new Call("narrow", "Tensor").A(self).A(dim).A(start).A(length).Tensor();

    public static nint narrow_copy(nint self, long dim, long start, long length)
        => new Call("narrow_copy").A(self).A(dim).A(start).A(length).Tensor();

    public static nint ne_Scalar(nint self, ScorchScalar other)
        => new Call("ne", "Scalar").A(self).A(other).Tensor();

    public static nint ne_Tensor(nint self, nint other)
        => new Call("ne", "Tensor").A(self).A(other).Tensor();

    public static nint neg(nint self)
        => new Call("neg").A(self).Tensor();

    public static nint negative(nint self)
        => new Call("negative").A(self).Tensor();

    public static nint nextafter(nint self, nint other)
        => new Call("nextafter").A(self).A(other).Tensor();

    public static nint nonzero(nint self)
        => new Call("nonzero").A(self).Tensor();

    public static nint nonzero_static(nint self, long size, long fillValue)
        => new Call("nonzero_static").A(self).A(size).A(fillValue).Tensor();

    public static nint norm_Scalar(nint self, ScorchScalar p)
        => new Call("norm", "Scalar").A(self).A(p).Tensor();

    public static nint not_equal_Scalar(nint self, ScorchScalar other)
        => new Call("not_equal", "Scalar").A(self).A(other).Tensor();

    public static nint not_equal_Tensor(nint self, nint other)
        => new Call("not_equal", "Tensor").A(self).A(other).Tensor();

    public static long numel(nint self) => Native.scorch_numel(self);

    public static nint numpy_T(nint self)
        => new Call("numpy_T").A(self).Tensor();

    public static nint orgqr(nint self, nint input2)
        => new Call("orgqr").A(self).A(input2).Tensor();

    public static nint ormqr(nint self, nint input2, nint input3, bool left, bool transpose)
        => new Call("ormqr").A(self).A(input2).A(input3).A(left).A(transpose).Tensor();

    public static nint outer(nint self, nint vec2)
        => new Call("outer").A(self).A(vec2).Tensor();

    public static nint permute(nint self, long[] dims)
        => new Call("permute").A(self).A(dims).Tensor();

    public static nint pinverse(nint self, double rcond)
        => new Call("pinverse").A(self).A(rcond).Tensor();

    public static nint positive(nint self)
        => new Call("positive").A(self).Tensor();

    public static nint pow_Tensor_Scalar(nint self, ScorchScalar exponent)
        => new Call("pow", "Tensor_Scalar").A(self).A(exponent).Tensor();

    public static nint pow_Tensor_Tensor(nint self, nint exponent)
        => new Call("pow", "Tensor_Tensor").A(self).A(exponent).Tensor();

    public static nint prelu(nint self, nint weight)
        => new Call("prelu").A(self).A(weight).Tensor();

    public static nint prod(nint self, ScalarType? dtype)
        => new Call("prod").A(self).A(dtype).Tensor();

    public static nint prod_dim_int(nint self, long dim, bool keepdim, ScalarType? dtype)
        => new Call("prod", "dim_int").A(self).A(dim).A(keepdim).A(dtype).Tensor();

    public static nint put(nint self, nint index, nint source, bool accumulate)
        => new Call("put").A(self).A(index).A(source).A(accumulate).Tensor();

    public static nint q_per_channel_scales(nint self)
        => new Call("q_per_channel_scales").A(self).Tensor();

    public static nint q_per_channel_zero_points(nint self)
        => new Call("q_per_channel_zero_points").A(self).Tensor();

    public static (nint, nint) qr(nint self, bool some)
        => new Call("qr").A(self).A(some).Tensors2();

    public static nint rad2deg(nint self)
        => new Call("rad2deg").A(self).Tensor();

    public static nint randn(long[] size, ScalarType? dtype, Layout? layout, ScorchDevice? device, bool? pinMemory)
        => new Call("randn").A(size).A(dtype).A(layout).A(device).A(pinMemory).Tensor();

    public static nint ravel(nint self)
        => new Call("ravel").A(self).Tensor();

    public static nint reciprocal(nint self)
        => new Call("reciprocal").A(self).Tensor();

    public static nint relu(nint self)
        => new Call("relu").A(self).Tensor();

    public static nint remainder_Scalar(nint self, ScorchScalar other)
        => new Call("remainder", "Scalar").A(self).A(other).Tensor();

    public static nint remainder_Tensor(nint self, nint other)
        => new Call("remainder", "Tensor").A(self).A(other).Tensor();

    public static nint renorm(nint self, ScorchScalar p, long dim, ScorchScalar maxnorm)
        => new Call("renorm").A(self).A(p).A(dim).A(maxnorm).Tensor();

    public static nint repeat(nint self, long[] repeats)
        => new Call("repeat").A(self).A(repeats).Tensor();

    public static nint repeat_interleave_self_Tensor(nint self, nint repeats, long? dim, long? outputSize)
        => new Call("repeat_interleave", "self_Tensor").A(self).A(repeats).A(dim).A(outputSize).Tensor();

    public static nint repeat_interleave_self_int(nint self, long repeats, long? dim, long? outputSize)
        => new Call("repeat_interleave", "self_int").A(self).A(repeats).A(dim).A(outputSize).Tensor();

    public static nint requires_grad_(nint self, bool requiresGrad)
        => new Call("requires_grad_").A(self).A(requiresGrad).Tensor();

    public static nint reshape(nint self, long[] shape)
        => new Call("reshape").A(self).A(shape).Tensor();

    public static nint reshape_as(nint self, nint other)
        => new Call("reshape_as").A(self).A(other).Tensor();

    public static nint resolve_conj(nint self)
        => new Call("resolve_conj").A(self).Tensor();

    public static nint resolve_neg(nint self)
        => new Call("resolve_neg").A(self).Tensor();

    public static nint round(nint self)
        => new Call("round").A(self).Tensor();

    public static nint round_decimals(nint self, long decimals)
        => new Call("round", "decimals").A(self).A(decimals).Tensor();

    public static nint row_indices(nint self)
        => new Call("row_indices").A(self).Tensor();

    public static nint rsqrt(nint self)
        => new Call("rsqrt").A(self).Tensor();

    public static nint scaled_dot_product_attention(nint query, nint key, nint value, nint attnMask, double dropoutP, bool isCausal, double? scale, bool enableGqa)
        => new Call("scaled_dot_product_attention").A(query).A(key).A(value).A(attnMask).A(dropoutP).A(isCausal).A(scale).A(enableGqa).Tensor();

    public static nint scatter_add(nint self, long dim, nint index, nint src)
        => new Call("scatter_add").A(self).A(dim).A(index).A(src).Tensor();

    public static nint scatter_src(nint self, long dim, nint index, nint src)
        => new Call("scatter", "src").A(self).A(dim).A(index).A(src).Tensor();

    public static nint scatter_value(nint self, long dim, nint index, ScorchScalar value)
        => new Call("scatter", "value").A(self).A(dim).A(index).A(value).Tensor();

    public static nint select_int(nint self, long dim, long index)
        => new Call("select", "int").A(self).A(dim).A(index).Tensor();

    public static nint select_scatter(nint self, nint src, long dim, long index)
        => new Call("select_scatter").A(self).A(src).A(dim).A(index).Tensor();

    public static nint sgn(nint self)
        => new Call("sgn").A(self).Tensor();

    public static nint sigmoid(nint self)
        => new Call("sigmoid").A(self).Tensor();

    public static nint sign(nint self)
        => new Call("sign").A(self).Tensor();

    public static nint signbit(nint self)
        => new Call("signbit").A(self).Tensor();

    public static nint silu(nint self)
        => new Call("silu").A(self).Tensor();

    public static nint sin(nint self)
        => new Call("sin").A(self).Tensor();

    public static nint sinc(nint self)
        => new Call("sinc").A(self).Tensor();

    public static nint sinh(nint self)
        => new Call("sinh").A(self).Tensor();

    public static long size_int(nint self, long dim)
        => new Call("size", "int").A(self).A(dim).Long();

    public static nint slice_Tensor(nint self, long dim, long? start, long? end, long step)
        => new Call("slice", "Tensor").A(self).A(dim).A(start).A(end).A(step).Tensor();

    public static nint slice_inverse(nint self, nint src, long dim, long? start, long? end, long step)
        => new Call("slice_inverse").A(self).A(src).A(dim).A(start).A(end).A(step).Tensor();

    public static nint slice_scatter(nint self, nint src, long dim, long? start, long? end, long step)
        => new Call("slice_scatter").A(self).A(src).A(dim).A(start).A(end).A(step).Tensor();

    public static (nint, nint) slogdet(nint self)
        => new Call("slogdet").A(self).Tensors2();

    public static nint smm(nint self, nint mat2)
        => new Call("smm").A(self).A(mat2).Tensor();

    public static nint softmax_int(nint self, long dim, ScalarType? dtype)
        => new Call("softmax", "int").A(self).A(dim).A(dtype).Tensor();

    public static (nint, nint) sort(nint self, long dim, bool descending)
        => new Call("sort").A(self).A(dim).A(descending).Tensors2();

    public static (nint, nint) sort_stable(nint self, bool? stable, long dim, bool descending)
        => new Call("sort", "stable").A(self).A(stable).A(dim).A(descending).Tensors2();

    public static nint sparse_mask(nint self, nint mask)
        => new Call("sparse_mask").A(self).A(mask).Tensor();

    public static nint sqrt(nint self)
        => new Call("sqrt").A(self).Tensor();

    public static nint square(nint self)
        => new Call("square").A(self).Tensor();

    public static nint squeeze(nint self)
        => new Call("squeeze").A(self).Tensor();

    public static nint squeeze_dim(nint self, long dim)
        => new Call("squeeze", "dim").A(self).A(dim).Tensor();

    public static nint squeeze_dims(nint self, long[] dim)
        => new Call("squeeze_dims").A(self).A(dim).Tensor();

    public static nint sspaddmm(nint self, nint mat1, nint mat2, ScorchScalar beta, ScorchScalar alpha)
        => new Call("sspaddmm").A(self).A(mat1).A(mat2).A(beta).A(alpha).Tensor();

    public static nint stack(nint[] tensors, long dim)
        => new Call("stack").A(tensors).A(dim).Tensor();

    public static nint std(nint self, bool unbiased)
        => new Call("std").A(self).A(unbiased).Tensor();

    public static nint std_dim(nint self, long[] dim, bool unbiased, bool keepdim)
        => new Call("std", "dim").A(self).A(dim).A(unbiased).A(keepdim).Tensor();

    public static nint stft(nint self, long nFft, long? hopLength, long? winLength, nint window, bool normalized, bool? onesided, bool? returnComplex, bool? alignToWindow)
        => new Call("stft").A(self).A(nFft).A(hopLength).A(winLength).A(window).A(normalized).A(onesided).A(returnComplex).A(alignToWindow).Tensor();

    public static nint sub_Tensor(nint self, nint other, ScorchScalar alpha)
        => new Call("sub", "Tensor").A(self).A(other).A(alpha).Tensor();

    public static nint sub__Tensor(nint self, nint other, ScorchScalar alpha)
        => new Call("sub_", "Tensor").A(self).A(other).A(alpha).Tensor();

    public static nint subtract_Scalar(nint self, ScorchScalar other, ScorchScalar alpha)
        => new Call("subtract", "Scalar").A(self).A(other).A(alpha).Tensor();

    public static nint subtract_Tensor(nint self, nint other, ScorchScalar alpha)
        => new Call("subtract", "Tensor").A(self).A(other).A(alpha).Tensor();

    public static nint sum_dim_IntList(nint self, long[] dim, bool keepdim, ScalarType? dtype)
        => new Call("sum", "dim_IntList").A(self).A(dim).A(keepdim).A(dtype).Tensor();

    public static nint sum_to_size(nint self, long[] size)
        => new Call("sum_to_size").A(self).A(size).Tensor();

    public static (nint, nint, nint) svd(nint self, bool some, bool computeUv)
        => new Call("svd").A(self).A(some).A(computeUv).Tensors3();

    public static nint swapaxes(nint self, long axis0, long axis1)
        => new Call("swapaxes").A(self).A(axis0).A(axis1).Tensor();

    public static nint swapdims(nint self, long dim0, long dim1)
        => new Call("swapdims").A(self).A(dim0).A(dim1).Tensor();

    public static nint t(nint self)
        => new Call("t").A(self).Tensor();

    public static nint take(nint self, nint index)
        => new Call("take").A(self).A(index).Tensor();

    public static nint take_along_dim(nint self, nint indices, long? dim)
        => new Call("take_along_dim").A(self).A(indices).A(dim).Tensor();

    public static nint tan(nint self)
        => new Call("tan").A(self).Tensor();

    public static nint tanh(nint self)
        => new Call("tanh").A(self).Tensor();

    public static nint tile(nint self, long[] dims)
        => new Call("tile").A(self).A(dims).Tensor();

    public static nint to_dtype(nint self, ScalarType dtype, bool nonBlocking, bool copy, MemoryFormat? memoryFormat)
        => new Call("to", "dtype").A(self).A(dtype).A(nonBlocking).A(copy).A(memoryFormat).Tensor();

    public static nint to_mkldnn(nint self, ScalarType? dtype)
        => new Call("to_mkldnn").A(self).A(dtype).Tensor();

    public static nint to_other(nint self, nint other, bool nonBlocking, bool copy, MemoryFormat? memoryFormat)
        => new Call("to", "other").A(self).A(other).A(nonBlocking).A(copy).A(memoryFormat).Tensor();

    public static nint to_padded_tensor(nint self, double padding, long[] outputSize)
        => new Call("to_padded_tensor").A(self).A(padding).A(outputSize).Tensor();

    public static (nint, nint) topk(nint self, long k, long dim, bool largest, bool sorted)
        => new Call("topk").A(self).A(k).A(dim).A(largest).A(sorted).Tensors2();

    public static nint trace(nint self)
        => new Call("trace").A(self).Tensor();

    public static nint transpose_int(nint self, long dim0, long dim1)
        => new Call("transpose", "int").A(self).A(dim0).A(dim1).Tensor();

    public static (nint, nint) triangular_solve(nint self, nint a, bool upper, bool transpose, bool unitriangular)
        => new Call("triangular_solve").A(self).A(a).A(upper).A(transpose).A(unitriangular).Tensors2();

    public static nint tril(nint self, long diagonal)
        => new Call("tril").A(self).A(diagonal).Tensor();

    public static nint triu(nint self, long diagonal)
        => new Call("triu").A(self).A(diagonal).Tensor();

    public static nint true_divide_Scalar(nint self, ScorchScalar other)
        => new Call("true_divide", "Scalar").A(self).A(other).Tensor();

    public static nint true_divide_Tensor(nint self, nint other)
        => new Call("true_divide", "Tensor").A(self).A(other).Tensor();

    public static nint trunc(nint self)
        => new Call("trunc").A(self).Tensor();

    public static nint type_as(nint self, nint other)
        => new Call("type_as").A(self).A(other).Tensor();

    public static nint unflatten_int(nint self, long dim, long[] sizes)
        => new Call("unflatten", "int").A(self).A(dim).A(sizes).Tensor();

    public static nint unfold(nint self, long dimension, long size, long step)
        => new Call("unfold").A(self).A(dimension).A(size).A(step).Tensor();

    public static nint unsqueeze(nint self, long dim)
        => new Call("unsqueeze").A(self).A(dim).Tensor();

    public static nint var(nint self, bool unbiased)
        => new Call("var").A(self).A(unbiased).Tensor();

    public static nint var_dim(nint self, long[] dim, bool unbiased, bool keepdim)
        => new Call("var", "dim").A(self).A(dim).A(unbiased).A(keepdim).Tensor();

    public static nint vdot(nint self, nint other)
        => new Call("vdot").A(self).A(other).Tensor();

    public static nint view(nint self, long[] size)
        => new Call("view").A(self).A(size).Tensor();

    public static nint view_as(nint self, nint other)
        => new Call("view_as").A(self).A(other).Tensor();

    public static nint view_dtype(nint self, ScalarType dtype)
        => new Call("view", "dtype").A(self).A(dtype).Tensor();

    public static nint xlogy_Scalar_Other(nint self, ScorchScalar other)
        => new Call("xlogy", "Scalar_Other").A(self).A(other).Tensor();

    public static nint xlogy_Tensor(nint self, nint other)
        => new Call("xlogy", "Tensor").A(self).A(other).Tensor();

    public static nint zero_(nint self)
        => new Call("zero_").A(self).Tensor();

    public static nint zeros(long[] size, ScalarType? dtype, Layout? layout, ScorchDevice? device, bool? pinMemory)
        => new Call("zeros").A(size).A(dtype).A(layout).A(device).A(pinMemory).Tensor();
}
