using System;
using System.Collections.Generic;

namespace ServicosComuns
{
    public static class DataHoraUtils
    {
        public const char SeparadorDeHorario = ':';

        public static decimal Subtrair(this DateTime maior, DateTime menor)
        {
            // Hours as a decimal rounded to 4 places. 1h30m gives 1.5. The result is negative when
            // menor is later.
            return Convert.ToDecimal(Math.Round(maior.Subtract(menor).TotalHours, 4));
        }

        /// <summary>
        /// Worked number: 60 day minutes give 60 * 60 / 52.5 = 68.57, which rounds to 69. An exact
        /// .5 rounds away from zero. minutosDia * 60 is int arithmetic, so it overflows above about
        /// 35.7 million.
        /// </summary>
        public static int TransformarMinutosDiaEmMinutosNoite(int minutosDia)
        {
            // calcula as horas dedicadas a uma hora trabalhada à noite, arredonda para inteiro
            // e transforma tudo novamente em minutos
            return (int)Math.Round((minutosDia * 60) / 52.5, MidpointRounding.AwayFromZero);
        }

        public static int ObterMinutos(this string horas)
        {
            int retorno = 0;
            // Calling this on null throws. Text without a separator, or with more than one, gives
            // 0. Unparsable parts count as 0. "1:30" gives 90.
            if (!horas.Contains(SeparadorDeHorario))
                return retorno;
            string[] umaHora = horas.Split(SeparadorDeHorario);
            if (umaHora.Length != 2)
                return retorno;
            int.TryParse(umaHora[0], out retorno);
            int minutos = 0;
            int.TryParse(umaHora[1], out minutos);
            return (retorno * 60) + minutos;
        }

        public static int ConverterHoraParaQuantidadeDeMinutos(this string hora)
        {
            if (!string.IsNullOrEmpty(hora))
            {
                // Unlike ObterMinutos, this accepts a bare hour and ignores parts after the
                // second. "2" gives 120 and "1:30:45" gives 90.
                var split = hora.Split(SeparadorDeHorario);
                // Horas
                int.TryParse(split[0], out int horas);
                // Minutos
                int.TryParse(split.Length > 1 ? split[1] : null, out int minutos);
                return (horas * 60) + minutos;
            }
            return 0;
        }

        public static decimal ParaHoraCentesimal(this string horaSexagesimal)
        {
            SepararHorasMinutos(horaSexagesimal, out int horas, out decimal minutos);
            // Minutes are not capped at 59. "1:15" gives 1.25 and "1:90" gives 2.5.
            return horas + (minutos / 60);
        }

        public static string ParaHoraSexagesimal(this DateTime? dataHora)
        {
            return dataHora.HasValue ? dataHora.Value.ParaHoraSexagesimal() : string.Empty;
        }

        public static string ParaHoraSexagesimal(this DateTime dataHora)
        {
            return dataHora.Hour.ToString("00") + SeparadorDeHorario + dataHora.Minute.ToString("00");
        }

        public static void SepararHorasMinutos(this string hora, out int horas, out decimal minutos)
        {
            horas = 0;
            minutos = 0;

            if (!string.IsNullOrEmpty(hora))
            {
                var split = hora.Split(SeparadorDeHorario);
                // Horas
                int.TryParse(split[0], out horas);
                // Minutos
                decimal.TryParse(split.Length > 1 ? split[1] : null, out minutos);
            }
        }

        public static void SepararHorasMinutos(this string hora, out byte horas, out decimal minutos)
        {
            horas = 0;
            minutos = 0;

            if (!string.IsNullOrEmpty(hora))
            {
                var split = hora.Split(SeparadorDeHorario);
                // Horas
                byte.TryParse(split[0], out horas);
                // Minutos
                decimal.TryParse(split.Length > 1 ? split[1] : null, out minutos);
            }
        }

        public static DateTime CriarDataHora(this string horaSexagesimal, DateTime data)
        {
            SepararHorasMinutos(horaSexagesimal, out int horas, out decimal minutos);

            // Convert.ToInt16 rounds fractional minutes to the nearest value, with a tie going to
            // even. The constructor throws ArgumentOutOfRangeException unless hours are 0–23 and
            // minutes are 0–59.
            return new DateTime(data.Year, data.Month, data.Day, horas, Convert.ToInt16(minutos), 0);
        }

        public static DateTime PrimeiroDia(this DateTime dataHora)
        {
            return new DateTime(dataHora.Year, dataHora.Month, 1);
        }

        public static DateTime UltimoDia(this DateTime dataHora)
        {
            // Seconds stop at 59 with zero milliseconds, so a value later within that last second
            // compares greater.
            return new DateTime(dataHora.Year, dataHora.Month, DateTime.DaysInMonth(dataHora.Year, dataHora.Month), 23, 59, 59);
        }

