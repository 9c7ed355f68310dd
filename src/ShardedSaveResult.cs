/*
 * Immutable record holding one index path and the list of shard paths.
 */
using System.Collections.Generic;

namespace Axiom.Core;

public sealed record ShardedSaveResult {
    public required string IndexPath { get; init; }

    public required IReadOnlyList<string> ShardPaths { get; init; }
}
