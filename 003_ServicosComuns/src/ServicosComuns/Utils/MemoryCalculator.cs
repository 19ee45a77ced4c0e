using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ServicosComuns.Utils;

public static class MemoryCalculator
{
	public static readonly HashSet<object> _visitados = new(ReferenceEqualityComparer.Instance);
	private const int PointerSize = 8; //ambiente 64 bits

	public static long Estimar(object obj)
	{
		if (obj == null)
			return 0;

		// The visited set is static and shared, so concurrent estimates are serialized here.
		// Otherwise they would clear each other's state.
		lock (_visitados)
		{
			_visitados.Clear();
			long tamanho = EstimarRecursivo(obj);
			_visitados.Clear(); // não guarda o grafo depois da estimativa
			return tamanho;
		}
	}

	private static long EstimarRecursivo(object obj)
	{
		if (obj == null)
			return 0;

		// Comparison is by reference, so cycles terminate. Distinct but equal objects are each
		// counted.
		if (_visitados.Contains(obj))
			return 0; // evita contar duas vezes

		_visitados.Add(obj);

		long tamanho = 0L;
		Type tipo = obj.GetType();

		// Cabeçalho do objeto em .NET (overhead fixo)
		if (tipo.IsClass)
			tamanho += 16; // 8 sync block + 8 type pointer

		if (tipo.IsPrimitive)
		{
			// This replaces the total rather than adding to it. Boxed primitives are not classes,
			// so no header was added.
			tamanho = Marshal.SizeOf(tipo);
		}
		else if (tipo == typeof(string))
		{
			// string: dados UTF-16 + overhead
			tamanho += ((string)obj).Length * 2 + 6 + 8; // +termos de alinhamento
		}
		else if (tipo.IsArray)
		{
			var arr = (Array)obj;
			tamanho = 8 + 8 + PointerSize; // overhead + length + ref stub
			foreach (var item in arr)
			{
				tamanho += EstimarRecursivo(item);
			}
		}
		else if (obj is IEnumerable enumerable && obj is not string)
		{
			foreach (var item in enumerable)
			{
				tamanho += EstimarRecursivo(item);
			}
		}
		else
		{
			// Objetos complexos: olha fields
			foreach (var field in tipo.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				// GetValue boxes value-type fields. Each box is a new instance and gets counted
				// through the primitive branch.
				var value = field.GetValue(obj);
				tamanho += EstimarRecursivo(value);
			}
		}

		return tamanho;
	}
}
