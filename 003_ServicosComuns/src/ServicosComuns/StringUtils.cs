using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.Numerics;

namespace ServicosComuns;

public static class StringUtils
{
	public static Random NumeroRandomico = new Random();
#if NET
	static StringUtils() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
#endif
	public static string? ToFormatCPF(this string value)
	{
		if (!string.IsNullOrEmpty(value))
		{
			return string.Format("{0:000\\.000\\.000\\-00}", Convert.ToInt64(value));
		}
		return value;
	}

	public static string? ToFormatCEI(this string value)
	{
		if (!string.IsNullOrEmpty(value))
		{
			return string.Format("{0:00\\.000\\.00000\\/00}", Convert.ToInt64(value));
		}
		return value;
	}

	public static string? ToFormatCAEPF(this string value)
	{
		if (!string.IsNullOrEmpty(value))
		{
			return string.Format("{0:000\\.000\\.000\\/000\\-00}", Convert.ToInt64(value));
		}
		return value;
	}

	public static string? ToFormatCNO(this string value)
	{
		if (!string.IsNullOrEmpty(value))
		{
			return string.Format("{0:00\\.000\\.00000\\/00}", Convert.ToInt64(value));
		}
		return value;
	}

	public static string? ToFormatCNPJ(this string value)
	{
		if (!string.IsNullOrEmpty(value))
		{
			return string.Format("{0:00\\.000\\.000\\/0000\\-00}", Convert.ToInt64(value));
		}
		return value;
	}

	public static string? ToFormatCEP(this string value)
	{
		if (!string.IsNullOrEmpty(value))
		{
			return string.Format("{0:00000\\-000}", Convert.ToInt64(value));
		}
		return value;
	}

	public static string? ToFormatPIS(this string value)
	{
		if (!string.IsNullOrEmpty(value))
		{
			return string.Format("{0:000\\.00000\\.00\\-0}", Convert.ToInt64(value));
		}
		return value;
	}

	public static string? ToFormatCBO(this string value)
	{
		if (!string.IsNullOrEmpty(value))
		{
			return string.Format("{0:0000-00}", Convert.ToInt64(value));
		}
		return value;
	}
	public static string SugereCodigoeSocial(string codigo)
	{
		return "Meta" + "." + NumeroRandomico.Next().ToString().PadLeft(8, '0')[..8] + "." + codigo;
	}

	public static string SubistituiUltimaOcorrencia(this string valor, string procurar, string substituir)
	{
		var posicao = valor.LastIndexOf(procurar);
		if (posicao == -1)
			return valor;
		return valor.Remove(posicao, procurar.Length).Insert(posicao, substituir);
	}

	public static string SugereCodigoeSocialEPIEPC(string codigo, int tipoEquipamento)
	{
		return "Meta" + "." + NumeroRandomico.Next().ToString().PadLeft(8, '0')[..8] + "." + tipoEquipamento.ToString() + "." + codigo;
	}

	public static string? SugerirProximoValor(this string value)
	{
		if (value == null)
			return null;

		var quantidade = Regex.Matches(value, @"\D+").Count;

		if (quantidade > 1)
			return null;

		var numero = Regex.Match(value, @"\d+", RegexOptions.RightToLeft).Value;
		string retorno = "";

		if (!string.IsNullOrEmpty(numero) && BigInteger.TryParse(numero, out var x))
		{
			var texto = value.Substring(0, value.LastIndexOf(numero));
			retorno = (x + 1).ToString();

			if (retorno.Length < numero.Length)
				retorno = retorno.PadLeft(numero.Length, '0');

			retorno = texto + retorno + value.Substring(texto.Length + numero.Length);
		}
		else if (value.Length > 0)
		{
			var sb = new StringBuilder(value);
			var ultimo = sb[^1].ToString();
			var regex = new Regex(@"[0-8a-yA-Y]");

			if (regex.Match(ultimo).Success)
				sb[^1]++;
			else
				sb.Append("0");

			retorno = sb.ToString();
		}

		return retorno;
	}

