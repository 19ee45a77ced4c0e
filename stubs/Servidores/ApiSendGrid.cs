// Substituto (stand-in) da API de envio do SendGrid (POST /v3/mail/send), alcançado pelo substituto do proxy HTTPS:
// confere a chave Bearer, entrega a mensagem (remetente, destinatários, cópias, cópias ocultas, assunto, conteúdos, anexos e imagens inline)
// ao servidor SMTP local e responde 202; chave errada 401; sem remetente, destinatário ou assunto 400.
using System.Net.Mail;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Servidores
{
    public static class ApiSendGrid
    {
        public static void Mapear(IEndpointRouteBuilder rotas, IConfiguration configuracao)
        {
            string chave = configuracao["SendGrid:ChaveDaApi"];

            rotas.MapPost("/v3/mail/send", async (HttpRequest request) =>
            {
                if (request.Headers.Authorization.ToString() != "Bearer " + chave)
                    return Results.Json(new { errors = new[] { new { message = "The provided authorization grant is invalid, expired, or revoked" } } }, statusCode: 401);

                var corpo = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                // Only the first personalization is read. The SendGrid API sends a separate
                // message for each entry in personalizations, each with its own to, cc, bcc and
                // subject.
                var personalizacao = corpo["personalizations"]?.FirstOrDefault();
                string remetente = (string)corpo["from"]?["email"];
                var para = personalizacao?["to"]?.Select(x => (string)x["email"]).ToList() ?? new List<string>();
                string assunto = (string)personalizacao?["subject"] ?? (string)corpo["subject"];
                if (string.IsNullOrEmpty(remetente) || para.Count == 0 || string.IsNullOrEmpty(assunto))
                    return Results.Json(new { errors = new[] { new { message = "from, personalizations.to e subject são obrigatórios" } } }, statusCode: 400);

                var mensagem = new MailMessage { From = new MailAddress(remetente, (string)corpo["from"]["name"]), Subject = assunto, BodyEncoding = Encoding.UTF8 };
                para.ForEach(mensagem.To.Add);
                foreach (var copia in personalizacao["cc"] ?? new JArray())
                    mensagem.CC.Add((string)copia["email"]);
                foreach (var copiaOculta in personalizacao["bcc"] ?? new JArray())
                    mensagem.Bcc.Add((string)copiaOculta["email"]);
                foreach (var conteudo in corpo["content"] ?? new JArray())
                    mensagem.AlternateViews.Add(AlternateView.CreateAlternateViewFromString((string)conteudo["value"], Encoding.UTF8, (string)conteudo["type"]));
                foreach (var anexo in corpo["attachments"] ?? new JArray())
                {
                    var arquivo = new Attachment(new MemoryStream(Convert.FromBase64String((string)anexo["content"])), (string)anexo["filename"], (string)anexo["type"]);
                    arquivo.ContentDisposition.FileName = (string)anexo["filename"];
                    arquivo.ContentDisposition.Inline = (string)anexo["disposition"] == "inline";
                    arquivo.ContentId = (string)anexo["content_id"];
                    mensagem.Attachments.Add(arquivo);
                }

                // Delivery happens during the request, and a refusal from the SMTP server becomes
                // a 400. SendGrid itself answers 202 once the message is queued, and delivery
                // failures show up only later.
                string recusa = EntregaSmtp.Entregar(mensagem);
                return recusa == null ? Results.StatusCode(202) : Results.Json(new { errors = new[] { new { message = recusa } } }, statusCode: 400);
            });
        }
    }
}
