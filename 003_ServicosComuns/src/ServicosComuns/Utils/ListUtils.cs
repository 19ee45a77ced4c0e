using System;
using System.Collections.Generic;
using System.Linq;

namespace ServicosComuns.Utils;

public static class ListUtils
{
	public static bool AddIfNotExists<T>(this List<T> list, T value)
	{
		bool encontrado = list.AsParallel().Contains(value);

		if (!encontrado)
		{
			list.Add(value);
			return true;
		}

		return false;
	}

	public static IEnumerable<List<T>> Bloco<T>(this List<T> lista, int tamanhoDoBloco)
	{
		if (tamanhoDoBloco <= 0)
			tamanhoDoBloco = 1;

		for (int i = 0; i < lista.Count; i += tamanhoDoBloco)
		{
			yield return lista.GetRange(i, Math.Min(tamanhoDoBloco, lista.Count - i));
		}
	}

	public static string ConcatenarStringDeVetor(object arrayList, string campo, string separador)
	{
		//se nao recebeu lista, retorna vazio
		if (arrayList is not IEnumerable<object> lista || !lista.Any())
			return "";

		List<string> listaRetorno = [];

		//itera a lista dada
		foreach (object item in lista)
		{
			if (item == null)
				continue;

			//pega o valor do campo fornecido
			string? valor = item.GetType().GetProperty(campo)!.GetValue(item, null) as string;

			if (!string.IsNullOrEmpty(valor))
				listaRetorno.Add(valor);
		}

		//junta cada item da nova lista com o separador
		return string.Join(separador, listaRetorno);
	}
}
