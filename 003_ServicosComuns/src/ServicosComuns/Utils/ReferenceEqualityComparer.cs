using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ServicosComuns.Utils;
/// <summary>
/// Ignores any Equals or GetHashCode overrides, so only the identical instance matches.
/// </summary>
public sealed class ReferenceEqualityComparer : IEqualityComparer<object>
{
	public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();

	public bool Equals(object? x, object? y)
	{
		return ReferenceEquals(x, y); // true se forem a MESMA instância
	}

	public int GetHashCode(object? obj)
	{
		return RuntimeHelpers.GetHashCode(obj); // hash da instância, não do conteúdo
	}
}
