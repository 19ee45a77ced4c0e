/*
 * Thin subclass of ConcurrentDictionary that adds no behaviour; both constructors forward to the
 * base, one copying an initial key/value sequence.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ServicosComuns.ProcessosECalculos.Colecoes;

public class DicionarioConcorrente<TKey, TValue> : ConcurrentDictionary<TKey, TValue>
	where TKey : notnull
{
	public DicionarioConcorrente() : base() { }

	public DicionarioConcorrente(IEnumerable<KeyValuePair<TKey, TValue>> collection) : base(collection) { }
}
