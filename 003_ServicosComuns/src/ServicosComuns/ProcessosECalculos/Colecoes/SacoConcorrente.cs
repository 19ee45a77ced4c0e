/*
 * ConcurrentBag subclass adding two draining loops over TryTake, each of which ends once the bag
 * is empty.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ServicosComuns.ProcessosECalculos.Colecoes;

public class SacoConcorrente<T> : ConcurrentBag<T>
{
	public SacoConcorrente() : base() { }

	public SacoConcorrente(IEnumerable<T> collection) : base(collection) { }

	/// <summary>
	/// Removes items lazily, so stopping the enumeration early leaves the remaining items in the
	/// bag.
	/// </summary>
	public IEnumerable<T> ConsumirParalelo()
	{
		while (TryTake(out T item))
		{
			yield return item;
		}
	}

	public void Clear()
	{
		while (TryTake(out T _)) { }
	}
}
