// Substituto (stand-in) do Azure Key Vault (segredos): guarda os segredos em memória e atende get, set, list e
// delete, com 404 SecretNotFound para o que não existe. Só aceita tokens emitidos pelo substituto do Entra ID;
// sem token, responde o desafio Bearer que o SecretClient espera.
using System.Collections.Concurrent;
using Newtonsoft.Json.Linq;

namespace Servidores
{
    /// <summary>
    /// Serves Key Vault secret list, get, set and delete from one shared in-memory dictionary,
    /// every route needing an EntraId token or answering 401 with the challenge.
    /// </summary>
    public static class AzureKeyVault
    {
        private static readonly ConcurrentDictionary<string, (string Valor, string Versao)> Segredos =
            new ConcurrentDictionary<string, (string, string)>(StringComparer.OrdinalIgnoreCase);

        public static void Mapear(IEndpointRouteBuilder rotas, IConfiguration configuracao)
        {
            string desafio = $"Bearer authorization=\"https://localhost:{configuracao["AzureKeyVault:Porta"]}/{configuracao["Entra:TenantId"]}\", resource=\"kv://0.0.1\"";

            rotas.MapGet("/secrets", (HttpRequest request) => Autorizado(request, desafio) ?? Results.Json(new
            {
                value = Segredos.Keys.Select(nome => new { id = $"{Base(request)}secrets/{nome}", attributes = new { enabled = true } }),
                nextLink = (string)null,
            }));

            rotas.MapGet("/secrets/{nome}", (string nome, HttpRequest request) => Autorizado(request, desafio)
                ?? (Segredos.TryGetValue(nome, out var segredo) ? Segredo(request, nome, segredo) : NaoEncontrado(nome)));

            rotas.MapPut("/secrets/{nome}", async (string nome, HttpRequest request) =>
            {
                var negado = Autorizado(request, desafio);
                if (negado != null)
                    return negado;

                var corpo = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                var segredo = ((string)corpo["value"], Guid.NewGuid().ToString("N"));
                // Each set overwrites the name's value and version, so this stub keeps only the
                // latest version, whereas Key Vault keeps earlier versions readable.
                Segredos[nome] = segredo;
                return Segredo(request, nome, segredo);
            });

            rotas.MapDelete("/secrets/{nome}", (string nome, HttpRequest request) => Autorizado(request, desafio)
                ?? (Segredos.TryRemove(nome, out _) ? Results.Json(new { id = $"{Base(request)}secrets/{nome}" }) : NaoEncontrado(nome)));
        }

        private static IResult Autorizado(HttpRequest request, string desafio)
        {
            if (EntraId.TokenValido(request))
                return null;

            request.HttpContext.Response.Headers.WWWAuthenticate = desafio;
            return Results.Json(new { error = new { code = "Unauthorized", message = "Token ausente ou inválido." } }, statusCode: 401);
        }

        private static string Base(HttpRequest request) => $"{request.Scheme}://{request.Host}/";

        private static IResult Segredo(HttpRequest request, string nome, (string Valor, string Versao) segredo)
        {
            return Results.Json(new { value = segredo.Valor, id = $"{Base(request)}secrets/{nome}/{segredo.Versao}", attributes = new { enabled = true } });
        }

        private static IResult NaoEncontrado(string nome)
        {
            return Results.Json(new { error = new { code = "SecretNotFound", message = $"A secret with (name/id) {nome} was not found in this key vault." } }, statusCode: 404);
        }
    }
}
