using SendGrid;
using SendGrid.Helpers.Mail;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static GALROTEC.Framework.Configuracao.ObjetoDeEnvioDeEmail;

namespace GALROTEC.Framework.Configuracao
{
    /// <summary>
    /// Static helpers that send mail through SendGrid. Every method returns a bool and never lets
    /// an exception escape: true means the API answered 200 or 202, and false covers every other
    /// status and every exception.
    /// </summary>
    public class ServicoDeEnvioDeEmail
    {
        /// <summary>
        /// Sends a password-change mail with a fixed subject. The template is the HTML body and the
        /// plain-text part is left empty. usuarioDoEmail is used as the bare From address, with no
        /// display name.
        /// </summary>
        public static async Task<bool> EnvioDeEmailEsqueciMinhaSenha(string para, string usuarioDoEmail, string template, List<System.Net.Mail.Attachment> anexos = null)
        {
            try
            {
                var client = new SendGridClient(EmailSettings.SendGrid_APIKey);
                var from = new EmailAddress(usuarioDoEmail);
                var to = new EmailAddress(para);
                var msg = MailHelper.CreateSingleEmail(from, to, "Alteração de senha", "", template);

                if (anexos != null)
                {
                    foreach (var anexo in anexos)
                    {
                        using (var ms = new MemoryStream())
                        {
                            // CopyTo reads from the stream's current position. A stream that was
                            // already read to the end produces an empty attachment, so it must
                            // arrive positioned at the start. The whole file is buffered in
                            // memory.
                            anexo.ContentStream.CopyTo(ms);
                            var fileBytes = ms.ToArray();
                            // Base64 adds about a third to the size. For example, 3 bytes become 4
                            // characters, so a 300 KB file adds roughly 400 KB to the request.
                            var base64 = Convert.ToBase64String(fileBytes);

                            // Definir as extensões de imagem que podem ser inline
                            var extensoesInline = new HashSet<string> { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".svg" };
                            // ToLower lets ".PNG" match the set. A name without an extension
                            // yields "" and a null name yields null, so both are sent as
                            // "attachment". Inline also requires a non-empty ContentId, so an
                            // image without one is a normal attachment.
                            var extensaoArquivo = Path.GetExtension(anexo.Name)?.ToLower();

                            // Verificação para anexos inline
                            var sendGridAttachment = new SendGrid.Helpers.Mail.Attachment
                            {
                                Content = base64,
                                Filename = anexo.Name,
                                Type = anexo.ContentType.MediaType,
                                // Verificar se o anexo é inline (imagem) ou normal (outros tipos de arquivos)
                                Disposition = extensoesInline.Contains(extensaoArquivo) && !string.IsNullOrEmpty(anexo.ContentId)
                                    ? "inline" // Para imagens no corpo do e-mail
                                    : "attachment", // Para arquivos normais (PDF, DOCX, etc.)
                                ContentId = anexo.ContentId // Necessário para referenciar imagens inline
                            };

                            msg.AddAttachment(sendGridAttachment);
                        }
                    }
                }

                var response = await client.SendEmailAsync(msg);

                // Only 200 and 202 count as sent. Any other status returns false, and the response
                // body is not read here.
                if (response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.OK)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                // This also catches failures from attachment streams and address building. The
                // caller cannot tell these apart from a rejected send, because only the message
                // text reaches the console.
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// When remetente is null, the configured sender and display name are used. When a
        /// remetente is given, only its address is sent, and an empty string is used as given.
        /// </summary>
        public static async Task<bool> EnviarEmail(string destino, string assunto, string mensagem, List<System.Net.Mail.Attachment> anexos = null, string remetente = null)
        {
            try
            {
                var client = new SendGridClient(EmailSettings.SendGrid_APIKey);
                var from = remetente != null ? new EmailAddress(remetente) : new EmailAddress(EmailSettings.Sender, EmailSettings.SenderName);
                var to = new EmailAddress(destino);

                // The plain-text part is the HTML with tags removed by a lazy match. For example,
                // "<p>Olá <b>mundo</b></p>" becomes "Olá mundo". "." does not match a newline, so
                // a tag split across lines stays, and entities such as &amp; are not decoded. A
                // null mensagem makes Replace throw, which returns false.
                var msg = MailHelper.CreateSingleEmail(from, to, assunto, Regex.Replace(mensagem, "<.*?>", string.Empty), mensagem);

                if (anexos != null)
                {
                    foreach (var anexo in anexos)
                    {
                        using (var ms = new MemoryStream())
                        {
                            anexo.ContentStream.CopyTo(ms);
                            var fileBytes = ms.ToArray();
                            var base64 = Convert.ToBase64String(fileBytes);

                            // Definir as extensões de imagem que podem ser inline
                            var extensoesInline = new HashSet<string> { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".svg" };
                            var extensaoArquivo = Path.GetExtension(anexo.Name)?.ToLower();

                            // Verificação para anexos inline
                            var sendGridAttachment = new SendGrid.Helpers.Mail.Attachment
                            {
                                Content = base64,
                                Filename = anexo.Name,
                                Type = anexo.ContentType.MediaType,
                                // Verificar se o anexo é inline (imagem) ou normal (outros tipos de arquivos)
                                Disposition = extensoesInline.Contains(extensaoArquivo) && !string.IsNullOrEmpty(anexo.ContentId)
                                    ? "inline" // Para imagens no corpo do e-mail
                                    : "attachment", // Para arquivos normais (PDF, DOCX, etc.)
                                ContentId = anexo.ContentId // Necessário para referenciar imagens inline
                            };

                            msg.AddAttachment(sendGridAttachment);
                        }
                    }
                }

                var response = await client.SendEmailAsync(msg);

                if (response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.OK)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies From, To, CC and Bcc with their display names from a MailMessage. Body is always
        /// sent as HTML, whatever IsBodyHtml says, and the plain-text part is empty.
        /// </summary>
        public static async Task<bool> EnviarEmailComTemplate(MailMessage mail)
        {
            try
            {
                var client = new SendGridClient(EmailSettings.SendGrid_APIKey);

                // Construir o objeto EmailAddress para o remetente (From)
                var fromAddress = mail.From;
                var from = new EmailAddress(fromAddress.Address, fromAddress.DisplayName);

                // Construir o objeto EmailAddress para o destinatário (To)
                var toAddress = mail.To[0];
                // The first To address is required. With an empty To the indexer throws
                // ArgumentOutOfRangeException, and the catch turns that into false.
                var to = new EmailAddress(toAddress.Address, toAddress.DisplayName);

                // Criar a mensagem com corpo em HTML e assunto
                var msg = MailHelper.CreateSingleEmail(from, to, mail.Subject, "", mail.Body);
                // Skip(1) keeps the first recipient, already passed to CreateSingleEmail, from
                // being added twice.
                foreach (var destino in mail.To.Skip(1)) msg.AddTo(destino.Address, destino.DisplayName);
                foreach (var copia in mail.CC) msg.AddCc(copia.Address, copia.DisplayName);
                foreach (var copiaOculta in mail.Bcc) msg.AddBcc(copiaOculta.Address, copiaOculta.DisplayName);

                // Adicionar os anexos, se houver
                if (mail.Attachments != null && mail.Attachments.Count > 0)
                {
                    foreach (var anexo in mail.Attachments)
                    {
                        using (var ms = new MemoryStream())
                        {
                            anexo.ContentStream.CopyTo(ms);
                            var fileBytes = ms.ToArray();
                            var base64 = Convert.ToBase64String(fileBytes);

                            // Definir as extensões de imagem que podem ser inline
                            var extensoesInline = new HashSet<string> { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".svg" };
                            var extensaoArquivo = Path.GetExtension(anexo.Name)?.ToLower();

                            // Verificação para anexos inline
                            var sendGridAttachment = new SendGrid.Helpers.Mail.Attachment
                            {
                                Content = base64,
                                Filename = anexo.Name,
                                Type = anexo.ContentType.MediaType,
                                // Verificar se o anexo é inline (imagem) ou normal (outros tipos de arquivos)
                                Disposition = extensoesInline.Contains(extensaoArquivo) && !string.IsNullOrEmpty(anexo.ContentId)
                                    ? "inline" // Para imagens no corpo do e-mail
                                    : "attachment", // Para arquivos normais (PDF, DOCX, etc.)
                                ContentId = anexo.ContentId // Necessário para referenciar imagens inline
                            };

                            msg.AddAttachment(sendGridAttachment);
                        }
                    }
                }

                // Enviar o e-mail via SendGrid
                var response = await client.SendEmailAsync(msg);

                // Verificar a resposta da API
                if (response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.OK)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                // Em caso de erro, logar ou tratar a exceção
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The sender is taken as a bare address with no display name. The first entry of to
        /// becomes the primary recipient.
        /// </summary>
        public static async Task<bool> EnviarEmail(ObjetoDeEnvioDeEmail email)
        {
            try
            {
                var client = new SendGridClient(EmailSettings.SendGrid_APIKey);

                // Define o remetente do e-mail
                var from = new EmailAddress(email.sender);

                // Define o destinatário
                var to = new EmailAddress(email.to[0]);

                // Criar a mensagem com corpo HTML
                var msg = MailHelper.CreateSingleEmail(from, to, email.subject, "", email.html_body);
                foreach (var destino in email.to.Skip(1)) msg.AddTo(destino);
                // A null cc or bcc is treated as an empty list.
                foreach (var copia in email.cc ?? []) msg.AddCc(copia);
                foreach (var copiaOculta in email.bcc ?? []) msg.AddBcc(copiaOculta);

                // Verifica se há anexos e os adiciona à mensagem
                if (email.attachments != null && email.attachments.Any())
                {
                    // fileblob is passed to Content without encoding, so it must already hold
                    // base64 text. The inline rule is the same as in the other overloads.
                    foreach (Anexos anexo in email.attachments)
                    {
                        // Definir as extensões de imagem que podem ser inline
                        var extensoesInline = new HashSet<string> { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".svg" };
                        var extensaoArquivo = Path.GetExtension(anexo.filename)?.ToLower();

                        // Verificação para anexos inline
                        var sendGridAttachment = new SendGrid.Helpers.Mail.Attachment
                        {
                            Content = anexo.fileblob,
                            Filename = anexo.filename,
                            Type = anexo.mimetype,
                            // Verificar se o anexo é inline (imagem) ou normal (outros tipos de arquivos)
                            Disposition = extensoesInline.Contains(extensaoArquivo) && !string.IsNullOrEmpty(anexo.contentId)
                                ? "inline" // Para imagens no corpo do e-mail
                                : "attachment", // Para arquivos normais (PDF, DOCX, etc.)
                            ContentId = anexo.contentId // Necessário para referenciar imagens inline
                        };

                        msg.AddAttachment(sendGridAttachment);
                    }
                }

                // Envia o e-mail
                var response = await client.SendEmailAsync(msg);

                // Verifica o status da resposta do envio (verifica se foi aceito ou processado)
                if (response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.OK)
                {
                    return true; // E-mail enviado com sucesso
                }
                else
                {
                    // Adiciona mais detalhes de erro para entender o que deu errado
                    var responseBody = await response.Body.ReadAsStringAsync();
                    // Only this overload reads the API's error body, so rejection details appear
                    // in the console only when sending through here.
                    Console.WriteLine($"Erro ao enviar e-mail: {response.StatusCode} - {responseBody}");
                    return false; // Falha no envio do e-mail
                }
            }
            catch (Exception ex)
            {
                // Tratar qualquer exceção que ocorra e logar o erro
                Console.WriteLine(ex.Message);
                return false; // Retorna falso se houver uma exceção
            }
        }
    }
}
