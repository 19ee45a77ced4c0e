/*
 * Checks the round trip of the reversible string encryption: the output differs from the input and
 * is valid Base64, and decryption restores the original, including accented characters. Input that
 * was not produced by the encryption throws, while null or empty passes through both directions
 * unchanged.
 */
using System;
using GALROTEC.Framework.Configuracao;
using Xunit;

namespace GALROTEC.Framework.Configuracao.Tests
{
    public class ServicoDeCriptografiaTestes
    {
        private readonly ServicoDeCriptografia _servico = new ServicoDeCriptografia();

        [Fact]
        public void TextoCriptografadoVoltaAoOriginal()
        {
            string criptografado = _servico.GerarCriptografiaSimples("Senha do banco: ação");

            Assert.NotEqual("Senha do banco: ação", criptografado);
            // Decoding and re-encoding gives back the same text only if the output is canonical
            // Base64.
            Assert.Equal(criptografado, Convert.ToBase64String(Convert.FromBase64String(criptografado)));
            Assert.Equal("Senha do banco: ação", _servico.DescriptografarCriptografiaSimples(criptografado));
        }

        [Theory]
        [InlineData("{\"Dominio\":\"cliente\"}")]
        [InlineData("dGV4dG8gcXVhbHF1ZXIgZGUgMzIgYnl0ZXMgISEhISE=")]
        public void DescriptografarTextoQueNaoESaidaDaCriptografiaLancaExcecao(string texto)
        {
            // Both a JSON string and well-formed Base64 not produced by GerarCriptografiaSimples
            // must fail, so having the right format alone is not enough.
            Assert.ThrowsAny<Exception>(() => _servico.DescriptografarCriptografiaSimples(texto));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void NuloOuVazioVoltaComoEsta(string texto)
        {
            Assert.Equal(texto, _servico.GerarCriptografiaSimples(texto));
            Assert.Equal(texto, _servico.DescriptografarCriptografiaSimples(texto));
        }
    }
}
