// Substituto (stand-in) da API do SMTP2GO: POST /v3/email/send confere a api_key, entrega a mensagem ao servidor
// SMTP local e devolve o email_id; POST /v3/activity/search devolve o evento dessa entrega (delivered ou rejected).
using System.Collections.Concurrent;
using System.Net.Mail;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Servidores
{
    public static class Smtp2Go
    {
        private static readonly ConcurrentDictionary<string, string> Eventos = new ConcurrentDictionary<string, string>();

        public static void Mapear(IEndpointRouteBuilder rotas, IConfiguration configuracao)
        {
            string chave = configuracao["Smtp2Go:ChaveDaApi"];

            rotas.MapPost("/v3/email/send", async (HttpRequest request) =>
            {
                var corpo = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                if ((string)corpo["api_key"] != chave)
                    return Results.Json(new { data = new { error = "Invalid API key", error_code = "E_ApiResponseCodes.API_KEY_INVALID" } }, statusCode: 401);

                var para = corpo["to"]?.Values<string>().ToList() ?? new List<string>();
                if (string.IsNullOrEmpty((string)corpo["sender"]) || para.Count == 0)
                    return Results.Json(new { data = new { error = "sender e to são obrigatórios" } }, statusCode: 400);

                // cc, bcc and text_body in the request are ignored in this stub, whereas the real
                // SMTP2GO send endpoint accepts them.
                var mensagem = new MailMessage { From = new MailAddress((string)corpo["sender"]), Subject = (string)corpo["subject"], Body = (string)corpo["html_body"], IsBodyHtml = true, BodyEncoding = Encoding.UTF8 };
                para.ForEach(mensagem.To.Add);
                foreach (var cabecalho in corpo["custom_headers"] ?? new JArray())
                    mensagem.Headers.Add((string)cabecalho["header"], (string)cabecalho["value"]);
                foreach (var anexo in (corpo["attachments"] ?? new JArray()).Concat(corpo["inlines"] ?? new JArray()))
                    mensagem.Attachments.Add(new Attachment(new MemoryStream(Convert.FromBase64String((string)anexo["fileblob"])), (string)anexo["filename"], (string)anexo["mimetype"]));

                string idDoEmail = Guid.NewGuid().ToString("N");
                // This stub delivers to the SMTP server before answering and fixes the event at
                // that moment; the real SMTP2GO queues the message and reports its delivery later.
                Eventos[idDoEmail] = EntregaSmtp.Entregar(mensagem) == null ? "delivered" : "rejected";
                return Results.Json(new { request_id = Guid.NewGuid(), data = new { succeeded = 1, failed = 0, email_id = idDoEmail } });
            });

            rotas.MapPost("/v3/activity/search", async (HttpRequest request) =>
            {
                var corpo = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                if ((string)corpo["api_key"] != chave)
                    return Results.Json(new { data = new { error = "Invalid API key" } }, statusCode: 401);

                var eventos = Eventos.TryGetValue((string)corpo["search"] ?? "", out string evento)
                    ? new[] { new { email_id = (string)corpo["search"], @event = evento } }
                    : Array.Empty<object>().Select(x => new { email_id = "", @event = "" }).ToArray();
                return Results.Json(new { total_events = eventos.Length, data = new { events = eventos } });
            });
        }
    }
}
