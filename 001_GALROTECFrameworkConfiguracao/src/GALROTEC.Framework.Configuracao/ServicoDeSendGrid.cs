/*
 * Sends e-mail through the SendGrid client with four static entry points that differ only in how
 * they receive the message: loose parameters, a password-change template, a
 * System.Net.Mail.MailMessage, or an ObjetoDeEnvioDeEmail. Each call builds a new SendGridClient
 * from EmailSettings.SendGrid_APIKey, assembles the message with MailHelper.CreateSingleEmail,
 * converts any attachments into SendGrid attachments and awaits SendEmailAsync. The class keeps no
 * state of its own, so calls do not depend on each other. Success means the service answered 200
 * OK or 202 Accepted; any other status, or any exception including one caused by bad input, yields
 * false after a line is written to the console.
 */
using SendGrid;
using GALROTEC.Framework.Configuracao;
using System;
using SendGrid.Helpers.Mail;
using System.Net;
using System.IO;
using System.Net.Mail;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GALROTEC.Framework.Configuracao
{
    public class ServicoDeSendGrid
    {
        /// <summary>
        /// Sends the password-change message with the fixed subject "Alteração de senha", an empty
        /// plain-text part and the template as HTML; the sender is usuarioDoEmail itself, not the
        /// configured default sender.
        /// </summary>
        public static async Task<bool> EnvioDeEmailEsqueciMinhaSenha(
    string para,
    string usuarioDoEmail,
    string template,
    List<System.Net.Mail.Attachment> anexos = null
)
        {
            try
            {
                var client = new SendGridClient(EmailSettings.SendGrid_APIKey);

                var from = new SendGrid.Helpers.Mail.EmailAddress(usuarioDoEmail);
                var to = new SendGrid.Helpers.Mail.EmailAddress(para);
                var msg = MailHelper.CreateSingleEmail(from, to, "Alteração de senha", "", template);

                if (anexos != null)
                {
                    foreach (var anexo in anexos)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // CopyTo reads from the stream's current position, so a stream that
                            // was already read to its end produces an empty attachment.
                            anexo.ContentStream.CopyTo(ms);
                            byte[] fileBytes = ms.ToArray();
                            string base64 = Convert.ToBase64String(fileBytes);

                            // An attachment is shown inline only when both conditions hold:
                            // "logo.PNG" with ContentId "logo" lowers to ".png" and becomes
                            // inline, while the same file without a ContentId, or "nota.pdf" with
                            // one, stays a regular attachment.
                            var extensoesInline = new HashSet<string> { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".svg" };
                            // A name with no extension gives an empty string and a null name gives
                            // null; neither is in the set, so both fall to "attachment".
                            string extensaoArquivo = Path.GetExtension(anexo.Name)?.ToLower();

                            var sendGridAttachment = new SendGrid.Helpers.Mail.Attachment
                            {
                                Content = base64,
                                Filename = anexo.Name,
                                Type = anexo.ContentType.MediaType,
                                Disposition = extensoesInline.Contains(extensaoArquivo) && !string.IsNullOrEmpty(anexo.ContentId) ? "inline" : "attachment",
                                ContentId = anexo.ContentId
                            };

                            msg.AddAttachment(sendGridAttachment);
                        }
                    }
                }

                var response = await client.SendEmailAsync(msg);
                // A 202 Accepted means SendGrid took the message for sending, not that it was
                // delivered; statuses such as 400 or 401 return false here without logging the
                // response body.
                if (response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.OK)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Every failure, from a null attachment stream to a network error, ends here, so
                // callers see only false and the reason goes to the console.
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends an HTML message to one recipient; with remetente null the sender is
        /// EmailSettings.Sender shown as EmailSettings.SenderName, otherwise remetente is used with
        /// no display name.
        /// </summary>
        public static async Task<bool> EnviarEmail(
    string destino,
    string assunto,
    string mensagem,
    List<System.Net.Mail.Attachment> anexos = null,
    string remetente = null
)
        {
            try
            {
                var client = new SendGridClient(EmailSettings.SendGrid_APIKey);

                var from = remetente != null ? new SendGrid.Helpers.Mail.EmailAddress(remetente) : new SendGrid.Helpers.Mail.EmailAddress(EmailSettings.Sender, EmailSettings.SenderName);
                var to = new SendGrid.Helpers.Mail.EmailAddress(destino);
                // The plain-text part is the HTML with every tag removed, so "<p>Seu
                // <b>código</b></p>" becomes "Seu código"; because "." does not match a newline, a
                // tag split across lines is left in place, and a null mensagem throws here and
                // ends in the catch returning false.
                var msg = MailHelper.CreateSingleEmail(from, to, assunto, Regex.Replace(mensagem, "<.*?>", string.Empty), mensagem);

                if (anexos != null)
                {
                    foreach (var anexo in anexos)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            anexo.ContentStream.CopyTo(ms);
                            byte[] fileBytes = ms.ToArray();
                            string base64 = Convert.ToBase64String(fileBytes);

                            var extensoesInline = new HashSet<string> { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".svg" };
                            string extensaoArquivo = Path.GetExtension(anexo.Name)?.ToLower();

                            var sendGridAttachment = new SendGrid.Helpers.Mail.Attachment
                            {
                                Content = base64,
                                Filename = anexo.Name,
                                Type = anexo.ContentType.MediaType,
                                Disposition = extensoesInline.Contains(extensaoArquivo) && !string.IsNullOrEmpty(anexo.ContentId) ? "inline" : "attachment",
                                ContentId = anexo.ContentId
                            };

                            msg.AddAttachment(sendGridAttachment);
                        }
                    }
                }

                var response = await client.SendEmailAsync(msg);
                return response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies a MailMessage into a SendGrid message: the first To address is the main
        /// recipient, the remaining To, CC and BCC addresses are added with their display names,
        /// and Body is sent as HTML whatever IsBodyHtml says, with an empty plain-text part.
        /// </summary>
        public static async Task<bool> EnviarEmailComTemplate(MailMessage mail)
        {
            try
            {
                var client = new SendGridClient(EmailSettings.SendGrid_APIKey);

                var fromAddress = mail.From;
                var from = new SendGrid.Helpers.Mail.EmailAddress(fromAddress.Address, fromAddress.DisplayName);

                // An empty To collection throws here, as does a null From just above, and both end
                // in the catch returning false.
                var toAddress = mail.To[0];
                var to = new SendGrid.Helpers.Mail.EmailAddress(toAddress.Address, toAddress.DisplayName);

                var msg = MailHelper.CreateSingleEmail(from, to, mail.Subject, "", mail.Body);
                foreach (var destino in mail.To.Skip(1)) msg.AddTo(destino.Address, destino.DisplayName);
                foreach (var copia in mail.CC) msg.AddCc(copia.Address, copia.DisplayName);
                foreach (var copiaOculta in mail.Bcc) msg.AddBcc(copiaOculta.Address, copiaOculta.DisplayName);

                if (mail.Attachments != null && mail.Attachments.Count > 0)
                {
                    foreach (var anexo in mail.Attachments)
                    {
                        using (var ms = new MemoryStream())
                        {
                            anexo.ContentStream.CopyTo(ms);
                            byte[] fileBytes = ms.ToArray();
                            string base64 = Convert.ToBase64String(fileBytes);

                            var extensoesInline = new HashSet<string> { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".svg" };
                            string extensaoArquivo = Path.GetExtension(anexo.Name)?.ToLower();

                            var sendGridAttachment = new SendGrid.Helpers.Mail.Attachment
                            {
                                Content = base64,
                                Filename = anexo.Name,
                                Type = anexo.ContentType.MediaType,
                                Disposition = extensoesInline.Contains(extensaoArquivo) && !string.IsNullOrEmpty(anexo.ContentId) ? "inline" : "attachment",
                                ContentId = anexo.ContentId
                            };

                            msg.AddAttachment(sendGridAttachment);
                        }
                    }
                }

                var response = await client.SendEmailAsync(msg);
                return response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends an ObjetoDeEnvioDeEmail: to[0] is the main recipient and the rest of to, cc and
        /// bcc are added as bare addresses, with a null cc or bcc treated as an empty list.
        /// </summary>
        public static async Task<bool> EnviarEmail(ObjetoDeEnvioDeEmail email)
        {
            try
            {
                var client = new SendGridClient(EmailSettings.SendGrid_APIKey);

                var from = new SendGrid.Helpers.Mail.EmailAddress(email.sender);
                var to = new SendGrid.Helpers.Mail.EmailAddress(email.to[0]);
                var msg = MailHelper.CreateSingleEmail(from, to, email.subject, "", email.html_body);
                foreach (var destino in email.to.Skip(1)) msg.AddTo(destino);
                foreach (var copia in email.cc ?? []) msg.AddCc(copia);
                foreach (var copiaOculta in email.bcc ?? []) msg.AddBcc(copiaOculta);

                if (email.attachments != null && email.attachments.Any())
                {
                    foreach (var anexo in email.attachments)
                    {
                        var extensoesInline = new HashSet<string> { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".svg" };
                        string extensaoArquivo = Path.GetExtension(anexo.filename)?.ToLower();

                        // fileblob goes into Content unchanged, so it must already be base64 text
                        // as SendGrid expects; unlike the other overloads, no stream is read here.
                        var sendGridAttachment = new SendGrid.Helpers.Mail.Attachment
                        {
                            Content = anexo.fileblob,
                            Filename = anexo.filename,
                            Type = anexo.mimetype,
                            Disposition = extensoesInline.Contains(extensaoArquivo) && !string.IsNullOrEmpty(anexo.contentId) ? "inline" : "attachment",
                            ContentId = anexo.contentId
                        };

                        msg.AddAttachment(sendGridAttachment);
                    }
                }

                var response = await client.SendEmailAsync(msg);
                if (response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
                else
                {
                    // Only this overload reads the body of a failed response, logging for example
                    // "Erro ao enviar e-mail: BadRequest - " followed by the text SendGrid
                    // returned.
                    var responseBody = await response.Body.ReadAsStringAsync();
                    Console.WriteLine($"Erro ao enviar e-mail: {response.StatusCode} - {responseBody}");
                    return false;
                }
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.Message);
                return false;
            }
        }
    }
}
