/*
 * Exercises the static HTTP helper against a real HttpListener on a loopback port, whose handler
 * echoes each request's method, Authorization, X-Teste header, content type and body back as JSON.
 * The constructor reserves a free port, starts the listener and launches the serving loop on a
 * background task. Dispose closes the listener, which makes the pending GetContextAsync throw and
 * ends the loop. The tests cover each verb, token and header options, non-2xx responses whose body
 * becomes the error message, deserialization failures, multipart and form posts, and unreachable
 * or malformed addresses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GALROTEC.Framework.Configuracao;
using Newtonsoft.Json;
using Xunit;

namespace GALROTEC.Framework.Configuracao.Tests
{
    /// <summary>ServicoHttpClient contra um endpoint local que devolve o que recebeu.</summary>
    public class ServicoHttpClientTestes : IDisposable
    {
        /// <summary>
        /// The server serializes this shape and the client deserializes it, so renaming a property
        /// changes the JSON on both sides.
        /// </summary>
        public class Eco
        {
            public string Metodo { get; set; }
            public string Autorizacao { get; set; }
            public string Cabecalho { get; set; }
            public string TipoDoConteudo { get; set; }
            public string Corpo { get; set; }
        }

        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own listener and
        /// port.
        /// </summary>
        private readonly HttpListener _ouvinte = new HttpListener();
        private readonly string _url;

        public ServicoHttpClientTestes()
        {
            // Port 0 lets the operating system pick a free port; the TcpListener is stopped at
            // once so that HttpListener can bind the same number.
            var porta = new TcpListener(IPAddress.Loopback, 0);
            porta.Start();
            _url = $"http://127.0.0.1:{((IPEndPoint)porta.LocalEndpoint).Port}/";
            porta.Stop();

            // HttpListener requires the prefix to end with "/".
            _ouvinte.Prefixes.Add(_url);
            _ouvinte.Start();
            // The loop is not awaited and keeps serving until the listener is closed.
            Task.Run(Atender);
        }

        /// <summary>/ok responde 200, /criado 201, /erro 400; o corpo da resposta é o eco da requisição (/extra acrescenta um membro desconhecido).</summary>
        private async Task Atender()
        {
            while (_ouvinte.IsListening)
            {
                HttpListenerContext contexto;
                // Once Dispose closes the listener, GetContextAsync throws, and returning here is
                // how the loop ends.
                try { contexto = await _ouvinte.GetContextAsync(); } catch (Exception) { return; }

                var requisicao = contexto.Request;
                // The whole request body is read as text, so tests can compare exactly what the
                // client sent.
                var eco = new Eco
                {
                    Metodo = requisicao.HttpMethod,
                    Autorizacao = requisicao.Headers["Authorization"],
                    Cabecalho = requisicao.Headers["X-Teste"],
                    TipoDoConteudo = requisicao.ContentType,
                    Corpo = new StreamReader(requisicao.InputStream).ReadToEnd(),
                };
                string caminho = requisicao.Url.AbsolutePath;
                // /erro answers a fixed error object instead of the echo; its Code and Error
                // fields are what the typed form post formats as "7: falhou".
                string json = caminho == "/erro" ? "{\"Code\":7,\"Error\":\"falhou\"}" : JsonConvert.SerializeObject(eco);
                // Replacing every "{" inserts an extra property, so {"Metodo":...} becomes
                // {"Desconhecido":1,"Metodo":...}, and strict deserialization into Eco meets an
                // unknown member.
                if (caminho == "/extra")
                    json = json.Replace("{", "{\"Desconhecido\":1,");

                // The status depends only on the path: 400 for /erro, 201 for /criado, 200
                // otherwise, including "/ok?id=1", since AbsolutePath drops the query.
                contexto.Response.StatusCode = caminho == "/erro" ? 400 : caminho == "/criado" ? 201 : 200;
                var bytes = Encoding.UTF8.GetBytes(json);
                contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response sends it to the client.
                contexto.Response.Close();
            }
        }

        public void Dispose() => _ouvinte.Close();

        [Fact]
        public async Task PostAsyncEnviaOJsonComOTokenEDesserializaAResposta()
        {
            // The third argument is a bare token, expected to arrive as "Bearer meu-token".
            var resposta = await ServicoHttpClient.PostAsync<Eco>(_url + "ok", "{\"Ativo\":true}", "meu-token");

            Assert.Equal(HttpStatusCode.OK, resposta.StatusCode);
            Assert.Equal("POST", resposta.Objeto.Metodo);
            Assert.Equal("Bearer meu-token", resposta.Objeto.Autorizacao);
            Assert.StartsWith("application/json", resposta.Objeto.TipoDoConteudo);
            Assert.Equal("{\"Ativo\":true}", resposta.Objeto.Corpo);
            Assert.Null(resposta.MensagemDeErro);
        }

        [Fact]
        public async Task PostAsyncAceita201CabecalhosExtrasEAutenticacaoNoLugarDoToken()
        {
            // When an AuthenticationHeaderValue is given, it takes the token's place in
            // Authorization, and the headers dictionary adds X-Teste.
            var resposta = await ServicoHttpClient.PostAsync<Eco>(_url + "criado", "{}", "meu-token", new AuthenticationHeaderValue("Chave", "ocp-apim"),
                headers: new Dictionary<string, string> { ["X-Teste"] = "valor" });

            Assert.Equal(HttpStatusCode.Created, resposta.StatusCode);
            Assert.Equal("Chave ocp-apim", resposta.Objeto.Autorizacao);
            Assert.Equal("valor", resposta.Objeto.Cabecalho);
        }

        [Fact]
        public async Task RespostaForaDe2xxDevolveOStatusEOCorpoComoMensagemDeErro()
        {
            // All three calls must report 400 with the raw response body as MensagemDeErro, and
            // the untyped call must leave Objeto null.
            var post = await ServicoHttpClient.PostAsync<Eco>(_url + "erro", "{}");
            var get = await ServicoHttpClient.GetAsync<Eco>(_url, "erro");
            var postTexto = await ServicoHttpClient.PostAsync(_url + "erro", "{}");

            foreach (var resposta in new[] { post.StatusCode, get.StatusCode, postTexto.StatusCode })
                Assert.Equal(HttpStatusCode.BadRequest, resposta);
            Assert.Equal("{\"Code\":7,\"Error\":\"falhou\"}", post.MensagemDeErro);
            Assert.Equal(post.MensagemDeErro, get.MensagemDeErro);
            Assert.Equal(post.MensagemDeErro, postTexto.MensagemDeErro);
            Assert.Null(postTexto.Objeto);
        }

        [Fact]
        public async Task MembroDesconhecidoComMissingMemberHandlingErrorDevolveMensagem()
        {
            // With the default handling the unknown member is an error: there is no status and the
            // message starts with the verb and "DeserializeObject:". With Ignore, the same
            // response parses and keeps its 200.
            var erro = await ServicoHttpClient.PostAsync<Eco>(_url + "extra", "[]");
            var ignorado = await ServicoHttpClient.PostAsync<Eco>(_url + "extra", "[]", missingMemberHandling: MissingMemberHandling.Ignore);

            Assert.Null(erro.StatusCode);
            Assert.StartsWith("POST DeserializeObject:", erro.MensagemDeErro);
            Assert.Equal(HttpStatusCode.OK, ignorado.StatusCode);
        }

        [Fact]
        public async Task GetPutPatchEDeleteUsamOMetodoEOCorpoCertos()
        {
            // GetAsync takes the base URL and the path as separate arguments, and the query string
            // goes in the path.
            var get = await ServicoHttpClient.GetAsync<Eco>(_url, "ok?id=1", "t");
            var put = await ServicoHttpClient.PutAsync<Eco>(_url + "ok", "{\"a\":1}", "t");
            // The non-generic PatchAsync returns the raw body text in Objeto, which the test
            // deserializes itself.
            var patch = await ServicoHttpClient.PatchAsync(_url + "ok", "{\"b\":2}", "t");
            var delete = await ServicoHttpClient.DeleteAsync<Eco>(_url + "ok", "t");
            // The cast to object selects the overload that sends a body; using /criado also checks
            // that 201 is carried through.
            var deleteComCorpo = await ServicoHttpClient.DeleteAsync<Eco>(_url + "criado", (object)"{\"c\":3}", "t");

            Assert.Equal("GET", get.Objeto.Metodo);
            Assert.Equal("Bearer t", get.Objeto.Autorizacao);
            Assert.Equal(("PUT", "{\"a\":1}"), (put.Objeto.Metodo, put.Objeto.Corpo));
            Assert.Equal(HttpStatusCode.OK, patch.StatusCode);
            Assert.Equal(("PATCH", "{\"b\":2}"), (JsonConvert.DeserializeObject<Eco>(patch.Objeto).Metodo, JsonConvert.DeserializeObject<Eco>(patch.Objeto).Corpo));
            Assert.Equal("DELETE", delete.Objeto.Metodo);
            Assert.Equal(HttpStatusCode.Created, deleteComCorpo.StatusCode);
            Assert.Equal(("DELETE", "{\"c\":3}"), (deleteComCorpo.Objeto.Metodo, deleteComCorpo.Objeto.Corpo));
        }

        [Fact]
        public async Task PostSyncEPostAsyncDeTexto()
        {
            // PostSync blocks and returns the same response shape as PostAsync<T>.
            var sincrono = ServicoHttpClient.PostSync<Eco>(_url + "ok", "{\"s\":1}", "t");
            var texto = await ServicoHttpClient.PostAsync(_url + "criado", "{\"t\":1}", "t");

            Assert.Equal(("POST", "{\"s\":1}", "Bearer t"), (sincrono.Objeto.Metodo, sincrono.Objeto.Corpo, sincrono.Objeto.Autorizacao));
            Assert.Equal(HttpStatusCode.Created, texto.StatusCode);
            Assert.Equal("{\"t\":1}", JsonConvert.DeserializeObject<Eco>(texto.Objeto).Corpo);
        }

        [Fact]
        public async Task PostAsyncFormEnviaMultipartComOTokenComoAutorizacao()
        {
            // For form posts the string is put into Authorization as given, here "Basic abc", with
            // no Bearer prefix.
            var tipado = await ServicoHttpClient.PostAsyncForm<Eco>(_url + "ok", new MultipartFormDataContent { { new StringContent("valor"), "campo" } }, "Basic abc");
            var texto = await ServicoHttpClient.PostAsyncForm(_url + "ok", new MultipartFormDataContent { { new StringContent("outro"), "campo" } });
            var erro = await ServicoHttpClient.PostAsyncForm<Eco>(_url + "erro", new MultipartFormDataContent());
            var erroTexto = await ServicoHttpClient.PostAsyncForm(_url + "erro", new MultipartFormDataContent());

            Assert.Equal("Basic abc", tipado.Objeto.Autorizacao);
            Assert.StartsWith("multipart/form-data", tipado.Objeto.TipoDoConteudo);
            Assert.Contains("valor", tipado.Objeto.Corpo);
            Assert.Contains("outro", JsonConvert.DeserializeObject<Eco>(texto.Objeto).Corpo);
            Assert.Equal((HttpStatusCode?)HttpStatusCode.BadRequest, erro.StatusCode);
            // The typed form post formats the error object as "Code: Error", while the untyped one
            // keeps the raw body.
            Assert.Equal("7: falhou", erro.MensagemDeErro);
            Assert.Equal(((HttpStatusCode?)HttpStatusCode.BadRequest, "{\"Code\":7,\"Error\":\"falhou\"}"), (erroTexto.StatusCode, erroTexto.MensagemDeErro));
        }

        [Fact]
        public async Task AutenticarPorFormularioPorJsonESincrono()
        {
            // The list of pairs is sent URL-encoded and echoed back as "usuario=ana&senha=s3"; the
            // object cast below selects the JSON overload.
            var formulario = await ServicoHttpClient.Autenticar<Eco>(_url + "ok", new List<KeyValuePair<string, string>> { new("usuario", "ana"), new("senha", "s3") });
            var json = await ServicoHttpClient.Autenticar<Eco>(_url + "erro", (object)"{\"usuario\":\"ana\"}");
            var sincrono = ServicoHttpClient.AutenticarSync<Eco>(_url + "ok", "{\"usuario\":\"bia\"}");

            Assert.Equal("usuario=ana&senha=s3", formulario.Objeto.Corpo);
            Assert.Equal(HttpStatusCode.BadRequest, json.StatusCode);
            Assert.Equal("{\"usuario\":\"bia\"}", sincrono.Objeto.Corpo);
            Assert.StartsWith("application/json", sincrono.Objeto.TipoDoConteudo);
        }

        [Fact]
        public async Task HostInalcancavelEUrlMalformadaDevolvemStatusNuloEMensagem()
        {
            // A port is reserved and released so that nothing listens on it and the connection is
            // refused.
            var porta = new TcpListener(IPAddress.Loopback, 0);
            porta.Start();
            string semServidor = $"http://127.0.0.1:{((IPEndPoint)porta.LocalEndpoint).Port}/";
            porta.Stop();

            // Refused connections and an invalid URI must both come back as a response with a null
            // status and a non-empty message, not as an exception.
            var respostas = new[]
            {
                await ServicoHttpClient.PostAsync<Eco>(semServidor, "{}"),
                await ServicoHttpClient.GetAsync<Eco>(semServidor, ""),
                await ServicoHttpClient.PostAsync<Eco>("isto não é url", "{}"),
                await ServicoHttpClient.Autenticar<Eco>("isto não é url", (object)"{}"),
                ServicoHttpClient.AutenticarSync<Eco>(semServidor, "{}"),
            };

            foreach (var resposta in respostas)
            {
                Assert.Null(resposta.StatusCode);
                Assert.False(string.IsNullOrEmpty(resposta.MensagemDeErro));
            }
        }
    }
}
