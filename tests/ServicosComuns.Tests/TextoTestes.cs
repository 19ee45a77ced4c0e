/*
 * Checks StringUtils and the string extensions with fixed inputs. These cover document masks,
 * accent and symbol removal, digit and whitespace filters, small HTML builders, suggested codes,
 * incremented codes, and a comparer that orders by the embedded number. Each theory row pairs an
 * input with the exact result expected, including null results.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ServicosComuns;
using Xunit;

namespace ServicosComuns.Tests
{
    /// <summary>Formatação e limpeza de textos, sugestão e incremento de códigos.</summary>
    public class TextoTestes
    {
        [Fact]
        public void FormataCpfComAMascara()
        {
            Assert.Equal("123.456.789-09", "12345678909".ToFormatCPF());
        }

        [Fact]
        public void AsMascarasFormatamOsDocumentosEDeixamVazioComoEsta()
        {
            // CEI and CNO use the same mask.
            Assert.Equal("12.345.67890/12", "123456789012".ToFormatCEI());
            Assert.Equal("123.456.789/012-34", "12345678901234".ToFormatCAEPF());
            Assert.Equal("12.345.67890/12", "123456789012".ToFormatCNO());
            Assert.Equal("12.345.678/0001-90", "12345678000190".ToFormatCNPJ());
            Assert.Equal("01310-100", "01310100".ToFormatCEP());
            Assert.Equal("123.45678.90-1", "12345678901".ToFormatPIS());
            Assert.Equal("2124-05", "212405".ToFormatCBO());
            // Empty input stays empty, and null stays null.
            Assert.Equal("", "".ToFormatCNPJ());
            Assert.Null(((string)null).ToFormatCPF());
        }

        [Fact]
        public void RemoverAcentosTrocaAsLetrasAcentuadas()
        {
            // Ç becomes C and é becomes e; null gives an empty string.
            Assert.Equal("acao Ce", "ação Çé".RemoverAcentos());
            Assert.Equal("", ((string)null).RemoverAcentos());
        }

        [Fact]
        public void LimpaCaracteresNumerosEEspacos()
        {
            Assert.Equal("11987654321", StringUtils.RemoveCaracteresNaoNumericos("(11) 9.8765-4321"));
            // Null stays null here, while RemoverEspacamentosExtras below turns null into an empty
            // string.
            Assert.Null(StringUtils.RemoveCaracteresNaoNumericos(null));
            Assert.Equal("123", "ab12c3".ObterSomenteNumeros());
            // An empty input gives null, not an empty string.
            Assert.Null("".ObterSomenteNumeros());
            // Runs of spaces and tabs collapse into one space, and the ends are trimmed.
            Assert.Equal("a b c", StringUtils.RemoverEspacamentosExtras("  a   b \t c "));
            Assert.Equal("", StringUtils.RemoverEspacamentosExtras(null));
        }

        [Fact]
        public void RemoverCaracteresEspeciaisPelaListaPadraoOuPelaDada()
        {
            // The default list drops the comma, hyphen, parentheses, dot and slash but keeps
            // spaces, which is why two spaces are left where " - (" was; ç becomes c.
            Assert.Equal("Rua Sao Joao 123  Apto 45 ca", "Rua Sao Joao, 123 - (Apto. 4/5) ça".RemoverCaracteresEspeciais());
            Assert.Equal("abc", @"a|b\c".RemoverCaracteresEspeciais());
            // With an explicit list only the hyphen is removed, so the dot, the slash and ç stay.
            Assert.Equal("a.b/c ç", "a.b-/c ç".RemoverCaracteresEspeciais(new[] { "-" }));
            // Listing ç turns it into c rather than dropping it, and the hyphen stays.
            Assert.Equal("a.b-/c c", "a.b-/c ç".RemoverCaracteresEspeciais(new[] { "ç" }));
        }

        [Fact]
        public void FormataHtmlESubstituiAUltimaOcorrencia()
        {
            Assert.Equal("<span style=\"font-weight: bold;\">x</span>", "x".FormatarEmNegrito());
            Assert.Equal("<ul><li>a</li><li>b</li></ul>", StringUtils.FormatarLista("a", "b"));
            // Only the last "/" is replaced; text that does not contain the search string comes
            // back unchanged.
            Assert.Equal("a/b/c", "a/b/c/".SubistituiUltimaOcorrencia("/", ""));
            Assert.Equal("a-b", "a-b".SubistituiUltimaOcorrencia("/", ""));
        }

        [Fact]
        public void SugereCodigoeSocialNoFormato()
        {
            // The expected form is "Meta.", eight digits, a dot and the given text; the EPI/EPC
            // form puts the number before the text.
            Assert.Matches(new Regex(@"^Meta\.\d{8}\.ABC$"), StringUtils.SugereCodigoeSocial("ABC"));
            Assert.Matches(new Regex(@"^Meta\.\d{8}\.2\.ABC$"), StringUtils.SugereCodigoeSocialEPIEPC("ABC", 2));
        }

        /// <summary>
        /// ABC009 carries inside the digit suffix and keeps its width. 12CD raises its leading
        /// number and keeps the letters. abc moves its last letter up. az gets a 0 appended. A1B2
        /// and null give null.
        /// </summary>
        [Theory]
        [InlineData("ABC009", "ABC010")]
        [InlineData("099", "100")]
        [InlineData("12CD", "13CD")]
        [InlineData("2024-001", "2024-002")]
        [InlineData("abc", "abd")]
        [InlineData("az", "az0")]
        [InlineData("A1B2", null)]
        [InlineData(null, null)]
        public void SugerirProximoValor(string valor, string esperado)
        {
            Assert.Equal(esperado, valor.SugerirProximoValor());
        }

        /// <summary>
        /// The result may grow up to the maximum length: with 4, ABC9 would become ABC10, so a
        /// letter is dropped to give AB10.
        /// </summary>
        [Theory]
        [InlineData("A9", 5, "A10")]
        [InlineData("AB1", 5, "AB2")]
        [InlineData("ABC1", 4, "ABC2")]
        [InlineData("ABC9", 4, "AB10")]
        public void IncrementaStringComTransporteSemPassarDoTamanho(string valor, int tamanhoMaximo, string esperado)
        {
            Assert.Equal(esperado, valor.incrementaString(tamanhoMaximo));
        }

        [Fact]
        public void ComparadorDeInteiroOrdenaPeloNumero()
        {
            var lista = new List<string> { "item10", "item9", "Item100" };
            // Sorting is by the number inside each string, so 9 comes before 10, which comes
            // before 100, whatever the letters and their case.
            lista.Sort(new StringUtils.ComparadorDeInteiro());

            Assert.Equal(new[] { "item9", "item10", "Item100" }, lista);
            // Strings with equal numbers compare as equal even though their letters differ.
            Assert.Equal(0, new StringUtils.ComparadorDeInteiro().Compare("a5", "b5"));
            // Without digits, the strings are compared as text ignoring case, so abc comes before
            // ABD.
            Assert.True(new StringUtils.ComparadorDeInteiro().Compare("abc", "ABD") < 0);
        }
    }
}
