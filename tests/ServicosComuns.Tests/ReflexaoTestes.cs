/*
 * Tests the reflection helpers in ObjectUtils and related extensions, MemoryCalculator's size
 * estimate, and the messages from LoggerDeExcecoesHttp. Pessoa carries the attributes the tests
 * read, and it nests itself through Dependentes for path lookup, cloning and size. Caixa has two
 * untyped fields, so one reference can be shared between them. Etiqueta is a record whose hash
 * changes with its content. ErroHttp gets a real WebException that carries an HTTP response by
 * answering one request from a local TCP listener.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ServicosComuns;
using ServicosComuns.Logger;
using ServicosComuns.Utils;
using Xunit;

namespace ServicosComuns.Tests
{
    /// <summary>Reflexão, MemoryCalculator e LoggerDeExcecoesHttp.</summary>
    public class ReflexaoTestes
    {
        /// <summary>
        /// Clonar accepts this type, while Caixa, which lacks the attribute, makes Clonar throw
        /// ArgumentException.
        /// </summary>
        [Serializable]
        public class Pessoa
        {
            [StringLength(50)]
            [Description("Nome completo")]
            public string Nome { get; set; }

            [DisplayFormat(DataFormatString = "{0:MM/yyyy}")]
            public DateTime Admissao { get; set; }

            /// <summary>
            /// Starts as an empty list so that the collection initializers in the tests can add to
            /// it.
            /// </summary>
            public List<Pessoa> Dependentes { get; set; } = new List<Pessoa>();
        }

        public class Caixa
        {
            public object A;
            public object B;
        }

        public record Etiqueta
        {
            public string Nome { get; set; }
        }

        [Fact]
        public void BuscaInfoPropriedadePorCaminhoComIndice()
        {
            var pessoa = new Pessoa { Nome = "Ana", Dependentes = { new Pessoa { Nome = "Bia" }, new Pessoa { Nome = "Caio" } } };

            // Dots separate the steps and [1] picks the second dependent, so the path resolves to
            // Caio's Nome.
            var info = pessoa.BuscaInfoPropriedade("Dependentes[1].Nome");

            Assert.Equal("Nome", info.Propriedade.Name);
            Assert.Equal("Caio", info.ValorPropriedade);
            // An index past the end gives a null value.
            Assert.Null(pessoa.BuscaInfoPropriedade("Dependentes[2].Nome").ValorPropriedade);
            // An unknown name, whether it comes first or is followed by more steps, gives no
            // property.
            Assert.Null(pessoa.BuscaInfoPropriedade("Inexistente").Propriedade);
            Assert.Null(pessoa.BuscaInfoPropriedade("Inexistente.Nome").Propriedade);
        }

        [Fact]
        public void LeAtributosDasPropriedades()
        {
            Assert.Equal(50, ObjectUtils.RetornaStringLength(typeof(Pessoa), "Nome"));
            // A property without StringLength gives 0.
            Assert.Equal(0, ObjectUtils.RetornaStringLength(typeof(Pessoa), "Admissao"));
            Assert.Equal("{0:MM/yyyy}", ObjectUtils.RetornaDisplayFormat(typeof(Pessoa), "Admissao"));
            // A property without DisplayFormat gets the day/month/year format by default, while an
            // unknown name gives null.
            Assert.Equal("{0:dd/MM/yyyy}", ObjectUtils.RetornaDisplayFormat(typeof(Pessoa), "Nome"));
            Assert.Null(ObjectUtils.RetornaDisplayFormat(typeof(Pessoa), "Inexistente"));
            Assert.Equal("Nome completo", new ValidationContext(new Pessoa()) { MemberName = "Nome" }.GetDescricaoCampo());
            // Without Description, the member name is used as the description.
            Assert.Equal("Admissao", new ValidationContext(new Pessoa()) { MemberName = "Admissao" }.GetDescricaoCampo());
        }

        [Fact]
        public void ReconheceDatasClonaEConverte()
        {
            Assert.True(ObjectUtils.IsDateTime("31/12/2020"));
            Assert.True(ObjectUtils.IsDateTime("12-2020"));
            // Day/month/year and month-year text is accepted, but year-first text is not.
            Assert.False(ObjectUtils.IsDateTime("2020-12-31"));

            var pessoa = new Pessoa { Nome = "Ana", Dependentes = { new Pessoa { Nome = "Bia" } } };
            var clone = pessoa.Clonar();
            Assert.NotSame(pessoa, clone);
            // The copy carries the dependents' values.
            Assert.Equal("Bia", clone.Dependentes[0].Nome);
            Assert.Throws<ArgumentException>(() => new Caixa().Clonar());

            Assert.True(((object)"texto").TryCast(out string texto));
            Assert.Equal("texto", texto);
            // A boxed int is not a string, so the cast is refused.
            Assert.False(((object)1).TryCast(out string _));
        }

        [Fact]
        public void MemoryCalculatorContaUmaVezAReferenciaCompartilhada()
        {
            var compartilhado = new Pessoa { Nome = "Ana" };

            long umaVez = MemoryCalculator.Estimar(new Caixa { A = compartilhado });
            long compartilhadoDuasVezes = MemoryCalculator.Estimar(new Caixa { A = compartilhado, B = compartilhado });
            long duasInstancias = MemoryCalculator.Estimar(new Caixa { A = compartilhado, B = new Pessoa { Nome = "Ana" } });

            // The same instance reached through both fields is counted once.
            Assert.Equal(umaVez, compartilhadoDuasVezes);
            Assert.True(duasInstancias > umaVez);
            // A null object is estimated at zero.
            Assert.Equal(0, MemoryCalculator.Estimar(null));

            // Os visitados acham a mesma instância mesmo depois de o conteúdo, e com ele o hash do record, mudar.
            var etiqueta = new Etiqueta { Nome = "a" };
            // The fully qualified name picks the project's comparer over the one in
            // System.Collections.Generic. An identity comparer ignores the record's value-based
            // Equals and GetHashCode, so the record can still be found after its content changes.
            var visitados = new HashSet<object>(ServicosComuns.Utils.ReferenceEqualityComparer.Instance) { etiqueta };
            etiqueta.Nome = "b";
            Assert.True(visitados.Contains(etiqueta));

            // Chamadas ao mesmo tempo não dividem os objetos já visitados.
            var familia = new Pessoa { Nome = "Ana" };
            // 300 dependents make each estimate long enough for the two tasks to overlap.
            for (int i = 0; i < 300; i++)
                familia.Dependentes.Add(new Pessoa { Nome = "Dependente " + i });
            long esperado = MemoryCalculator.Estimar(familia);
            // Two long-running tasks estimate ten times each; every result must equal the
            // single-threaded value, so no call may skip objects that another call visited.
            var estimativas = Task.WhenAll(Enumerable.Range(0, 2).Select(_ => Task.Factory.StartNew(() =>
                Enumerable.Range(0, 10).Select(x => MemoryCalculator.Estimar(familia)).ToArray(), TaskCreationOptions.LongRunning))).Result;
            Assert.All(estimativas.SelectMany(x => x), x => Assert.Equal(esperado, x));
        }

        [Fact]
        public void LoggerDeExcecoesHttpDescreveCadaTipoDeErro()
        {
            Assert.StartsWith("Erro 404", LoggerDeExcecoesHttp.ObterMensagemDetalhadaDoErro(ErroHttp(HttpStatusCode.NotFound)));
            Assert.StartsWith("Erro 500", LoggerDeExcecoesHttp.ObterMensagemDetalhadaDoErro(ErroHttp(HttpStatusCode.InternalServerError)));
            // Codes without their own text, such as 418, get the generic HTTP message.
            Assert.StartsWith("Erro HTTP 418", LoggerDeExcecoesHttp.ObterMensagemDetalhadaDoErro(ErroHttp((HttpStatusCode)418)));
            Assert.StartsWith("Falha ao conectar", LoggerDeExcecoesHttp.ObterMensagemDetalhadaDoErro(new WebException("x", WebExceptionStatus.ConnectFailure)));
            Assert.StartsWith("Erro de tempo limite", LoggerDeExcecoesHttp.ObterMensagemDetalhadaDoErro(new WebException("x", WebExceptionStatus.Timeout)));
            Assert.StartsWith("Falha na resolução", LoggerDeExcecoesHttp.ObterMensagemDetalhadaDoErro(new WebException("x", WebExceptionStatus.NameResolutionFailure)));
            // SendFailure gets the general communication message, with the exception message
            // appended.
            Assert.Equal("Erro de comunicação com servidor remoto: x", LoggerDeExcecoesHttp.ObterMensagemDetalhadaDoErro(new WebException("x", WebExceptionStatus.SendFailure)));
            Assert.Equal("Erro de leitura/gravação de arquivo: x", LoggerDeExcecoesHttp.ObterMensagemDetalhadaDoErro(new IOException("x")));
            Assert.StartsWith("Acesso negado", LoggerDeExcecoesHttp.ObterMensagemDetalhadaDoErro(new UnauthorizedAccessException()));
            // Only the parameter name follows the prefix.
            Assert.Equal("Erro de argumento nulo: valor", LoggerDeExcecoesHttp.ObterMensagemDetalhadaDoErro(new ArgumentNullException("valor")));
            Assert.Equal("Operação inválida: x", LoggerDeExcecoesHttp.ObterMensagemDetalhadaDoErro(new InvalidOperationException("x")));
            // Any other exception type falls to the unexpected-error message.
            Assert.Equal("Erro inesperado: x", LoggerDeExcecoesHttp.ObterMensagemDetalhadaDoErro(new Exception("x")));
        }

        /// <summary>WebException com a resposta de um servidor local que responde com o status dado.</summary>
        private static WebException ErroHttp(HttpStatusCode status)
        {
            // Port 0 lets the system pick a free port, which is read back on the next lines.
            var ouvinte = new TcpListener(IPAddress.Loopback, 0);
            ouvinte.Start();
            int porta = ((IPEndPoint)ouvinte.LocalEndpoint).Port;
            var servidor = System.Threading.Tasks.Task.Run(() =>
            {
                using var cliente = ouvinte.AcceptTcpClient();
                var fluxo = cliente.GetStream();
                // Reads the request once and discards it before replying.
                fluxo.Read(new byte[4096], 0, 4096);
                // A status line with the given code, an empty body and Connection: close, so the
                // client does not wait for more data.
                var resposta = System.Text.Encoding.ASCII.GetBytes($"HTTP/1.1 {(int)status} Status\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                fluxo.Write(resposta, 0, resposta.Length);
            });

            try
            {
#pragma warning disable SYSLIB0014
                // For a non-success status, GetResponse throws a WebException that carries the
                // response; reaching the next line means the server did not answer with an error.
                WebRequest.Create($"http://127.0.0.1:{porta}/").GetResponse();
#pragma warning restore SYSLIB0014
                throw new InvalidOperationException("o servidor local não respondeu com erro");
            }
            catch (WebException erro)
            {
                return erro;
            }
            finally
            {
                // Waits for the server task before stopping the listener, so the reply has been
                // written and any server error surfaces.
                servidor.Wait();
                ouvinte.Stop();
            }
        }
    }
}
