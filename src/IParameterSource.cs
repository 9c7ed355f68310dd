// Parameter introspection: a source that returns a structured list of
// named params.

using System.Collections.Generic;

namespace Axiom.Core;

/// <summary>
/// Implementations return named parameters so format and runtime code can list them without a
/// tensor library.
/// </summary>
public interface IParameterSource
{
    IReadOnlyList<Parameter> Parameters();
}
