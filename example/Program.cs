// A short tour of Axiom.Core: a small layer forward and backward, int8 quantization of its
// weight, and a safetensors round trip.
using Axiom.Core;

// Runs one small layer end to end: relu(input @ weight + bias) on a 1x3 input and a 3x2 weight,
// then the gradient of its sum with respect to the weight, then an int8 per-channel round trip of
// that weight along dimension 0, and finally a save and reload of the weight and bias through a
// temporary safetensors file that is deleted at the end.
using var dtype = new DtypeScope(Dtype.Float32);

using Tensor input = Tensor.FromArray([1.0, -2.0, 0.5], [1, 3]);
using var weight = new Parameter(Tensor.FromArray([0.2, -0.4, 0.1, 0.3, 0.5, -0.6], [3, 2]));
using Tensor bias = Tensor.FromArray([0.1, -0.1], [2]);

using Tensor product = input.Matmul(weight.Value);
using Tensor biased = product.Add(bias);
using Tensor output = biased.Relu();
Console.WriteLine($"relu(input @ weight + bias) = [{string.Join(", ", output.ToArray<float>())}]");

using Tensor loss = output.Sum();
loss.Backward();
using Tensor grad = weight.Value.Grad();
Console.WriteLine($"d loss / d weight = [{string.Join(", ", grad.ToArray<float>())}]");

using QuantizedTensor quantized = QuantizedTensor.Quantize(weight.Value, QuantScheme.Int8PerChannel(0));
using Tensor restored = quantized.Dequantize();
double largestError = weight.Value.ToArray().Zip(restored.ToArray(), (a, b) => Math.Abs(a - b)).Max();
Console.WriteLine($"int8 per-channel values = [{string.Join(", ", quantized.Values.ToArray<sbyte>())}]");
Console.WriteLine($"largest dequantization error = {largestError:E2}");

string path = Path.Combine(Path.GetTempPath(), "axiom-example.safetensors");
Safetensors.Save(new Dictionary<string, Tensor> { ["weight"] = weight.Value, ["bias"] = bias }, path);
foreach ((string name, Tensor tensor) in Safetensors.Load(path))
{
    Console.WriteLine($"loaded {name} [{string.Join(", ", tensor.Shape)}] {tensor.Dtype}: [{string.Join(", ", tensor.ToArray<float>())}]");
}

File.Delete(path);
