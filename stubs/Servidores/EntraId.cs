// Substituto (stand-in) do endpoint de token do Microsoft Entra ID (client credentials): dá um token ao
// client id e segredo das configurações e recusa os outros. Os tokens emitidos valem para o substituto do Key Vault.
using System.Collections.Concurrent;

namespace Servidores
{
    public static class EntraId
    {
        public static readonly ConcurrentDictionary<string, DateTime> TokensEmitidos = new ConcurrentDictionary<string, DateTime>();

        public static void Mapear(IEndpointRouteBuilder rotas, IConfiguration configuracao)
        {
            string tenant = configuracao["Entra:TenantId"];

            // O AZURE_AUTHORITY_HOST pode terminar em /dstsv2/ (dispensa a descoberta de instância).
            rotas.MapPost("/{tenantId}/oauth2/v2.0/token", (string tenantId, HttpRequest request) => Emitir(tenantId, request));
            rotas.MapPost("/dstsv2/{tenantId}/oauth2/v2.0/token", (string tenantId, HttpRequest request) => Emitir(tenantId, request));

            IResult Emitir(string tenantId, HttpRequest request)
            {
                var formulario = request.Form;
                if (tenantId != tenant || formulario["grant_type"] != "client_credentials"
                    || formulario["client_id"] != configuracao["Entra:ClientId"] || formulario["client_secret"] != configuracao["Entra:ClientSecret"])
                {
                    return Results.Json(new { error = "invalid_client", error_description = "Credenciais inválidas." }, statusCode: 401);
                }

                string token = Guid.NewGuid().ToString("N");
                TokensEmitidos[token] = DateTime.UtcNow.AddHours(1);
                return Results.Json(new { token_type = "Bearer", access_token = token, expires_in = 3600 });
            }
        }

        public static bool TokenValido(HttpRequest request)
        {
            string autorizacao = request.Headers.Authorization.ToString();
            return autorizacao.StartsWith("Bearer ") && TokensEmitidos.TryGetValue(autorizacao.Substring(7), out DateTime validade) && validade > DateTime.UtcNow;
        }
    }
}
