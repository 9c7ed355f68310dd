// Stands in for the native Scorch runtime, which is not available here. Every operator is looked
// up by name and overload in the dispatcher of Debian's libtorch 1.13.1 and called boxed, so inputs
// that require a gradient go through libtorch's autograd. There is no GPU: a device argument, CUDA
// included, places the tensor on the CPU.
#include <ATen/ATen.h>
#include <ATen/core/dispatch/Dispatcher.h>

#include <algorithm>
#include <cmath>
#include <cstring>
#include <functional>
#include <limits>
#include <map>
#include <string>
#include <vector>

namespace {

// One argument or result, laid out as ScorchArg in ScorchRuntime.cs.
struct Arg {
  int64_t kind;
  int64_t i;
  double d;
  void* p;
  int64_t n;
};

enum Kind : int64_t { None, Tensor, Int, Double, Bool, IntList, DoubleList, TensorList, String, Device };

using Stack = std::vector<c10::IValue>;

c10::IValue ToValue(const Arg& arg) {
  switch (arg.kind) {
    case Tensor: return *static_cast<at::Tensor*>(arg.p);
    case Int: return arg.i;
    case Double: return arg.d;
    case Bool: return arg.i != 0;
    case IntList: {
      auto* values = static_cast<int64_t*>(arg.p);
      return std::vector<int64_t>(values, values + arg.n);
    }
    case DoubleList: {
      auto* values = static_cast<double*>(arg.p);
      return std::vector<double>(values, values + arg.n);
    }
    case TensorList: {
      auto** handles = static_cast<at::Tensor**>(arg.p);
      std::vector<at::Tensor> tensors;
      for (int64_t k = 0; k < arg.n; ++k) tensors.push_back(*handles[k]);
      return tensors;
    }
    case String: return std::string(static_cast<const char*>(arg.p));
    case Device: return c10::Device(c10::kCPU);
    default: return c10::IValue();
  }
}

Arg FromValue(const c10::IValue& value) {
  Arg arg{None, 0, 0, nullptr, 0};
  if (value.isTensor()) {
    arg.kind = Tensor;
    arg.p = value.toTensor().defined() ? new at::Tensor(value.toTensor()) : nullptr;
  } else if (value.isBool()) {
    arg = {Bool, value.toBool(), double(value.toBool()), nullptr, 0};
  } else if (value.isInt()) {
    arg = {Int, value.toInt(), double(value.toInt()), nullptr, 0};
  } else if (value.isDouble()) {
    arg = {Double, int64_t(value.toDouble()), value.toDouble(), nullptr, 0};
  }
  return arg;
}

// Calls aten::name.overload with the arguments given, the absent trailing ones taken from the
// schema's defaults, and leaves the results on the stack.
Stack Dispatch(const std::string& name, const char* overload, Stack stack) {
  auto op = c10::Dispatcher::singleton().findSchemaOrThrow(("aten::" + name).c_str(), overload);
  const auto& arguments = op.schema().arguments();
  for (size_t k = stack.size(); k < arguments.size(); ++k) stack.push_back(*arguments[k].default_value());
  op.callBoxed(&stack);
  return stack;
}

// Reduces over each listed dim, highest first, so the lower ones keep their place.
at::Tensor EachDim(at::Tensor self, std::vector<int64_t> dims, const std::function<at::Tensor(at::Tensor, int64_t)>& reduce) {
  int64_t rank = self.dim();
  for (auto& dim : dims) dim = c10::maybe_wrap_dim(dim, rank);
  std::sort(dims.rbegin(), dims.rend());
  for (int64_t dim : dims) self = reduce(self, dim);
  return self;
}

at::Tensor ToSparse(const at::Tensor& self, c10::Layout layout, const c10::IValue& blocksize) {
  switch (layout) {
    case c10::kSparse: return self.to_sparse();
    case c10::kSparseCsr: return self.to_sparse_csr();
    case c10::kSparseCsc: return self.to_sparse_csc();
    case c10::kSparseBsr: return self.to_sparse_bsr(blocksize.toIntVector());
    case c10::kSparseBsc: return self.to_sparse_bsc(blocksize.toIntVector());
    default: TORCH_CHECK(false, "to_sparse: unsupported layout ", layout);
  }
}

// The operators that 1.13.1 lacks or names otherwise, done with what it has.
const std::map<std::string, std::function<c10::IValue(Stack&)>> kCompat = {
    {"_is_all_true", [](Stack& s) { return c10::IValue(s[0].toTensor().all()); }},
    {"_is_any_true", [](Stack& s) { return c10::IValue(s[0].toTensor().any()); }},
    {"_lazy_clone", [](Stack& s) { return c10::IValue(s[0].toTensor().clone()); }},
    {"_nested_tensor_storage_offsets", [](Stack& s) {
       return c10::IValue(at::tensor(Dispatch("_nested_tensor_offsets", "", {s[0]})[0].toIntVector(), at::kLong));
     }},
    {"_sparse_mask_projection", [](Stack& s) {
       return c10::IValue(s[0].toTensor().to_dense().sparse_mask(s[1].toTensor()));
     }},
    {"_to_dense", [](Stack& s) { return Dispatch("_to_dense", "", {s[0], s[1]})[0]; }},
    {"_to_sparse", [](Stack& s) {
       return c10::IValue(ToSparse(s[0].toTensor(), s[1].isNone() ? c10::kSparse : s[1].toLayout(), s[2]));
     }},
    {"_to_sparse_bsc", [](Stack& s) { return c10::IValue(ToSparse(s[0].toTensor(), c10::kSparseBsc, s[1])); }},
    {"_to_sparse_bsr", [](Stack& s) { return c10::IValue(ToSparse(s[0].toTensor(), c10::kSparseBsr, s[1])); }},
    {"_to_sparse_csc", [](Stack& s) { return c10::IValue(s[0].toTensor().to_sparse_csc()); }},
    {"_to_sparse_csr", [](Stack& s) { return c10::IValue(s[0].toTensor().to_sparse_csr()); }},
    {"_to_sparse_sparse_dim", [](Stack& s) { return c10::IValue(s[0].toTensor().to_sparse(s[1].toInt())); }},
    {"all_dims", [](Stack& s) {
       bool keepdim = s[2].toBool();
       return c10::IValue(s[1].isNone() ? s[0].toTensor().all()
           : EachDim(s[0].toTensor(), s[1].toIntVector(), [&](at::Tensor t, int64_t d) { return t.all(d, keepdim); }));
     }},
    {"any_dims", [](Stack& s) {
       bool keepdim = s[2].toBool();
       return c10::IValue(s[1].isNone() ? s[0].toTensor().any()
           : EachDim(s[0].toTensor(), s[1].toIntVector(), [&](at::Tensor t, int64_t d) { return t.any(d, keepdim); }));
     }},
    {"nonzero_static", [](Stack& s) {
       at::Tensor rows = s[0].toTensor().nonzero();
       int64_t size = s[1].toInt();
       if (rows.size(0) >= size) return c10::IValue(rows.narrow(0, 0, size));
       at::Tensor fill = at::full({size - rows.size(0), rows.size(1)}, s[2].toInt(), rows.options());
       return c10::IValue(at::cat({rows, fill}));
     }},
    {"scaled_dot_product_attention", [](Stack& s) {
       at::Tensor query = s[0].toTensor();
       double scale = s[6].isNone() ? 1.0 / std::sqrt(double(query.size(-1))) : s[6].toDouble();
       at::Tensor scores = query.matmul(s[1].toTensor().transpose(-2, -1)) * scale;
       if (!s[3].isNone()) {
         at::Tensor mask = s[3].toTensor();
         scores = mask.scalar_type() == at::kBool
             ? scores.masked_fill(mask.logical_not(), -std::numeric_limits<double>::infinity())
             : scores + mask;
       }
       return c10::IValue(scores.softmax(-1).matmul(s[2].toTensor()));
     }},
    {"slice_inverse", [](Stack& s) {
       at::Tensor src = s[1].toTensor();
       return c10::IValue(s[0].toTensor().as_strided(src.sizes(), src.strides(), src.storage_offset()));
     }},
    {"squeeze_dims", [](Stack& s) {
       return c10::IValue(EachDim(s[0].toTensor(), s[1].toIntVector(), [](at::Tensor t, int64_t d) { return t.squeeze(d); }));
     }},
    {"stft", [](Stack& s) { return Dispatch("stft", "", Stack(s.begin(), s.end() - 1))[0]; }},
};

char* Copy(const char* message) {
  char* copy = static_cast<char*>(std::malloc(std::strlen(message) + 1));
  std::strcpy(copy, message);
  return copy;
}

}  // namespace

