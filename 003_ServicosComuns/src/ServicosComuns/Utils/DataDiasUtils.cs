using System;
using System.Globalization;

namespace ServicosComuns.Utils;

public struct AnosIdadeRetorno
{
	public int Anos;
	public int Meses;
}

public static class DataDiasUtils
{
	/// <summary>
	/// Retorna o nome do mês por extenso, em português.
	/// </summary>
	/// <param name="data">Data a ser utilizada.</param>
	/// <returns>A <see cref="string"/> contendo o nome do mês. Se a <paramref name="data"/> informada não tiver valor, retorna uma string vazia.</returns>
	public static string RetornaMesPorExtenso(this DateTime? data)
	{
		if (!data.HasValue)
			return string.Empty;

		// The culture is fixed here, so the name does not depend on the thread's current culture.
		return data.Value.ToString("MMMM", CultureInfo.CreateSpecificCulture("pt-BR"));
	}

	/// <summary>
	/// Retorna uma data com o dia informado alterado para o primeiro dia do mês.
	/// <para>Exemplo: 2013/10/20 => 2013/10/01</para>
	/// </summary>
	/// <param name="dataBase">Data a ser utilizada.</param>
	/// <returns>Um novo <see cref="DateTime?"/> com o primeiro dia do mês.</returns>
	public static DateTime? PrimeiroDiaDoMes(this DateTime? dataBase)
	{
		if (!dataBase.HasValue)
			return dataBase;

		return new DateTime(dataBase.Value.Year, dataBase.Value.Month, 1);
	}

	/// <summary>
	/// Retorna uma data com o dia informado alterado para o último dia do mês.
	/// <para>Exemplo: 2013/10/20 => 2013/10/31</para>
	/// </summary>
	/// <param name="dataBase">Data a ser utilizada.</param>
	/// <returns>Um novo <see cref="DateTime?"/> com o ultimo dia do mês.</returns>
	public static DateTime? UltimoDiaNoMes(this DateTime? dataBase)
	{
		if (!dataBase.HasValue)
			return dataBase;

		return new DateTime(dataBase.Value.Year, dataBase.Value.Month, DateTime.DaysInMonth(dataBase.Value.Year, dataBase.Value.Month));
	}

	/// <summary>
	/// Identifica se duas datas estão posicionadas no mesmo mês e ano.
	/// <para>Caso uma das datas seja nula, vai retornar false.</para>
	/// </summary>
	/// <param name="dataA">Data a ser comparada.</param>
	/// <param name="dataB">Data a ser comparada.</param>
	/// <returns>
	/// Retorna True caso:<br />
	/// - o mês da <paramref name="dataA"/> for igual ao mês da <paramref name="dataB"/> e o ano ao mesmo tempo forem iguais.<br />
	/// <para/> Retorna <see langword="false"/> caso qualquer uma das datas seja nula.
	/// </returns>
	public static bool MesmoMesAno(DateTime? dataA, DateTime? dataB)
	{
		if (!dataA.HasValue || !dataB.HasValue)
			return false;

		// Both dates map to their month's last day, so they are equal only when the year and month
		// match. The day and time are ignored.
		return dataA.UltimoDiaNoMes() == dataB.UltimoDiaNoMes();
	}

	/// <summary>
	/// Identifica a quantidade de meses de diferença entre duas datas.
	/// <para>Exemplo: 2013/10/20 à 2013/12/01 => resultado igual a 2.</para>
	/// </summary>
	/// <param name="dataMenor">Data inicial.</param>
	/// <param name="dataMaior">Data final.</param>
	/// <returns>O <see cref="int"/> contendo o resultado da diferença.</returns>
	public static int DiferencaDeDatasEmMeses(DateTime dataMenor, DateTime dataMaior)
	{
		// Days are ignored. For example, 2013/10/31 to 2013/11/01 gives 1. The result is negative
		// when dataMenor is later than dataMaior.
		return (((dataMaior.Year - dataMenor.Year) * 12) + dataMaior.Month) - dataMenor.Month;
	}

	/// <summary>
	/// Identifica a quantidade de dias de diferença entre duas datas.
	/// </summary>
	/// <param name="dataMenor">Data inicial</param>
	/// <param name="dataMaior">Data final</param>
	/// <returns><see cref="int"/> contendo o resultado da diferença</returns>
	public static int DiferencaDeDatasEmDias(DateTime dataMenor, DateTime dataMaior)
	{
		// Counts whole days only and drops any partial day. It is negative when the order of the
		// dates is reversed.
		return (dataMaior - dataMenor).Days;
	}

	/// <summary>
	/// Converte a quantidade de dias para quantidade de meses
	/// Um mês possui em média 30,4368499 dias.
	/// </summary>
	public static int TransformaDiasEmMeses(int dias)
	{
		// The cast truncates toward zero. For example, 365 / 30.4368499 ≈ 11.99, which becomes 11.
		return (int)(dias / 30.4368499);
	}

	/// <summary>
	/// Adiciona uma quantidade de meses na data fornecida, e caso especificado, muda o dia para ser o último dia do mês
	/// </summary>
	/// <param name="data">Data a ser alterada</param>
	/// <param name="quantidadeDeMeses">Quantidade de meses a ser adicionada</param>
	/// <param name="colocaUltimoDiaDoMes">Caso seja true, muda o dia da data para o último dia do mês</param>
	/// <returns>Retorna a data alterada</returns>
	public static DateTime? AdicionaMeses(DateTime? data, int quantidadeDeMeses,
			bool colocaUltimoDiaDoMes = false)
	{
		if (!data.HasValue)
			return null;

		// AddMonths clamps the day to the target month's length. For example, 2013/01/31 plus 1
		// month gives 2013/02/28.
		DateTime? dataRetorno = data.Value.AddMonths(quantidadeDeMeses);

		if (colocaUltimoDiaDoMes)
			dataRetorno = dataRetorno.UltimoDiaNoMes();

		return dataRetorno;
	}

	/// <summary>
	/// Days are ignored. For example, 2000/05/20 to 2024/03/10 gives Anos 23 and Meses 10, while
	/// 2000/05/20 to 2024/05/10 gives Anos 24 and Meses 0.
	/// </summary>
	public static AnosIdadeRetorno AnosIdade(DateTime dataInicial, DateTime? dataFinal)
	{
		AnosIdadeRetorno resultado = default;

		// A null dataFinal means today.
		if (!dataFinal.HasValue)
			dataFinal = DateTime.Today;

		int anos = dataFinal.Value.Year - dataInicial.Year;
		int meses = 0;

		if (dataInicial.Month > dataFinal.Value.Month)
		{
			anos--;
			meses = dataFinal.Value.Month + (12 - dataInicial.Month);
		}
		else
		{
			meses = dataFinal.Value.Month - dataInicial.Month;
		}

		resultado.Anos = anos;
		resultado.Meses = meses;

		return resultado;
	}
}
