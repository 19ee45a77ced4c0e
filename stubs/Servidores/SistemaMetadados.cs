// Substituto (stand-in) da API Plugin do sistema web Metadados, que emite o link metadados:// e recebe
// o estado do leitor, as digitais cadastradas e os logs de reconhecimento. Guarda tudo em memória.
// Com falhas=N no pedido do link, recusa os N primeiros cadastros de digital dessa sessão, como um sistema fora do ar.
using System.Collections.Concurrent;
using GALROTEC.Framework.Configuracao;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servidores
{
    public static class SistemaMetadados
    {
        private static readonly string[] Dedos = { "", "Polegar direito", "Indicador direito", "Médio direito", "Anelar direito", "Mínimo direito",
                                                   "Polegar esquerdo", "Indicador esquerdo", "Médio esquerdo", "Anelar esquerdo", "Mínimo esquerdo" };

        private static readonly ConcurrentDictionary<string, Sessao> Sessoes = new ConcurrentDictionary<string, Sessao>();
        private static readonly List<JObject> Digitais = new List<JObject>();
        private static readonly List<JObject> Logs = new List<JObject>();
        private static readonly object Trava = new object();

        // Uma sessão por token emitido: o estado do leitor informado e os caminhos chamados.
        private class Sessao
        {
            public List<bool> Status { get; } = new List<bool>();
            public List<string> Requisicoes { get; } = new List<string>();
            public int Falhas { get; set; }
        }

        public static void Mapear(IEndpointRouteBuilder app, string nomeDaAplicacao)
        {
            // Emite o link de abertura do leitor, como o sistema web: JSON dos Parametros criptografado.
            app.MapGet("/link", (HttpRequest request) =>
            {
                string token = Guid.NewGuid().ToString("N");
                Sessoes[token] = new Sessao { Falhas = int.TryParse(request.Query["falhas"], out int falhas) ? falhas : 0 };
                var parametros = new JObject
                {
                    ["Acao"] = request.Query["acao"].ToString(),
                    ["Dominio"] = request.Host.ToString(),
                    ["NomeDaAplicacao"] = nomeDaAplicacao,
                    ["Token"] = token,
                    ["IdDoUsuario"] = 1,
                    ["IdDaPessoa"] = int.Parse(request.Query["pessoa"]),
                    ["IdDoDedo"] = string.IsNullOrEmpty(request.Query["dedo"]) ? null : int.Parse(request.Query["dedo"]),
                    ["HabilitarLog"] = request.Query["log"] == "true",
                    ["Guid"] = Guid.NewGuid(),
                    ["TipoDeLicenca"] = string.IsNullOrEmpty(request.Query["licenca"]) ? "Madu" : request.Query["licenca"].ToString(),
                };
                return "metadados://" + new ServicoDeCriptografia().GerarCriptografiaSimples(parametros.ToString(Formatting.None)) + "/";
            });

            // Estado guardado, para os testes.
            app.MapGet("/estado", () =>
            {
                lock (Trava) return Results.Text(JsonConvert.SerializeObject(new { Sessoes, Digitais, Logs }), "application/json");
            });

            string baseDaApi = "/" + nomeDaAplicacao + "/api/v1/Plugin";

            app.MapPost(baseDaApi + "/AtualizarStatus", (HttpRequest request) => Atender(request, (token, corpo) =>
            {
                if (corpo["Ativo"]?.Type != JTokenType.Boolean)
                    return Erro("Ativo não informado");

                lock (Trava) Sessoes[token].Status.Add((bool)corpo["Ativo"]);
                return Sucesso(new List<object>());
            }));

            app.MapPost(baseDaApi, (HttpRequest request) => Atender(request, (token, corpo) =>
            {
                if (corpo["IdDaPessoa"]?.Type != JTokenType.Integer || corpo["Dedo"]?.Type != JTokenType.Integer || string.IsNullOrEmpty((string)corpo["Template"]))
                    return Erro("IdDaPessoa, Dedo e Template são obrigatórios");

                lock (Trava)
                {
                    if (Sessoes[token].Falhas-- > 0)
                        return Erro("Sistema indisponível");
                    Digitais.RemoveAll(x => (int)x["IdDaPessoa"] == (int)corpo["IdDaPessoa"] && (int)x["Dedo"] == (int)corpo["Dedo"]);
                    Digitais.Add(corpo);
                }
                return Sucesso(new List<object> { "Digital cadastrada" });
            }));

            app.MapPost(baseDaApi + "/Buscar", (HttpRequest request) => Atender(request, (token, corpo) =>
            {
                if (corpo["IdDaPessoa"]?.Type != JTokenType.Integer)
                    return Erro("IdDaPessoa é obrigatório");

                lock (Trava)
                {
                    var registros = Digitais
                        .Where(x => (int)x["IdDaPessoa"] == (int)corpo["IdDaPessoa"])
                        .Where(x => corpo["Dedo"]?.Type != JTokenType.Integer || (int)x["Dedo"] == (int)corpo["Dedo"])
                        .Select(x => (object)new { Dedo = (int)x["Dedo"], DescricaoDedo = Dedos[(int)x["Dedo"] % Dedos.Length], Template = (string)x["Template"] })
                        .ToList();
                    return Sucesso(registros);
                }
            }));

            app.MapPost(baseDaApi + "/CadastrarLogDigital", (HttpRequest request) => Atender(request, (token, corpo) =>
            {
                if (corpo["IdDaPessoa"]?.Type != JTokenType.Integer || corpo["Dedo"]?.Type != JTokenType.Integer)
                    return Erro("IdDaPessoa e Dedo são obrigatórios");

                lock (Trava) Logs.Add(corpo);
                return Sucesso(new List<object> { "Log cadastrado" });
            }));
        }

        private static async Task<IResult> Atender(HttpRequest request, Func<string, JObject, object> acao)
        {
            string autorizacao = request.Headers.Authorization.ToString();
            string token = autorizacao.StartsWith("Bearer ") ? autorizacao.Substring(7) : null;

            if (token == null || !Sessoes.TryGetValue(token, out Sessao sessao))
                return Results.Unauthorized();

            lock (Trava) sessao.Requisicoes.Add(request.Path);

            JObject corpo;
            try
            {
                corpo = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
            }
            catch (JsonException)
            {
                return Results.Text(JsonConvert.SerializeObject(Erro("JSON inválido")), "application/json", statusCode: 400);
            }

            return Results.Text(JsonConvert.SerializeObject(acao(token, corpo)), "application/json");
        }

        private static object Sucesso(System.Collections.IList registros)
        {
            return new { Retorno = new { Status_Processamento = 1, Status = "Sucesso", Total = registros.Count, Erros = new List<object>(), Registros = registros } };
        }

        private static object Erro(string mensagem)
        {
            return new { Retorno = new { Status_Processamento = 0, Status = "Erro", Total = 0, Erros = new List<object> { mensagem }, Registros = new List<object>() } };
        }
    }
}