	//Incrementa -> se for 9 ... passa a ser 10, 99 para 100, valores acima tambem
	//Se passar o tamanho do campo, ele tira a letra para o valor nao quebrar
	public static string incrementaString(this string valor, int maxLength)
	{
		var valorSemAcentos = RemoverAcentos(valor);
		var padraoVerificacaoSequencial = @"^[a-zA-Z]+";
		var sequencia = Regex.Match(valorSemAcentos, padraoVerificacaoSequencial).Value;
		var numero = Regex.Replace(valorSemAcentos, padraoVerificacaoSequencial, "");

		if (string.IsNullOrEmpty(numero)) { numero = "0"; }

		var n = Convert.ToInt64(numero);

		var tamanhoAntes = numero.Length;
		tamanhoAntes = ((n + 1) / Math.Pow(10, tamanhoAntes)) == 1 ? tamanhoAntes + 1 : tamanhoAntes;

		var size = sequencia.Length + tamanhoAntes - maxLength;

		if (sequencia.Length > 0 && size > 0)
		{
			sequencia = sequencia.Remove(Math.Max(0, sequencia.Length - size));
		}

		return sequencia + (n + 1).ToString("D" + tamanhoAntes);
	}

	public static string RemoverAcentos(this string texto)
	{
		if (string.IsNullOrEmpty(texto))
			return string.Empty;

		byte[] bytes = Encoding.GetEncoding("iso-8859-8").GetBytes(texto);
		return Encoding.UTF8.GetString(bytes);
	}

	public static string? RemoveCaracteresNaoNumericos(string? fonte)
	{
		if (fonte == null) return null;

		return Regex.Replace(fonte, @"[^0-9]", "");
	}

	public static string RemoverCaracteresEspeciais(this string texto, string[]? caracteresEspeciais = null)
	{
		var caracteresNaoPermitidos = caracteresEspeciais ?? [@"\.", @".", @",", @"-", @":", @"\(", @"\)", @"(", @")", @"ª", @"\|", @"|", @"\\", @"\", @"°", @"\/", @"/", @"_", @"<", @">", "=", @"*", @"º", @"ç", @"Ç"];

		for (var caractereNaoPermitidoIndex = 0; caractereNaoPermitidoIndex < caracteresNaoPermitidos.Length; caractereNaoPermitidoIndex++)
		{
			if (caracteresNaoPermitidos[caractereNaoPermitidoIndex] == "ç" || caracteresNaoPermitidos[caractereNaoPermitidoIndex] == "Ç")
			{
				texto = texto.Replace("ç", "c").Replace("Ç", "C");
			}
			else
			{
				texto = texto.Replace(caracteresNaoPermitidos[caractereNaoPermitidoIndex], "");
			}
		}
		return texto;
	}

	public static string RemoverEspacamentosExtras(string texto)
	{
		if (string.IsNullOrEmpty(texto))
			return string.Empty;

		return Regex.Replace(texto, @"\s+", " ").Trim();
	}

	public static string FormatarEmNegrito(this string texto)
	{
		return "<span style=\"font-weight: bold;\">" + texto + "</span>";
	}

	public static string FormatarLista(params string[] items)
	{
		var stringBuilder = new StringBuilder();
		stringBuilder.Append("<ul>");
		foreach (var item in items)
		{
			stringBuilder.Append($"<li>{item}</li>");
		}
		stringBuilder.Append("</ul>");

		return stringBuilder.ToString();
	}

	public static string? ObterSomenteNumeros(this string codigo)
	{
		if (string.IsNullOrEmpty(codigo)) { return null; }
		var campo = string.Empty;

		for (var i = 0; i < codigo.Length; ++i)
		{
			if (char.IsDigit(codigo[i]))
			{
				campo += codigo[i];
			}
		}

		return campo;
	}

	public class ComparadorDeInteiro : IComparer<string>
	{
		public int Compare(string? x, string? y)
		{
			var s1 = Regex.Match(x, @"\d+").Value;
			var s2 = Regex.Match(y, @"\d+").Value;

			if (int.TryParse(s1, out var num1) && int.TryParse(s2, out var num2))
			{
				if (num1 == num2)
					return 0;

				return num1 <= num2 ? -1 : 1;
			}

			return string.Compare(x, y, true);
		}
	}
}
