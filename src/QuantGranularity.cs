// Per-parameter quantization granularity.


namespace Axiom.Core;

/// <summary>
/// Per-parameter quantization granularity.
/// </summary>
public enum QuantGranularity
{
    /// <summary>
    /// Explicit values keep the numbering stable if granularities are stored or exchanged as
    /// integers.
    /// </summary>
    PerTensor = 0,    // single scale for whole tensor
    PerChannel = 1,   // one scale per output channel
    PerToken = 2,     // activation per-token
    PerGroup = 3,     // per-group
}