        public static bool MesEAnoIguais(this DateTime? dataHora, DateTime outraDataHora)
        {
            // A null date gives false.
            return dataHora.HasValue && MesEAnoIguais(dataHora.Value, outraDataHora);
        }

        public static bool MesEAnoMenor(this DateTime dataHora, DateTime outraDataHora)
        {
            return new DateTime(dataHora.Year, dataHora.Month, 1) < new DateTime(outraDataHora.Year, outraDataHora.Month, 1);
        }

        public static bool MesEAnoMenorOuIgual(this DateTime dataHora, DateTime outraDataHora)
        {
            return new DateTime(dataHora.Year, dataHora.Month, 1) <= new DateTime(outraDataHora.Year, outraDataHora.Month, 1);
        }

        public static bool MesOuAnoDiferentes(this DateTime? dataHora, DateTime outraDataHora)
        {
            // A null date gives false.
            return dataHora.HasValue && MesOuAnoDiferentes(dataHora.Value, outraDataHora);
        }

        public static bool MesEAnoDiferentes(this DateTime dataHora, DateTime outraDataHora)
        {
            // True only when month and year both differ. January of one year against January of
            // the next gives false.
            return dataHora.Month != outraDataHora.Month
                && !(dataHora.Year == outraDataHora.Year);
        }

        public static bool MesEAnoIguais(this DateTime dataHora, DateTime outraDataHora)
        {
            return dataHora.Month == outraDataHora.Month
                && dataHora.Year == outraDataHora.Year;
        }

        public static bool MesOuAnoDiferentes(this DateTime dataHora, DateTime outraDataHora)
        {
            return dataHora.Month != outraDataHora.Month
                || !(dataHora.Year == outraDataHora.Year);
        }

        public static DateTime InicioDoDia(this DateTime data)
        {
            // Round-trips through the current culture's short date string, so the result has
            // Unspecified kind and depends on that culture parsing its own format.
            return DateTime.Parse(data.ToShortDateString().Trim() + " 00:00:00");
        }

        public static DateTime FimDoDia(this DateTime data)
        {
            return DateTime.Parse(data.ToShortDateString().Trim() + " 23:59:59");
        }
        /// <summary>
        /// Utilizar para gerar um novo DATETIME a partir de dos existentes, pegando somente a parte que interessa de cada um
        /// </summary>
        /// <param name="dataBase">Data que irá conter o resultado</param>
        /// <param name="timeBase">Hora que será aplicada na data de resultado</param>
        /// <returns>DATETIME calculado com sucesso</returns>
        public static DateTime NovoHHMMSS(this DateTime dataBase, DateTime timeBase)
        {
            return new DateTime(dataBase.Year, dataBase.Month, dataBase.Day, timeBase.Hour, timeBase.Minute, timeBase.Second);
        }

        /// <summary>
        /// Verifica quantos anos há entre duas datas. An Algorithm for Calculating the number of Years between 2 Dates.
        /// Obs: Este método não vai trazer a diferença correta se estiver acima de ano bissexto
        /// </summary>
        public static int Anos(this DateTime inicio, DateTime final)
        {
            // One is subtracted while the end's month and day fall before the start's. March 15 to
            // March 14 of the next year gives 0.
            return final.Year - inicio.Year - (inicio.Month > final.Month || (inicio.Month == final.Month && inicio.Day > final.Day) ? 1 : 0);
        }

        /// <summary>
        /// Recebe a Data de referência e a Data a ser comparada retorna a idade em anos.
        /// </summary>
        public static int Idade(this DateTime DataDeNascimento, DateTime DataDeReferencia)
        {
            var idadeCalculada = DataDeReferencia.Year - DataDeNascimento.Year;

            if (idadeCalculada > 0)
                idadeCalculada -= Convert.ToInt32((DataDeReferencia.Date < DataDeNascimento.Date.AddYears(idadeCalculada)));
            else
                idadeCalculada = 0;

            return idadeCalculada;
        }

        /// <summary>
        /// Recebe duas datas e retorna a idade em anos contada por mês (o dia do mês não conta).
        /// </summary>
        public static int IdadeMensal(this DateTime DataDeNascimento, DateTime DataDeReferencia)
        {
            // Both dates move to day 1, so only month and year count. Born on day 31 of May, with
            // a reference of May 1 ten years later, the result is 10.
            DataDeNascimento = DataDeNascimento.PrimeiroDia().InicioDoDia();
            DataDeReferencia = DataDeReferencia.PrimeiroDia().InicioDoDia();

            return Idade(DataDeNascimento, DataDeReferencia);
        }

