// Substituto (stand-in) da administração de filas do Azure Service Bus (modo emulador, HTTP): guarda as filas
// em memória com as opções recebidas e atende existe, cria e exclui. Confere a assinatura SAS com a chave das configurações.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Servidores
{
    /// <summary>
    /// Keeps Service Bus queues in a shared in-memory dictionary for get, create and delete, each
    /// route first checking a SAS signature made with the configured key.
    /// </summary>
    public static class AzureServiceBus
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace Conexao = "http://schemas.microsoft.com/netservices/2010/10/servicebus/connect";
        private static readonly ConcurrentDictionary<string, XElement> Filas = new ConcurrentDictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);

        public static void Mapear(IEndpointRouteBuilder rotas, IConfiguration configuracao)
        {
            string nomeDaChave = configuracao["AzureServiceBus:NomeDaChave"];
            byte[] chave = Encoding.UTF8.GetBytes(configuracao["AzureServiceBus:Chave"]);

            rotas.MapGet("/{fila}", (string fila, HttpRequest request) => Autorizado(request, nomeDaChave, chave)
                ?? (Filas.TryGetValue(fila, out var descricao) ? Entrada(fila, descricao, 200) : Results.StatusCode(404)));

            rotas.MapPut("/{fila}", async (string fila, HttpRequest request) =>
            {
                var negado = Autorizado(request, nomeDaChave, chave);
                if (negado != null)
                    return negado;

                var descricao = XDocument.Parse(await new StreamReader(request.Body).ReadToEndAsync()).Descendants(Conexao + "QueueDescription").Single();
                if (!Filas.TryAdd(fila, descricao))
                    return Results.Content($"<Error><Code>409</Code><Detail>A fila {fila} já existe.</Detail></Error>", "application/xml", statusCode: 409);

                // The reply echoes the received QueueDescription unchanged, without the defaults
                // and counters Service Bus adds when it creates a queue.
                return Entrada(fila, descricao, 201);
            });

            rotas.MapDelete("/{fila}", (string fila, HttpRequest request) => Autorizado(request, nomeDaChave, chave)
                ?? (Filas.TryRemove(fila, out _) ? Results.Ok() : Results.StatusCode(404)));
        }

        /// <summary>Confere "SharedAccessSignature sr=...&sig=...&se=...&skn=...": HMAC-SHA256 de "sr\nse" com a chave.</summary>
        private static IResult Autorizado(HttpRequest request, string nomeDaChave, byte[] chave)
        {
            string autorizacao = request.Headers.Authorization.ToString();
            if (autorizacao.StartsWith("SharedAccessSignature "))
            {
                var partes = autorizacao.Substring(22).Split('&').Select(x => x.Split('=', 2)).Where(x => x.Length == 2).ToDictionary(x => x[0], x => x[1]);
                // The sr value is never compared with the requested queue, which Service Bus
                // checks.
                if (partes.TryGetValue("sr", out string recurso) && partes.TryGetValue("sig", out string assinatura)
                    && partes.TryGetValue("se", out string expira) && partes.TryGetValue("skn", out string nome) && nome == nomeDaChave
                    && long.Parse(expira) > DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                {
                    string esperada = Convert.ToBase64String(HMACSHA256.HashData(chave, Encoding.UTF8.GetBytes(recurso + "\n" + expira)));
                    if (esperada == WebUtility.UrlDecode(assinatura))
                        return null;
                }
            }

            return Results.Content("<Error><Code>401</Code><Detail>Assinatura de acesso inválida.</Detail></Error>", "application/xml", statusCode: 401);
        }

        private static IResult Entrada(string fila, XElement descricao, int status)
        {
            var entrada = new XElement(Atom + "entry",
                new XElement(Atom + "title", new XAttribute("type", "text"), fila),
                new XElement(Atom + "content", new XAttribute("type", "application/xml"), descricao));
            return Results.Content(entrada.ToString(), "application/atom+xml", statusCode: status);
        }
    }
}
