/*
 * Sends HTML e-mail either through System.Net.Mail SMTP clients or through an HTTP JSON API whose
 * base address and key come from SMTP2GOAPI, and builds HTML bodies for a few notification
 * templates. The simple overloads build or take a MailMessage and send it through a client pointed
 * at a given host and port, a parameterless SmtpClient, or a client the caller supplies. The
 * ObjetoDeEnvioDeEmail overloads choose the route per message: an empty ServidorDoEmail means the
 * API, anything else means a direct SMTP connection with a decrypted password. The single-message
 * API path posts the message and then polls an activity search until a final event appears or a
 * minute passes, while the batch path only posts and records one SituacaoDeEnvioDeEmail per
 * message, which VerificarEmails later turns into verification records. Results come back as
 * Boolean returns, out parameters carrying an EnumeradorDeRetornoDeEmailSMTP2GO value and a
 * message, or console output, depending on the overload.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using System.Threading;

namespace GALROTEC.Framework.Configuracao
{
    /// <summary>
    /// Holds only static methods and one private nested type, so callers never create an instance;
    /// the only values read across calls come from the static SMTP2GOAPI and EmailSettings members.
    /// </summary>
    public class ServicoDeEmail
    {
        /// <summary>
        /// Request body for the activity search call; JsonConvert writes the lowercase property
        /// names unchanged as JSON keys, so renaming a property changes the request the API
        /// receives.
        /// </summary>
        private class BuscarStatusJSon
        {
            /// <summary>
            /// The private parameterless constructor forces callers through the e-mail id
            /// constructor, so every instance carries the API key and the search settings.
            /// </summary>
            private BuscarStatusJSon() { }

            public BuscarStatusJSon(String emailId)
            {
                // Copies the static key when the object is built; a key changed later in
                // SMTP2GOAPI only affects instances built afterwards.
                api_key = SMTP2GOAPI.api_key;
                search = emailId;
                // Callers read only events[0] from the search response, which matches these
                // settings that ask for a single latest entry.
                only_latest = true;
                limit = 1;
            }

            public String api_key { get; set; }
            public String search { get; set; }
            public Boolean only_latest { get; set; }
            public Int32 limit { get; set; }
        }

        /// <summary>
        /// Método para enviar email de esqueci minha senha.
        /// </summary>
        /// <param name="para">Endereço de e-mail do destinatário</param>
        /// <param name="servidorDoEmail">Host com base na smtp</param>
        /// <param name="porta">Porta base da smtp</param>
        /// <param name="usuarioDoEmail">Informar o usuario, normalmente a mesma coisa do remetente</param>
        /// <param name="senhaDoEmail">Senha do servidor smtp</param>
        /// <param name="conexaoSeguraDoEmail">True -> Ssl : False -> NoSsl</param>
        /// <param name="template">Informa a mensagem/Template. Pode enviar com tags (HTML)</param>
        /// <param name="anexos">Informe os anexos caso necessário</param>
        public static Boolean EnvioDeEmailEsqueciMinhaSenha
        (
            String para,
            String servidorDoEmail,
            int? porta,
            String usuarioDoEmail,
            String senhaDoEmail,
            Boolean conexaoSeguraDoEmail,
            String template,
            List<Attachment> anexos = null
        )
        {
            // Both references are declared outside the try, and any failure from here to Send is
            // caught below and reported as false. This includes a null porta, which makes
            // porta.Value throw InvalidOperationException.
            SmtpClient smtpClient = null;          
            MailMessage mail = null;

            try
            {
                // The client is bound to the given host and port; EnableSsl below has to match
                // what that port expects, otherwise Send fails and the method returns false.
                smtpClient = new SmtpClient(servidorDoEmail, porta.Value);
                // The same account authenticates and becomes the From address below, so
                // usuarioDoEmail must be a valid e-mail address. Otherwise the MailMessage
                // constructor throws FormatException and the method returns false.
                smtpClient.Credentials = new NetworkCredential(usuarioDoEmail, senhaDoEmail);
                smtpClient.EnableSsl = conexaoSeguraDoEmail;

                // The subject is fixed. The template becomes the body unchanged, and UTF-8 body
                // encoding keeps accented characters intact.
                mail = new MailMessage(usuarioDoEmail, para, "Alteração de senha", template) 
                {
                    BodyEncoding = Encoding.UTF8  
                };
                // Attachments are added by reference, so the caller's Attachment objects and their
                // streams become part of this message.
                if (anexos != null)
                {
                    foreach (Attachment item in anexos)
                    {
                        mail.Attachments.Add(item);
                    }
                }
                // Marks the body as HTML so tags in the template are rendered rather than shown as
                // text.
                mail.IsBodyHtml = true;

                // The using disposes the client right after its single Send, closing its
                // connection; a new client is built on every call.
                using (smtpClient)
                    smtpClient.Send(mail);

                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the console; the caller sees just false and
                // cannot tell a connection error from a bad address.
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Metodo com a possibilidade de enviar mais de um email, com as mensagens. Você pode enviar em forma de HTML ou Texto comum.
        /// </summary>
        /// <param name="destino">Endereço de e-mail do destinatário.</param>
        /// <param name="assunto">Assunto que será apresentado no e-mail.</param>
        /// <param name="mensagem">Mensagem(conteúdo) que será apresentado no e-mail.</param>
        /// <param name="servidorSMTP">Caso não informe a porta, o valor default é 25, não seja definido</param>
        public static Boolean EnviarEmail
        (
            String destino, string assunto, string mensagem, string servidorSMTP = "", int porta = 25,
            List<Attachment> anexos = null, string remetente = null, string usuarioDoEmail = null, string senhaDoEmail = null, Boolean conexaoSeguraDoEmail = false
        )
        {

            // Unlike its sibling helpers, this overload lets failures propagate: the catch only
            // rethrows. A true return therefore means Send completed, and any error reaches the
            // caller as the original exception.
            try
            {
                MailMessage mail = new MailMessage();
                SmtpClient smtpClient;

                // server need be default
                if (!string.IsNullOrEmpty(servidorSMTP))
                {
                    // porta is used only together with an explicit host. When servidorSMTP is null
                    // or empty, the parameterless client is used and porta is ignored; for
                    // example, ("", 587) still ends up on the client's default settings.
                    smtpClient = new SmtpClient(servidorSMTP, porta);
                }
                else
                {
                    smtpClient = new SmtpClient();
                }

                // A non-null remetente replaces the configured sender entirely, including its
                // display name. An empty string is not null, so it reaches MailAddress, which
                // throws ArgumentException.
                mail.From = remetente != null ? new MailAddress(remetente) : new MailAddress(EmailSettings.Sender, EmailSettings.SenderName);

                mail.To.Add(destino);

                mail.Subject = assunto;
                mail.Body = mensagem;
                mail.IsBodyHtml = true;

                if (anexos != null)
                {
                    foreach (Attachment anexo in anexos)
                    {
                        mail.Attachments.Add(anexo);
                    }
                }

                //adicona as credenciais
                if (!string.IsNullOrEmpty(usuarioDoEmail))
                {
                    // Credentials are set only when a user name is given; with no user name, this
                    // method assigns no credentials to the client.
                    smtpClient.Credentials = new NetworkCredential(usuarioDoEmail, senhaDoEmail);
                }

                // EnableSsl is applied on both client paths, so passing true with the
                // parameterless client also turns on TLS for the default host.
                smtpClient.EnableSsl = conexaoSeguraDoEmail;
                using (smtpClient)
                    smtpClient.Send(mail);

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        ///O email será enviado em modo padrão, formato HTML.
        /// </summary>
        /// <param name="servidorSMTP">Caso não informe o servidor, será executado na modalidade default</param>
        /// <param name="porta">A porta precisa ser informada junto com o servidor</param>
        public static Boolean EnviarEmailHtml(String destino, string assunto, string mensagem, string servidorSMTP = "", int porta = 25)
        {
            // Reports failure as false after printing the message instead of throwing. It takes no
            // attachments or credentials, and the sender always comes from EmailSettings.
            try
            {
                MailMessage mail = new MailMessage();

                SmtpClient smtpClient;

                // server need be default
                if (!string.IsNullOrEmpty(servidorSMTP))
                {
                    smtpClient = new SmtpClient(servidorSMTP, porta);
                }
                else
                {
                    smtpClient = new SmtpClient();
                }

                // Sender address and display name come from EmailSettings. If Sender is null or
                // empty, MailAddress throws and the method returns false.
                mail.From = new MailAddress(EmailSettings.Sender, EmailSettings.SenderName);
                mail.To.Add(destino);

                mail.Subject = assunto;
                mail.Body = mensagem;
                mail.IsBodyHtml = true;

                using (smtpClient)
                    smtpClient.Send(mail);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Same flow as EnviarEmailHtml plus optional attachments. The body is the template exactly
        /// as passed, with no substitution, so any # tokens in it must already be filled in.
        /// </summary>
        public static Boolean EnviarEmailComTemplate(String destino, String assunto, String template, List<Attachment> anexos = null, string servidorSMTP = "", int porta = 25)
        {
            try
            {
                MailMessage mail = new MailMessage();
                SmtpClient smtpClient;

                // server need be default
                if (!string.IsNullOrEmpty(servidorSMTP))
                {
                    smtpClient = new SmtpClient(servidorSMTP, porta);
                }
                else
                {
                    smtpClient = new SmtpClient();
                }

                // Attachments are added before From is set. The order has no effect on the
                // outcome, because a failure at any step is caught and returns false.
                if (anexos != null)
                {
                    foreach (Attachment item in anexos)
                    {
                        mail.Attachments.Add(item);
                    }
                }
                mail.From = new MailAddress(EmailSettings.Sender, EmailSettings.SenderName);
                mail.To.Add(destino);

                mail.Subject = assunto;
                mail.Body = template;

                mail.IsBodyHtml = true;

                using (smtpClient)
                    smtpClient.Send(mail);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends a MailMessage the caller has already built. Only IsBodyHtml is forced to true,
        /// overriding whatever the caller chose; From, recipients and attachments are used as
        /// given.
        /// </summary>
        public static Boolean EnviarEmailComTemplate(MailMessage mail, String servidorSMTP = "", int porta = 25)
        {
            try
            {
                SmtpClient smtpClient;

                // server need be default
                if (!string.IsNullOrEmpty(servidorSMTP))
                {
                    smtpClient = new SmtpClient(servidorSMTP, porta);
                }
                else
                {
                    smtpClient = new SmtpClient();
                }
                mail.IsBodyHtml = true;

                // Only the client created here is disposed; the caller's MailMessage stays
                // undisposed and can still be inspected after the call.
                using (smtpClient)
                    smtpClient.Send(mail);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Uses a client owned by the caller and does not dispose it, so one configured client can
        /// serve several calls. A null client is replaced by a parameterless one.
        /// </summary>
        public static Boolean EnviarEmailComTemplate(MailMessage mail, SmtpClient servidorSMTP)
        {
            try
            {
                if (servidorSMTP == null)
                    servidorSMTP = new SmtpClient();

                mail.IsBodyHtml = true;

                servidorSMTP.Send(mail);
            }
            catch (SmtpException e)
            {
                // Only SmtpException becomes false. Other exceptions propagate to the caller, such
                // as the InvalidOperationException Send raises for a message without recipients.
                Console.WriteLine(e.Message);
                return false;
            }

            // Reached only when Send returned without throwing.
            return true;
        }
        /// <summary>
        /// Variant that also returns the error text. erro starts out empty, so a true result always
        /// comes with String.Empty.
        /// </summary>
        public static Boolean EnviarEmailComTemplate(MailMessage mail, SmtpClient servidorSMTP, out String erro)
        {
            // An out parameter must be assigned on every path; setting it first covers the success
            // path without a second assignment.
            erro = String.Empty;

            try
            {
                if (servidorSMTP == null)
                    servidorSMTP = new SmtpClient();

                mail.IsBodyHtml = true;

                servidorSMTP.Send(mail);
            }
            catch (SmtpException e)
            {
                Console.WriteLine(e.Message);
                erro = e.Message;

                // The inner message is appended with no separator; for example, "Failure sending
                // mail." plus "Unable to connect" gives "Failure sending mail.Unable to connect".
                if (e.InnerException != null)
                    erro = erro + e.InnerException.Message;

                return false;
            }
            catch (Exception e)
            {
                // Every other exception from the try block is handled the same way, so this
                // overload reports those failures through false and erro instead of letting them
                // propagate.
                Console.WriteLine(e.Message);
                erro = e.Message;

                if (e.InnerException != null)
                    erro = erro + e.InnerException.Message;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Enviar E-mail
        /// </summary>
        /// <param name="email">Objeto Acompanhado dos campos necessárias para o envio do email</param>
        public static Boolean EnviarEmail(ObjetoDeEnvioDeEmail email, out EnumeradorDeRetornoDeEmailSMTP2GO retornoDoEmail, out String mensagemDoEmail)
        {
            // Tentar enviar E-mail pela api SMTP2GO.com
            if (String.IsNullOrEmpty(email.ServidorDoEmail))
            {
                // Reached when ServidorDoEmail is null or empty; any other value skips to the SMTP
                // block below. The whole API branch sits in this try, so network errors, JSON
                // errors and a missing field in a dynamic result all end as erroAPI with the
                // exception message.
                try
                {
                    // The whole ObjetoDeEnvioDeEmail is serialized, and its lowercase member
                    // names, such as to, sender and html_body, become the request keys.
                    var json = JsonConvert.SerializeObject(email);

                    // One HttpClient is created for this call and disposed when the block ends.
                    // Every request is waited on with .Result, so the calling thread blocks for
                    // each round trip.
                    using (var httpClient = new HttpClient())
                    {
                        var response = httpClient.PostAsync(SMTP2GOAPI.api_path + "/email/send", new StringContent(json, Encoding.UTF8, "application/json")).Result;
                        // Only status 200 counts as accepted. Any other code skips the polling and
                        // falls through to the API error return after this block.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            // The response is parsed as dynamic, so a body without data.email_id
                            // fails at run time, and the catch below handles that failure.
                            dynamic result = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);

                            // The id from the send response becomes the search term in every poll
                            // request.
                            var searchParam = new BuscarStatusJSon(emailId: result.data.email_id.ToString());
                            // searchResult turns true only when a final event is seen. The loop
                            // also ends when the deadline passes, and the code after the loop
                            // reads the event either way.
                            var searchResult = false;
                            // The deadline is one minute from now. With a 2 s sleep per round,
                            // that allows about 30 search requests at most, and fewer when
                            // requests are slow.
                            var limiteDaEspera = DateTime.Now.AddMinutes(1);

                            // esperar e-mail ser enviado, no máximo até o limite da espera.
                            while (!searchResult && DateTime.Now < limiteDaEspera)
                            {
                                // Each round reposts the same search body. A non-200 reply leaves
                                // result unchanged, and the loop tries again after the sleep.
                                response = httpClient.PostAsync(SMTP2GOAPI.api_path + "/activity/search", new StringContent(JsonConvert.SerializeObject(searchParam), Encoding.UTF8, "application/json")).Result;
                                if (response.StatusCode == HttpStatusCode.OK)
                                {
                                    // result is reassigned here, so after the loop it holds the
                                    // last successful search response rather than the send
                                    // response, as long as at least one search returned 200.
                                    result = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);

                                    // Polling stops once at least one event exists and the first
                                    // one is no longer processed; while it still reads processed,
                                    // the message counts as in flight and polling continues.
                                    if (result.total_events > 0 && result.data.events[0].@event != EnumeradorDeRetornoDeEmailSMTP2GO.processed)
                                    {
                                        searchResult = true;
                                    }
                                }
                                // The sleep also runs after the stop condition is met, so a
                                // successful lookup still costs one extra 2 s pause before
                                // returning.
                                Thread.Sleep(2000); // não faz muito sentido fazer requisições rápidas demais
                            }

                            // o que aconteceu?
                            var retornoSMTP = (string)result.data.events[0].@event;
                            // The event text is lowercased to match the lowercase enum member
                            // names; for example, "Delivered" parses as delivered. If the minute
                            // ran out while the event still read processed, that value parses and
                            // lands in the default branch, returning false.
                            if (Enum.TryParse(typeof(EnumeradorDeRetornoDeEmailSMTP2GO), retornoSMTP.ToLower(), out var retornoConvertido))
                            {
                                // E-mail processado. Retornar sucesso ou falha
                                var retornoTratado = (EnumeradorDeRetornoDeEmailSMTP2GO)retornoConvertido;
                                switch (retornoTratado)
                                {
                                    // These event kinds all count as success. Any other parsed
                                    // value is reported as a delivery failure and keeps that value
                                    // in retornoDoEmail.
                                    case EnumeradorDeRetornoDeEmailSMTP2GO.delivered:
                                    case EnumeradorDeRetornoDeEmailSMTP2GO.unsubscribed:
                                    case EnumeradorDeRetornoDeEmailSMTP2GO.resubscribed:
                                    case EnumeradorDeRetornoDeEmailSMTP2GO.opend:
                                    case EnumeradorDeRetornoDeEmailSMTP2GO.clicked:
                                        retornoDoEmail = retornoTratado;
                                        mensagemDoEmail = "E-mail enviado";
                                        return true;
                                    default:
                                        retornoDoEmail = retornoTratado;
                                        mensagemDoEmail = "Não foi possível entregar o e-mail.";
                                        return false;
                                }
                            }
                            else
                            {
                                // An event name the enum does not know is treated as success and
                                // reported as delivered. The raw text is appended to the message
                                // so it is not lost.
                                retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.delivered;
                                mensagemDoEmail = "E-mail enviado. Retorno: " + retornoSMTP;
                                return true;
                            }
                        }

                        //Erro na API
                        retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.erroAPI;
                        // Reached only when the initial send returned a non-200 status. The
                        // message carries the HttpStatusCode name, such as BadRequest, followed by
                        // the raw response body.
                        var msgErro = response.Content?.ReadAsStringAsync()?.Result;
                        mensagemDoEmail = string.Format("Erro na API - Status: {0} - Erro: {1}", response.StatusCode, msgErro);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // retornoDoEmail is an out parameter, so this path must assign it too. Any
                    // exception in the API branch becomes erroAPI with its message.
                    retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.erroAPI;
                    mensagemDoEmail = ex.Message;
                    return false;
                }
            }

            // Enviar E-mail com o próprio servidor
            try
            {
                // Start of the direct SMTP path. All to addresses are joined with commas into one
                // string, which MailMessage parses back into separate recipients. html_body is
                // used as the Body and also wrapped in an HTML alternate view below.
                MailMessage mail = new MailMessage(email.sender, string.Join(",", email.to), email.subject, email.html_body);
                mail.BodyEncoding = Encoding.UTF8;
                // This HTML view also holds the inline resources built from attachments in the
                // loop further down.
                AlternateView avHtml = AlternateView.CreateAlternateViewFromString(email.html_body, Encoding.UTF8, "text/html");

                // Quoted-printable keeps mostly-ASCII HTML readable and encodes accented
                // characters as =XX sequences.
                avHtml.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;

                // A plain-text view is added only when text_body has content, giving clients
                // without HTML support a fallback.
                if (!string.IsNullOrEmpty(email.text_body))
                {
                    AlternateView avText = AlternateView.CreateAlternateViewFromString(email.text_body, Encoding.UTF8, "text/plain");
                    avText.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;

                    mail.AlternateViews.Add(avText);
                }

                // cc and bcc may be null or empty. Otherwise they are joined with commas and
                // parsed into separate addresses, like the to list.
                if (email.cc != null && email.cc.Length > 0)
                    mail.CC.Add(string.Join(",", email.cc));
                if (email.bcc != null && email.bcc.Length > 0)
                    mail.Bcc.Add(string.Join(",", email.bcc));

                // custom_headers and attachments are enumerated without null checks, so both must
                // be non-null (empty is fine). A null collection throws NullReferenceException,
                // which is reported as erroAPI.
                foreach (var item in email.custom_headers)
                {
                    mail.Headers.Add(item.header, item.value);
                }

                foreach (var anexos in email.attachments)
                {
                    // fileblob must be valid Base64; otherwise Convert throws FormatException,
                    // which the generic catch maps to erroAPI.
                    var arquivoBinario = new MemoryStream(Convert.FromBase64String(anexos.fileblob));
                    // Attachments become inline resources of the HTML view, not regular
                    // attachments. ContentId and the cid: link both use the file name, so HTML
                    // with src='cid:Logo.png' shows the resource whose filename is Logo.png.
                    LinkedResource img = new LinkedResource(arquivoBinario, anexos.mimetype);
                    img.ContentId = anexos.filename ?? "";
                    img.TransferEncoding = System.Net.Mime.TransferEncoding.Base64;
                    // ContentType.Name gives the part a file name; a null filename becomes an
                    // empty name here.
                    img.ContentType.Name = anexos.filename ?? "";
                    img.ContentLink = new Uri("cid:" + anexos.filename);

                    avHtml.LinkedResources.Add(img);
                }

                // The HTML view is added after the optional text view. In multipart/alternative
                // the last part is the preferred one, so HTML-capable clients show the HTML.
                mail.AlternateViews.Add(avHtml);

                // Porta must have a value on this path; a null Porta throws
                // InvalidOperationException from .Value, which is reported as erroAPI.
                SmtpClient smtpClient = new SmtpClient(email.ServidorDoEmail, email.Porta.Value);

                // SenhaDoEmail goes through DescriptografarCriptografiaSimples before use, so it
                // must hold the form that method reverses, not the plain password.
                smtpClient.Credentials = new NetworkCredential(email.UsuarioDoEmail, new ServicoDeCriptografia().DescriptografarCriptografiaSimples(email.SenhaDoEmail));
                smtpClient.EnableSsl = email.ConexaoSeguraDoEmail;

                mail.IsBodyHtml = true;

                // Disposing the client after its single Send closes the connection; every call
                // opens a new one.
                using (smtpClient)
                    smtpClient.Send(mail);
            }
            catch (SmtpFailedRecipientException ex)
            {
                // SmtpFailedRecipientException derives from SmtpException, so its catch has to
                // come first. Both are reported as rejected, while any other error becomes
                // erroAPI.
                retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.rejected;
                mensagemDoEmail = ex.Message;
                return false;
            }
            catch (SmtpException ex)
            {
                retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.rejected;
                mensagemDoEmail = ex.Message;
                return false;
            }
            catch (Exception ex)
            {
                retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.erroAPI;
                mensagemDoEmail = ex.Message;
                return false;
            }

            // Reached only when Send completes. The direct path makes no later status check, so
            // acceptance by the server is reported as delivered.
            retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.delivered;
            mensagemDoEmail = "E-mail enviado";
            return true;
        }

        /// <summary>
        /// Enviar E-mail
        /// </summary>
        /// <param name="email">Objeto Acompanhado dos campos necessárias para o envio do email</param>
        public static List<SituacaoDeEnvioDeEmail> EnviarEmails(List<ObjetoDeEnvioDeEmail> emails)
        {
            // Batch variant without delivery tracking. Each message adds one
            // SituacaoDeEnvioDeEmail in input order, and a failure in one message is recorded
            // while the loop moves on to the next.
            var situacoesDeEnvioDeEmail = new List<SituacaoDeEnvioDeEmail>();

            foreach (var email in emails)
            {
                // Tentar enviar E-mail pela api SMTP2GO.com
                if (String.IsNullOrEmpty(email.ServidorDoEmail))
                {
                    try
                    {
                        var json = JsonConvert.SerializeObject(email);

                        // A separate HttpClient is created and disposed for each message in the
                        // batch.
                        using (var httpClient = new HttpClient())
                        {
                            // Only the send request is made and no polling happens here. The
                            // returned email_id is kept in the result entry so the delivery can be
                            // looked up later.
                            var response = httpClient.PostAsync(SMTP2GOAPI.api_path + "/email/send", new StringContent(json, Encoding.UTF8, "application/json")).Result;
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                dynamic result = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);

                                // Email records only the first to address, so each message needs
                                // at least one recipient. A message with several recipients is
                                // reported under the first one alone.
                                situacoesDeEnvioDeEmail.Add(new SituacaoDeEnvioDeEmail()
                                {
                                    Email = email.to[0],
                                    EmailId = result.data.email_id.ToString(),
                                    Situacao = true
                                });
                            }
                            else
                            {
                                // Non-200 replies are recorded as failures with an empty EmailId;
                                // the response body is not read.
                                situacoesDeEnvioDeEmail.Add(new SituacaoDeEnvioDeEmail()
                                {
                                    Email = email.to[0],
                                    EmailId = string.Empty,
                                    Situacao = false
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception text goes only to the console; the result entry carries no
                        // error message.
                        Console.WriteLine(ex.Message);
                        situacoesDeEnvioDeEmail.Add(new SituacaoDeEnvioDeEmail()
                        {
                            Email = email.to[0],
                            EmailId = string.Empty,
                            Situacao = false
                        });
                    }
                }
                // Enviar E-mail com o próprio servidor
                else
                {
                    try
                    {
                        // This SMTP path differs from EnviarEmail: no alternate views are built,
                        // and attachments go in as regular file attachments rather than inline cid
                        // resources.
                        MailMessage mail = new MailMessage(email.sender, string.Join(",", email.to), email.subject, email.html_body);
                        mail.BodyEncoding = Encoding.UTF8;

                        if (email.cc != null && email.cc.Length > 0)
                            mail.CC.Add(string.Join(",", email.cc));
                        if (email.bcc != null && email.bcc.Length > 0)
                            mail.Bcc.Add(string.Join(",", email.bcc));

                        foreach (var item in email.custom_headers)
                        {
                            mail.Headers.Add(item.header, item.value);
                        }

                        foreach (var anexos in email.attachments)
                        {
                            var arquivoBinario = new MemoryStream(Convert.FromBase64String(anexos.fileblob));
                            // The mimetype field is not used here; only the decoded stream and
                            // filename go into the Attachment.
                            var att = new System.Net.Mail.Attachment(arquivoBinario, anexos.filename);

                            mail.Attachments.Add(att);
                        }

                        // Porta.Value throws when Porta is null, and the bare catch below records
                        // that as a failed send.
                        SmtpClient smtpClient = new SmtpClient(email.ServidorDoEmail, email.Porta.Value);

                        // As in EnviarEmail, the stored password is passed through
                        // DescriptografarCriptografiaSimples before it reaches the credentials.
                        smtpClient.Credentials = new NetworkCredential(email.UsuarioDoEmail, new ServicoDeCriptografia().DescriptografarCriptografiaSimples(email.SenhaDoEmail));
                        smtpClient.EnableSsl = email.ConexaoSeguraDoEmail;

                        mail.IsBodyHtml = true;

                        using (smtpClient)
                            smtpClient.Send(mail);

                        // EmailId holds the marker "servidorProprio" instead of an id.
                        // VerificarEmails searches for that text to tell SMTP results from API
                        // results.
                        situacoesDeEnvioDeEmail.Add(new SituacaoDeEnvioDeEmail()
                        {
                            Email = email.to[0],
                            EmailId = "servidorProprio",
                            Situacao = true
                        });                     
                    }
                    catch
                    {
                        // The bare catch swallows every error, so an SMTP failure leaves no
                        // message anywhere; only Situacao false records it.
                        situacoesDeEnvioDeEmail.Add(new SituacaoDeEnvioDeEmail()
                        {
                            Email = email.to[0],
                            EmailId = "servidorProprio",
                            Situacao = false
                        });
                    }
                }
            }

            return situacoesDeEnvioDeEmail;
        }

        /// <summary>
        /// Enviar E-mail
        /// </summary>
        /// <param name="email">Objeto Acompanhado dos campos necessárias para o envio do email</param>
        public static Boolean EnviarEmail(ObjetoDeEnvioDeEmail email, CancellationToken token, out EnumeradorDeRetornoDeEmailSMTP2GO retornoDoEmail, out String mensagemDoEmail)
        {
            // Tentar enviar E-mail pela api SMTP2GO.com
            if (String.IsNullOrEmpty(email.ServidorDoEmail))
            {
                // Same flow as the overload without a token. The cancellation checks sit inside
                // this try, so a cancelled token raises OperationCanceledException, which the
                // catch below turns into erroAPI with the cancellation message instead of letting
                // it propagate.
                try
                {
                    var json = JsonConvert.SerializeObject(email);

                    using (var httpClient = new HttpClient())
                    {
                        // The initial send has no cancellation check, so a token cancelled before
                        // the call still lets the message go out. The first check happens only
                        // after a 200 reply.
                        var response = httpClient.PostAsync(SMTP2GOAPI.api_path + "/email/send", new StringContent(json, Encoding.UTF8, "application/json")).Result;
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            dynamic result = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);

                            // The returned id seeds the search body used by every poll, exactly as
                            // in the overload without a token.
                            var searchParam = new BuscarStatusJSon(emailId: result.data.email_id.ToString());
                            var searchResult = false;
                            var limiteDaEspera = DateTime.Now.AddMinutes(1);

                            // esperar e-mail ser enviado, no máximo até o limite da espera.
                            token.ThrowIfCancellationRequested();
                            while (!searchResult && DateTime.Now < limiteDaEspera)
                            {
                                response = httpClient.PostAsync(SMTP2GOAPI.api_path + "/activity/search", new StringContent(JsonConvert.SerializeObject(searchParam), Encoding.UTF8, "application/json")).Result;
                                if (response.StatusCode == HttpStatusCode.OK)
                                {
                                    result = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);

                                    // The stop rule is the same: at least one event, and the first
                                    // one past processed.
                                    if (result.total_events > 0 && result.data.events[0].@event != EnumeradorDeRetornoDeEmailSMTP2GO.processed)
                                    {
                                        searchResult = true;
                                    }
                                }
                                // Cancellation is noticed after the current search finishes. A
                                // cancel during the 2 s sleep is seen only after the next search
                                // request, and not at all if the deadline ends the loop first.
                                token.ThrowIfCancellationRequested();
                                Thread.Sleep(2000); // não faz muito sentido fazer requisições rápidas demais
                            }

                            // o que aconteceu?
                            var retornoSMTP = (string)result.data.events[0].@event;
                            // The event text is lowercased and mapped to success or failure as in
                            // the overload without a token.
                            if (Enum.TryParse(typeof(EnumeradorDeRetornoDeEmailSMTP2GO), retornoSMTP.ToLower(), out var retornoConvertido))
                            {
                                // E-mail processado. Retornar sucesso ou falha
                                var retornoTratado = (EnumeradorDeRetornoDeEmailSMTP2GO)retornoConvertido;
                                switch (retornoTratado)
                                {
                                    case EnumeradorDeRetornoDeEmailSMTP2GO.delivered:
                                    case EnumeradorDeRetornoDeEmailSMTP2GO.unsubscribed:
                                    case EnumeradorDeRetornoDeEmailSMTP2GO.resubscribed:
                                    case EnumeradorDeRetornoDeEmailSMTP2GO.opend:
                                    case EnumeradorDeRetornoDeEmailSMTP2GO.clicked:
                                        retornoDoEmail = retornoTratado;
                                        mensagemDoEmail = "E-mail enviado";
                                        return true;
                                    default:
                                        retornoDoEmail = retornoTratado;
                                        mensagemDoEmail = "Não foi possível entregar o e-mail.";
                                        return false;
                                }
                            }
                            else
                            {
                                // Unknown event names again count as delivered, with the raw text
                                // kept in the message.
                                retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.delivered;
                                mensagemDoEmail = "E-mail enviado. Retorno: " + retornoSMTP;
                                return true;
                            }
                        }

                        //Erro na API
                        retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.erroAPI;
                        // The null-conditional reads mean a response without content gives an
                        // empty error text in the formatted message.
                        var msgErro = response.Content?.ReadAsStringAsync()?.Result;
                        mensagemDoEmail = string.Format("Erro na API - Status: {0} - Erro: {1}", response.StatusCode, msgErro);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.erroAPI;
                    mensagemDoEmail = ex.Message;
                    return false;
                }
            }

            // Enviar E-mail com o próprio servidor
            try
            {
                // The SMTP branch has no cancellation checks; once reached, the send runs to
                // completion.
                MailMessage mail = new MailMessage(email.sender, string.Join(",", email.to), email.subject, email.html_body);
                mail.BodyEncoding = Encoding.UTF8;
                AlternateView avHtml = AlternateView.CreateAlternateViewFromString(email.html_body, Encoding.UTF8, "text/html");

                avHtml.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;

                if (!string.IsNullOrEmpty(email.text_body))
                {
                    AlternateView avText = AlternateView.CreateAlternateViewFromString(email.text_body, Encoding.UTF8, "text/plain");
                    avText.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;

                    mail.AlternateViews.Add(avText);
                }

                // cc and bcc entries are added one at a time here. Add still parses each string,
                // so an entry containing commas yields several addresses.
                if (email.bcc != null && email.bcc.Length > 0)
                {
                    foreach (var item in email.bcc)
                    {
                        mail.Bcc.Add(item);
                    }
                }

                if (email.cc != null && email.cc.Length > 0)
                {
                    foreach (var item in email.cc)
                    {
                        mail.CC.Add(item);
                    }
                }

                foreach (var item in email.custom_headers)
                {
                    mail.Headers.Add(item.header, item.value);
                }

                // Attachments again become inline resources keyed by filename, so cid: references
                // in html_body resolve by file name.
                foreach (var anexos in email.attachments)
                {
                    var arquivoBinario = new MemoryStream(Convert.FromBase64String(anexos.fileblob));
                    LinkedResource img = new LinkedResource(arquivoBinario, anexos.mimetype);
                    img.ContentId = anexos.filename ?? "";
                    img.TransferEncoding = System.Net.Mime.TransferEncoding.Base64;
                    img.ContentType.Name = anexos.filename ?? "";
                    img.ContentLink = new Uri("cid:" + anexos.filename);

                    avHtml.LinkedResources.Add(img);
                }

                mail.AlternateViews.Add(avHtml);

                // Porta must have a value and SenhaDoEmail must be in the form
                // DescriptografarCriptografiaSimples reverses, as in the overload without a token.
                SmtpClient smtpClient = new SmtpClient(email.ServidorDoEmail, email.Porta.Value);

                smtpClient.Credentials = new NetworkCredential(email.UsuarioDoEmail, new ServicoDeCriptografia().DescriptografarCriptografiaSimples(email.SenhaDoEmail));
                smtpClient.EnableSsl = email.ConexaoSeguraDoEmail;

                mail.IsBodyHtml = true;

                using (smtpClient)
                    smtpClient.Send(mail);
            }
            catch (SmtpFailedRecipientException ex)
            {
                // Recipient and other SMTP failures become rejected; everything else becomes
                // erroAPI.
                retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.rejected;
                mensagemDoEmail = ex.Message;
                return false;
            }
            catch (SmtpException ex)
            {
                retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.rejected;
                mensagemDoEmail = ex.Message;
                return false;
            }
            catch (Exception ex)
            {
                retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.erroAPI;
                mensagemDoEmail = ex.Message;
                return false;
            }

            // A completed Send is reported as delivered, with no further status check.
            retornoDoEmail = EnumeradorDeRetornoDeEmailSMTP2GO.delivered;
            mensagemDoEmail = "E-mail enviado";
            return true;
        }

        /// <summary>
        /// Enviar E-mail
        /// </summary>
        /// <param name="email">Objeto Acompanhado dos campos necessárias para o envio do email</param>
        public static List<SituacaoDeEnvioDeEmail> EnviarEmails(List<ObjetoDeEnvioDeEmail> emails, CancellationToken token)
        {
            // Batch send with cancellation checked before each message. The check sits outside any
            // try, so cancellation propagates as OperationCanceledException and the results
            // gathered so far are lost with the local list.
            var situacoesDeEnvioDeEmail = new List<SituacaoDeEnvioDeEmail>();

            foreach (var email in emails)
            {
                // Because the check runs at the top of each iteration, a cancel during a send
                // takes effect before the next message, not during the current one.
                token.ThrowIfCancellationRequested();

                // Tentar enviar E-mail pela api SMTP2GO.com
                if (String.IsNullOrEmpty(email.ServidorDoEmail))
                {
                    try
                    {
                        // The API path matches EnviarEmails without a token: one send request, the
                        // email_id kept, no polling.
                        var json = JsonConvert.SerializeObject(email);

                        using (var httpClient = new HttpClient())
                        {
                            var response = httpClient.PostAsync(SMTP2GOAPI.api_path + "/email/send", new StringContent(json, Encoding.UTF8, "application/json")).Result;
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                dynamic result = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);

                                situacoesDeEnvioDeEmail.Add(new SituacaoDeEnvioDeEmail()
                                {
                                    Email = email.to[0],
                                    EmailId = result.data.email_id.ToString(),
                                    Situacao = true
                                });
                            }
                            else
                            {
                                situacoesDeEnvioDeEmail.Add(new SituacaoDeEnvioDeEmail()
                                {
                                    Email = email.to[0],
                                    EmailId = string.Empty,
                                    Situacao = false
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        situacoesDeEnvioDeEmail.Add(new SituacaoDeEnvioDeEmail()
                        {
                            Email = email.to[0],
                            EmailId = string.Empty,
                            Situacao = false
                        });
                    }
                }
                // Enviar E-mail com o próprio servidor
                else
                {
                    try
                    {
                        // SMTP entries are built as in the overload without a token, with regular
                        // attachments and the "servidorProprio" marker in EmailId.
                        MailMessage mail = new MailMessage(email.sender, string.Join(",", email.to), email.subject, email.html_body);
                        mail.BodyEncoding = Encoding.UTF8;

                        if (email.cc != null && email.cc.Length > 0)
                            mail.CC.Add(string.Join(",", email.cc));
                        if (email.bcc != null && email.bcc.Length > 0)
                            mail.Bcc.Add(string.Join(",", email.bcc));

                        foreach (var item in email.custom_headers)
                        {
                            mail.Headers.Add(item.header, item.value);
                        }

                        foreach (var anexos in email.attachments)
                        {
                            var arquivoBinario = new MemoryStream(Convert.FromBase64String(anexos.fileblob));
                            var att = new System.Net.Mail.Attachment(arquivoBinario, anexos.filename);

                            mail.Attachments.Add(att);
                        }

                        SmtpClient smtpClient = new SmtpClient(email.ServidorDoEmail, email.Porta.Value);
                        smtpClient.Credentials = new NetworkCredential(email.UsuarioDoEmail, new ServicoDeCriptografia().DescriptografarCriptografiaSimples(email.SenhaDoEmail));
                        smtpClient.EnableSsl = email.ConexaoSeguraDoEmail;

                        mail.IsBodyHtml = true;

                        using (smtpClient)
                            smtpClient.Send(mail);

                        situacoesDeEnvioDeEmail.Add(new SituacaoDeEnvioDeEmail()
                        {
                            Email = email.to[0],
                            EmailId = "servidorProprio",
                            Situacao = true
                        });                     
                    }
                    catch
                    {
                        situacoesDeEnvioDeEmail.Add(new SituacaoDeEnvioDeEmail()
                        {
                            Email = email.to[0],
                            EmailId = "servidorProprio",
                            Situacao = false
                        });
                    }
                }
            }

            return situacoesDeEnvioDeEmail;
        }

        /// <summary>
        /// Builds one verification record per input without calling any server. API entries are
        /// recorded as processed, leaving the real delivery status for a later lookup, and SMTP
        /// entries are mapped directly from Situacao. The output lists all API entries first and
        /// then all SMTP entries, so input order is not kept.
        /// </summary>
        public static List<SituacaoDeVerificacaoDeEmail> VerificarEmails(List<SituacaoDeEnvioDeEmail> situacaosEmails, CancellationToken token)
        {
            var verificacaoDeSituacaoDeEnviodeEmail = new List<SituacaoDeVerificacaoDeEmail>();

            // Apenas smtp2go
            foreach (var item in situacaosEmails.Where(x => !x.EmailId.Contains("servidorProprio")))
            {
                // Every entry without the marker lands here, including failed API sends that carry
                // an empty EmailId, so those are also reported as processed. EmailId must not be
                // null, since Contains is called on it.
                verificacaoDeSituacaoDeEnviodeEmail.Add(new SituacaoDeVerificacaoDeEmail()
                {
                    Email = item.Email,
                    EmailId = item.EmailId,
                    RetornoDeEmail = EnumeradorDeRetornoDeEmailSMTP2GO.processed,
                    ServidorProprio = false
                });

                // Cancellation is checked after each API entry is added, and the exception
                // propagates to the caller; the SMTP loop below has no such check.
                token.ThrowIfCancellationRequested();
            }

            // apenas servidor próprio
            foreach (var item in situacaosEmails.Where(x => x.EmailId.Contains("servidorProprio")))
            {
                // A successful SMTP send maps to delivered and a failed one to rejected; for
                // example, Situacao false gives rejected.
                verificacaoDeSituacaoDeEnviodeEmail.Add(new SituacaoDeVerificacaoDeEmail()
                {
                    Email = item.Email,
                    EmailId = item.EmailId,
                    RetornoDeEmail = item.Situacao ? EnumeradorDeRetornoDeEmailSMTP2GO.delivered : EnumeradorDeRetornoDeEmailSMTP2GO.rejected,
                    ServidorProprio = true
                });
            }

            return verificacaoDeSituacaoDeEnviodeEmail;
        }

        #region Templates
        /// <summary>
        /// Returns fixed HTML with the tokens #DISPLAYLOGO#, #RAZAOSOCIAL#, #DESCRICAOLICENSA# and
        /// #LINKATIVACAO# left in place; this method replaces none of them. The logo src is
        /// cid:Logo.png, which resolves only when the message carries an inline resource with that
        /// content id, as the EnviarEmail overloads build from an attachment named Logo.png.
        /// #DISPLAYLOGO# sits inside a CSS display value, so replacing it with none hides the logo
        /// table.
        /// </summary>
        public static String TemplateEmailPortalMaduAtivacao()
        {
            // A verbatim string, so the quotes inside the HTML are written doubled, and the line
            // breaks and indentation are part of the returned text.
            return
            @"<html>
                        <head>
                            <meta charset=""utf-8"">
                            <meta http-equiv=""x-ua-compatible"" content=""ie=edge"">
                            <title>Email de Confirmação</title>
                            <meta name=""viewport"" content=""width=device-width, initial-scale=1"">

                            <style>
                                .table-btn-ativar {
                                    text-align: center;
                                    overflow: hidden;
                                    border-collapse: separate;
                                    border: solid #ccc 0.5px;
                                    -webkit-border-radius: 6px;
                                    -moz-border-radius: 6px;
                                    border-radius: 6px;
                                    cursor: pointer;
                                }
                            </style>

                        </head>
                        <body style=""background-color: #ffffff;"">

                            <table border=""0"" cellpadding=""0"" cellspacing=""0"" width=""100%"">
                                <tr>
                                    <td align=""center"" bgcolor=""#ffffff"">
                                        <table border=""0"" cellpadding=""0"" cellspacing=""0"" width=""100%"" style=""max-width: 600px;"">
                                            <tr>
                                                <td align=""center"" valign=""top"" style=""padding: 24px 24px;"">
                                                    <table cellspacing=""12"" style=""display: #DISPLAYLOGO#"">
                                                        <tr>
                                                            <td align=""center"" style=""""><img alt=""Logo"" border=""0"" style=""display: inline-block; width: 250px;"" src='cid:Logo.png' /></td>
                                                        </tr>
                                                    </table>                            
                                                </td>
                                            </tr>
                                        </table>
                                    </td>
                                </tr>
                                <tr>
                                    <td align=""center"" bgcolor=""#ffffff"">
                                        <table border=""0"" cellpadding=""0"" cellspacing=""0"" width=""100%"" style=""max-width: 600px;"">
                                            <tr>
                                                <td align=""left"" bgcolor=""#ffffff"" style=""padding: 24px 24px 0px 24px; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 16px; line-height: 14px;"">
                                                    <h3 style=""margin: 0;"">Olá, </h3>
                                                </td>
                                            </tr>
                                            <tr>
                                                <td align=""left"" bgcolor=""#ffffff"" style=""padding: 24px; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 16px; line-height: 24px;"">
                                                    <p style=""margin: 0;"">Você foi cadastrado como contato da empresa <b>#RAZAOSOCIAL#</b> para o Portal do Cliente do(a) <b>#DESCRICAOLICENSA#</b>.</p>
                                                    <p>Confirme o seu cadastro para ter acesso ao portal.</p>
                                                </td>
                                            </tr>
                                            <tr>
                                                <td align=""left"" bgcolor=""#ffffff"">
                                                    <table border=""0"" cellpadding=""0"" cellspacing=""0"" width=""100%"">
                                                        <tr>
                                                            <td align=""center"" bgcolor=""#ffffff"" style=""padding: 12px 12px 30px 12px;"">
                                                                <table cellpadding=""12"" cellspacing=""0"" class=""table-btn-ativar"" onclick=""window.location='#LINKATIVACAO#';"">
                                                                    <tr>
                                                                        <td align=""center"" bgcolor=""#1a82e2"" style="""">
                                                                            <a href=""#LINKATIVACAO#"" target=""_blank"" style=""display: inline-block; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 16px; color: #ffffff; text-decoration: none;"">Confirmar Cadastro</a>
                                                                        </td>
                                                                    </tr>
                                                                </table>
                                                            </td>
                                                        </tr>
                                                    </table>
                                                </td>
                                            </tr>
                                        </table>
                                    </td>
                                </tr>
                            </table>
                        </body>
                    </html>";
        }

        /// <summary>
        /// Same layout as the activation template, but conteudo is inserted into the paragraph
        /// as-is, without HTML encoding, so any markup it contains is rendered. #DISPLAYLOGO# is
        /// still left in place for the caller to replace.
        /// </summary>
        public static String TemplateEmailConclusaoDeTarefaPortalMadu(String conteudo)
        {
            return
            @"<html>
                        <head>
                            <meta charset=""utf-8"">
                            <meta http-equiv=""x-ua-compatible"" content=""ie=edge"">
                            <title>Email de Solicitação</title>
                            <meta name=""viewport"" content=""width=device-width, initial-scale=1"">

                            <style>
                                .table-btn-ativar {
                                    text-align: center;
                                    overflow: hidden;
                                    border-collapse: separate;
                                    border: solid #ccc 0.5px;
                                    -webkit-border-radius: 6px;
                                    -moz-border-radius: 6px;
                                    border-radius: 6px;
                                    cursor: pointer;
                                }
                            </style>

                        </head>
                        <body style=""background-color: #ffffff;"">

                            <table border=""0"" cellpadding=""0"" cellspacing=""0"" width=""100%"">
                                <tr>
                                    <td align=""center"" bgcolor=""#ffffff"">
                                        <table border=""0"" cellpadding=""0"" cellspacing=""0"" width=""100%"" style=""max-width: 600px;"">
                                            <tr>
                                                <td align=""center"" valign=""top"" style=""padding: 24px 24px;"">
                                                    <table cellspacing=""12"" style=""display: #DISPLAYLOGO#"">
                                                        <tr>
                                                            <td align=""center"" style="""">
                                                                <img alt=""Logo"" border=""0"" style=""display: inline-block; width: 250px;"" src='cid:Logo.png'>
                                                            </td>
                                                        </tr>
                                                    </table>                            
                                                </td>
                                            </tr>
                                        </table>
                                    </td>
                                </tr>
                                <tr>
                                    <td align=""center"" bgcolor=""#ffffff"">
                                        <table border=""0"" cellpadding=""0"" cellspacing=""0"" width=""100%"" style=""max-width: 600px;"">
                                            <tr>
                                                <td align=""left"" bgcolor=""#ffffff"" style=""padding: 24px 24px 0px 24px; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 16px; line-height: 14px;"">
                                                    <h3 style=""margin: 0;"">Olá, </h3>
                                                </td>
                                            </tr>
                                            <tr>
                                                <td align=""left"" bgcolor=""#ffffff"" style=""padding: 24px; font-family: 'Source Sans Pro', Helvetica, Arial, sans-serif; font-size: 16px; line-height: 24px;"">
                                                    <p style=""margin: 0;"">" + conteudo + @"</p>
                                                </td>
                                            </tr>
                                        </table>
                                    </td>
                                </tr>
                            </table>
                        </body>
                    </html>";
        }

        /// <summary>
        /// Builds a notification card by plain string concatenation, inserting values without HTML
        /// encoding. dataDeGravacao becomes text through DateTime.ToString with the current
        /// culture, and a null value becomes an empty string; for example, null gives "Data de
        /// gravação: " with nothing after it.
        /// </summary>
        public static String templateEmailProcesso(String estadoDoProcesso, String tipoDeProcesso, String tipoDeServicoDeProcesso, DateTime? dataDeGravacao)
        {
            return @"
                    <html lang=""en"">
                        <head>    
                            <meta content=""text/html; charset=utf-8"" http-equiv=""Content-Type"">
                            <style type=""text/css"">
                                .infoNotificacao {
                                    font: 12px tahoma,arial,verdana,sans-serif;
                                    color: #313130;
                                    min-height: 60px;
                                    width: 95%;
                                    margin: 5px 5px 5px 10px;
                                    padding: 5px;
                                    background: #E4E3E3;
                                    border-radius: 5px;
                                    cursor: pointer;
                                }
                                .tipoDeNotificacao {
                                    font: 20px tahoma,arial,verdana,sans-serif;
                                    margin: 10px;
                                    background: #313130;
                                    width: 40px;
                                    height: 40px;
                                    float: left;
                                    border-radius: 5px;
                                    text-align: center;
                                    color: white;
                                }
                                .textoNotificacao {
                                    padding: 5px;
                                    float: right;
                                    width: 89%;
                                }
                            </style>
                        </head>
                        <body>
                            <div class=""infoNotificacao"">
                                <div class=""tipoDeNotificacao"">PROCESSO</div>
                                <div class=""textoNotificacao"">
                                    <div>
                                        <span style=""font-weight: bold;""> Estado do processo: " + estadoDoProcesso + @"</span>
                                    </div>
                                    <div>
                                        <span> Tipo do processo: " + tipoDeProcesso + @"</span>
                                    </div>
                                    <div>
                                        <span> Tipo de serviço do processo: " + tipoDeServicoDeProcesso + @"</span>
                                    </div>
                                    <div>
                                        <span style=""color: lightslategrey; font-style: italic;""> Data de gravação: " + dataDeGravacao + @"</span>
                                    </div>
                                </div>
                            </div>
                        </body>
                    </html>
                    ";
        }

        /// <summary>
        /// Same card layout as templateEmailProcesso, labelled TAREFA. Both nullable dates are
        /// formatted with the current culture, and null dates appear as empty text.
        /// </summary>
        public static String templateEmailTarefa(String assunto, String descricao, DateTime? previsaoDeConclusao, DateTime? lembrarEm)
        {
            return @"
                    <html lang=""en"">
                        <head>    
                            <meta content=""text/html; charset=utf-8"" http-equiv=""Content-Type"">
                            <style type=""text/css"">
                                .infoNotificacao {
                                    font: 12px tahoma,arial,verdana,sans-serif;
                                    color: #313130;
                                    min-height: 60px;
                                    width: 95%;
                                    margin: 5px 5px 5px 10px;
                                    padding: 5px;
                                    background: #E4E3E3;
                                    border-radius: 5px;
                                    cursor: pointer;
                                }
                                .tipoDeNotificacao {
                                    font: 20px tahoma,arial,verdana,sans-serif;
                                    margin: 10px;
                                    background: #313130;
                                    width: 40px;
                                    height: 40px;
                                    float: left;
                                    border-radius: 5px;
                                    text-align: center;
                                    color: white;
                                }
                                .textoNotificacao {
                                    padding: 5px;
                                    float: right;
                                    width: 89%;
                                }
                            </style>
                        </head>
                        <body>
                            <div class=""infoNotificacao"">
                                <div class=""tipoDeNotificacao"">TAREFA</div>
                                <div class=""textoNotificacao"">
                                    <div>
                                        <span style=""font-weight: bold;""> Assunto: " + assunto + @"</span>
                                    </div>
                                    <div>
                                        <span> Descrição: " + descricao + @"</span>
                                    </div>
                                    <div>
                                        <span> Previsão de conclusão: " + previsaoDeConclusao + @"</span>
                                    </div>
                                    <div>
                                        <span style=""color: lightslategrey; font-style: italic;""> Lembrar em: " + lembrarEm + @"</span>
                                    </div>
                                </div>
                            </div>
                        </body>
                    </html>
                    ";
        }
        #endregion
    }
}