        public static decimal DiasEntre(DateTime DataDeInicio, DateTime DataDeTermino)
        {
            // Inclusive and independent of order. Equal dates give 1, and 12 hours apart gives
            // 1.5.
            return Convert.ToDecimal((DataDeInicio <= DataDeTermino) ? (DataDeTermino - DataDeInicio).TotalDays + 1 : (DataDeInicio - DataDeTermino).TotalDays + 1);
        }

        /// <summary>
        /// Retorna a idade exata de acordo com a data de referência.
        /// </summary>
        public static double IdadeExata(this DateTime DataDeNascimento, DateTime DataDeReferencia)
        {
            int iYears = DataDeReferencia.Year - DataDeNascimento.Year;
            DateTime dtMark = DataDeNascimento.AddYears(iYears);
            if (dtMark > DataDeReferencia)
            {
                dtMark = dtMark.AddYears(-1);
                --iYears;
            }

            // The fraction is whole days since the last birthday divided by the length of that
            // birthday year (365 or 366). 182 days into a 365-day year adds 0.4986.
            double iDays = (dtMark.AddYears(1) - dtMark).Days;
            double resto = (DataDeReferencia - dtMark).Days / iDays;

            return iYears + resto;
        }

        /// <summary>
        /// Verifica quantos meses existem entre duas datas.
        /// </summary>
        public static int MesesEntre(this DateTime PrimeiraData, DateTime SegundaData)
        {
            // Calendar months, ignoring the day. Jan 31 to Feb 1 gives 1. The result is negative
            // when SegundaData is earlier.
            return (SegundaData.Year - PrimeiraData.Year) * 12 + SegundaData.Month - PrimeiraData.Month;
        }

        public static string MinutosParaHoraMinutos(int minutos)
        {
            int horas = minutos / 60;
            int minutosRestantes = minutos - (horas * 60);
            // 125 gives "02:05". Hours above 99 keep all digits, so 1500 gives "25:00".
            return string.Format("{0:D2}", horas) + SeparadorDeHorario + string.Format("{0:D2}", minutosRestantes);
        }

        public static int ConverterHorasMinutosEmMinutos(this string hora)
        {
            if (!string.IsNullOrEmpty(hora))
            {
                var split = hora.Split(SeparadorDeHorario);
                var quantMinutos = 0;
                var horaToMinutos = 0;
                var quantHoras = 0;

                // Minutes are read only when there are exactly two parts. "1:30:00" gives 60, not
                // 90.
                if (split.Length != 2)
                {
                    // Horas
                    int.TryParse(split[0], out quantHoras);
                    horaToMinutos = (quantHoras * 60);
                }
                else
                {
                    // Horas
                    int.TryParse(split[0], out quantHoras);
                    horaToMinutos = (quantHoras * 60);

                    // Minutos
                    int.TryParse(split[1], out quantMinutos);
                }

                return horaToMinutos + quantMinutos;
            }
            return 0;
        }

        public static (int Idade, string Descricao) ObterIdadeComDescricao(this DateTime? dataNascimentoOriginal)
        {
            if (dataNascimentoOriginal != null)
            {
                // The result depends on the current clock. Within the same year, months and days
                // are plain differences with no day adjustment.
                var dataAtual = DateTime.Now;
                var dataNascimento = dataNascimentoOriginal.GetValueOrDefault();
                int idade = dataAtual.Year - dataNascimento.Year;
                if (idade == 0)
                {
                    //Caso o ano seja o mesmo calcula quantos meses tem de vida.
                    idade = dataAtual.Month - dataNascimento.Month;

                    //Caso o mês seja o mesmo calcula quantos dias tem de vida.
                    if (idade == 0)
                    {
                        idade = dataAtual.Day - dataNascimento.Day;

                        return (Idade: idade, Descricao: "Dias");
                    }

                    return (Idade: idade, Descricao: "Meses");
                }
                else if ((dataAtual.Month < dataNascimento.Month) || (dataAtual.Month == dataNascimento.Month && dataAtual.Day < dataNascimento.Day))
                {
                    //Caso a idade esteja batendo aniversario no ano atual,
                    //mas o mes atual é menor que o mes de nascimento decrementa a idade.
                    idade--;

                    //Caso ainda não tenha um ano de vida (nasceu no ano anterior) calcula quantos meses tem de vida.
                    if (idade == 0)
                        return (Idade: dataNascimento.MesesEntre(dataAtual), Descricao: "Meses");
                    return (Idade: idade, Descricao: "Anos");
                }

                return (Idade: idade, Descricao: "Anos");
            }

            // A null birth date gives 0 with an empty description.
            return (Idade: 0, Descricao: "");

        }
    }


}
