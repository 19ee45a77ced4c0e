/*
 * ConcurrentQueue subclass adding nothing beyond a parameterless constructor that forwards to the
 * base.
 */
using System.Collections.Concurrent;

namespace ServicosComuns.ProcessosECalculos.Colecoes;

public class FilaConcorrente<T> : ConcurrentQueue<T>
{
	public FilaConcorrente() : base() { }

}
