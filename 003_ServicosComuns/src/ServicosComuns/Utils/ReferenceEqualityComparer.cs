using System.Collections.Generic;

namespace ServicosComuns.Utils;
public sealed class ReferenceEqualityComparer : IEqualityComparer<object>
{
	public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();

	public bool Equals(object? x, object? y)
	{
		return ReferenceEquals(x, y); // true se forem a MESMA instância
	}

	public int GetHashCode(object? obj)
	{
		return obj?.GetHashCode() ?? 0;
	}
}
