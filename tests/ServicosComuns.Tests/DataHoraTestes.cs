/*
 * Checks the hour and date extension methods against values worked out by hand. These cover
 * conversions between "hh:mm" text, minutes and decimal hours, ages and intervals, month
 * boundaries and month comparisons, and decimal rounding.
 */
using System;
using ServicosComuns;
using ServicosComuns.Utils;
using Xunit;

namespace ServicosComuns.Tests
{
    /// <summary>Horas e datas.</summary>
    public class DataHoraTestes
    {
        [Fact]
        public void ConverteHorasEMinutos()
        {
            // One hour and thirty minutes: 60 + 30 = 90.
            Assert.Equal(90, "01:30".ObterMinutos());
            // Without the colon the text is not read as hours, and the result is 0.
            Assert.Equal(0, "0130".ObterMinutos());
            Assert.Equal(135, "02:15".ConverterHoraParaQuantidadeDeMinutos());
            // 90 minutes divided by 60 gives 1.5 decimal hours.
            Assert.Equal(1.5m, "01:30".ParaHoraCentesimal());
            // A bare number counts as whole hours: 8 × 60 = 480.
            Assert.Equal(480, "8".ConverterHoraParaQuantidadeDeMinutos());
            Assert.Equal(8m, "8".ParaHoraCentesimal());
            Assert.Equal("08:05", new DateTime(2020, 1, 1, 8, 5, 0).ParaHoraSexagesimal());
            // A null date gives an empty string rather than throwing.
            Assert.Equal("", ((DateTime?)null).ParaHoraSexagesimal());
            Assert.Equal("02:15", DataHoraUtils.MinutosParaHoraMinutos(135));
            Assert.Equal(120, "2".ConverterHorasMinutosEmMinutos());
            Assert.Equal(90, "1:30".ConverterHorasMinutosEmMinutos());
            Assert.Equal(69, DataHoraUtils.TransformarMinutosDiaEmMinutosNoite(60));
            Assert.Equal(new DateTime(2020, 5, 3, 7, 45, 0), "07:45".CriarDataHora(new DateTime(2020, 5, 3)));
            // 10:30 minus 9:00 is one and a half hours, returned as decimal hours.
            Assert.Equal(1.5m, new DateTime(2020, 1, 1, 10, 30, 0).Subtrair(new DateTime(2020, 1, 1, 9, 0, 0)));
        }

        [Fact]
        public void CalculaIdadesEIntervalos()
        {
            var nascimento = new DateTime(2000, 5, 10);
            // One day before the thirteenth birthday the age is still 12.
            Assert.Equal(12, nascimento.Idade(new DateTime(2013, 5, 9)));
            Assert.Equal(13, nascimento.Idade(new DateTime(2013, 5, 10)));
            // A reference earlier than the birth gives 0, not a negative age.
            Assert.Equal(0, nascimento.Idade(new DateTime(1999, 1, 1)));
            // IdadeMensal already gives 13 on the first of the birth month, so it ignores the day,
            // while Idade gave 12 on the day before the birthday.
            Assert.Equal(13, nascimento.IdadeMensal(new DateTime(2013, 5, 1)));
            Assert.Equal(12, nascimento.Anos(new DateTime(2013, 3, 1)));
            Assert.Equal(12, nascimento.Anos(new DateTime(2013, 5, 9)));
            // The later date comes first, and 10 is expected for dates nine days apart.
            Assert.Equal(10m, DataHoraUtils.DiasEntre(new DateTime(2020, 1, 10), new DateTime(2020, 1, 1)));
            // Counts months only: November to January of two years later is 12 + 2 = 14.
            Assert.Equal(14, new DateTime(2019, 11, 30).MesesEntre(new DateTime(2021, 1, 1)));
            // Twelve and a half years, compared to two decimal places.
            Assert.Equal(12.5, new DateTime(2000, 1, 1).IdadeExata(new DateTime(2012, 7, 2)), 2);

            // Nascido no fim do ano passado, com menos de um ano: idade em meses, como a de quem nasceu neste ano.
            var hoje = DateTime.Now;
            // The expected value is the current month number in months. For example, in March a
            // birth on the last day of last year is 3 months old. On the last day of the year it
            // is instead exactly one year.
            Assert.Equal(hoje.Month == 12 && hoje.Day == 31 ? (1, "Anos") : (hoje.Month, "Meses"), ((DateTime?)new DateTime(hoje.Year - 1, 12, 31)).ObterIdadeComDescricao());
        }