extern "C" {

// Runs one operator; returns the number of results written, or -1 with *error set to a message
// that the caller frees with scorch_free_error.
int64_t scorch_call(const char* name, const char* overload, const Arg* args, int64_t count,
                    Arg* results, int64_t capacity, char** error) {
  try {
    Stack stack;
    for (int64_t k = 0; k < count; ++k) stack.push_back(ToValue(args[k]));
    auto compat = kCompat.find(name);
    stack = compat != kCompat.end() ? Stack{compat->second(stack)} : Dispatch(name, overload, std::move(stack));
    TORCH_CHECK(int64_t(stack.size()) <= capacity, name, " returned ", stack.size(), " results");
    for (size_t k = 0; k < stack.size(); ++k) results[k] = FromValue(stack[k]);
    return int64_t(stack.size());
  } catch (const c10::Error& e) {
    *error = Copy(e.what_without_backtrace());
  } catch (const std::exception& e) {
    *error = Copy(e.what());
  }
  return -1;
}

void scorch_free_error(char* error) { std::free(error); }

void scorch_free(at::Tensor* tensor) { delete tensor; }

// The accumulated gradient, or an empty tensor when there is none.
at::Tensor* scorch_grad(const at::Tensor* tensor) {
  const at::Tensor& grad = tensor->grad();
  return new at::Tensor(grad.defined() ? grad : at::empty({0}));
}

int64_t scorch_dim(const at::Tensor* tensor) { return tensor->dim(); }

int64_t scorch_numel(const at::Tensor* tensor) { return tensor->numel(); }
}