        [Fact]
        public void PrimeiroEUltimoDiaEComparacoesDeMes()
        {
            var data = new DateTime(2013, 10, 20, 15, 0, 0);
            Assert.Equal(new DateTime(2013, 10, 1), data.PrimeiroDia());
            // The last day ends at 23:59:59, not at the next midnight.
            Assert.Equal(new DateTime(2013, 10, 31, 23, 59, 59), data.UltimoDia());
            Assert.Equal(new DateTime(2013, 10, 20), data.InicioDoDia());
            Assert.Equal(new DateTime(2013, 10, 20, 23, 59, 59), data.FimDoDia());
            // Keeps the date and takes only the time of day from the argument.
            Assert.Equal(new DateTime(2013, 10, 20, 8, 1, 2), data.NovoHHMMSS(new DateTime(2000, 1, 1, 8, 1, 2)));
            Assert.True(((DateTime?)data).MesEAnoIguais(new DateTime(2013, 10, 1)));
            Assert.True(((DateTime?)data).MesOuAnoDiferentes(new DateTime(2014, 10, 1)));
            // Only month and year are compared: October is not after October, so the result is
            // true.
            Assert.True(data.MesEAnoMenorOuIgual(new DateTime(2013, 10, 1)));
            // October is after September, so the result is false.
            Assert.False(data.MesEAnoMenorOuIgual(new DateTime(2013, 9, 30)));
            Assert.True(new DateTime(2013, 12, 1).MesEAnoMenor(new DateTime(2014, 1, 1)));
            // The strict form returns false when the month is the same.
            Assert.False(data.MesEAnoMenor(new DateTime(2013, 10, 1)));
        }

        [Fact]
        public void DataDiasUtilsSegueOsExemplosDosComentarios()
        {
            DateTime? data = new DateTime(2013, 10, 20);
            Assert.Equal(new DateTime(2013, 10, 1), data.PrimeiroDiaDoMes());
            Assert.Equal(new DateTime(2013, 10, 31), data.UltimoDiaNoMes());
            Assert.Equal(2, DataDiasUtils.DiferencaDeDatasEmMeses(new DateTime(2013, 10, 20), new DateTime(2013, 12, 1)));
            // 11 days left in October, plus 30 in November, plus 1 to reach the first of December,
            // is 42.
            Assert.Equal(42, DataDiasUtils.DiferencaDeDatasEmDias(new DateTime(2013, 10, 20), new DateTime(2013, 12, 1)));
            Assert.Equal("outubro", data.RetornaMesPorExtenso());
            Assert.Equal("", ((DateTime?)null).RetornaMesPorExtenso());
            Assert.True(DataDiasUtils.MesmoMesAno(data, new DateTime(2013, 10, 2)));
            Assert.False(DataDiasUtils.MesmoMesAno(data, null));
            // 61 days make 2 whole months.
            Assert.Equal(2, DataDiasUtils.TransformaDiasEmMeses(61));
            // With true, January 31 plus one month is clamped to February 28, since 2013 is not a
            // leap year.
            Assert.Equal(new DateTime(2013, 2, 28), DataDiasUtils.AdicionaMeses(new DateTime(2013, 1, 31), 1, true));
            Assert.Null(DataDiasUtils.AdicionaMeses(null, 1));

            var idade = DataDiasUtils.AnosIdade(new DateTime(2000, 5, 10), new DateTime(2013, 3, 1));
            // From May to March twelve years later is 12 years and 10 months.
            Assert.Equal(12, idade.Anos);
            Assert.Equal(10, idade.Meses);
        }

        [Fact]
        public void ArredondaDecimal()
        {
            // 2.3456 to two places rounds up to 2.35.
            Assert.Equal(2.35m, 2.3456m.Arredondar(2));
        }
    }
}
