/*
 * Builds one outgoing e-mail request. The lowercase members carry the API key, recipient, content,
 * headers and files. The capitalized members describe an optional own SMTP server. The constructor
 * turns each list into an array, so later changes to the caller's lists do not affect the message.
 */
using System.Collections.Generic;

namespace GALROTEC.Framework.Configuracao
{
    public class ObjetoDeEnvioDeEmail
    {
        public ObjetoDeEnvioDeEmail(string destinatario, string remetente, string assunto, string conteudo, List<Custom_Headers> headers, List<Anexos> anexos, List<Anexos> inlineImagens, string servidorDoEmail = "", int porta = 25, string usuarioDoEmail = "", string senhaDoEmail = "", bool conexaoSeguraDoEmail = true, string text_body = "")
        {
            // Reading SMTP2GOAPI.api_key decrypts it here, so the key must already be set before
            // construction.
            api_key = SMTP2GOAPI.api_key;
            // Exactly one recipient. cc and bcc are never set by the constructor and stay null
            // unless assigned afterwards.
            to = new string[] { destinatario };
            sender = remetente;
            subject = assunto;
            html_body = conteudo;
            this.text_body = text_body;

            // headers, anexos and inlineImagens must not be null, because Count is read directly.
            // An empty list produces an empty array rather than null, so those fields are always
            // present.
            if (headers.Count > 0)
            {
                custom_headers = headers.ToArray();
            }
            else
            {
                custom_headers = new Custom_Headers[] { };
            }

            if (anexos.Count > 0)
            {
                attachments = anexos.ToArray();
            }
            else
            {
                attachments = new Anexos[] { };
            }

            if (inlineImagens.Count > 0)
            {
                inlines = inlineImagens.ToArray();
            }
            else
            {
                inlines = new Anexos[] { };
            }

            // With the defaults, the server, user and password are empty strings, the port is 25
            // and the secure flag is true. Porta is nullable but the constructor always fills it.
            ServidorDoEmail = servidorDoEmail;
            Porta = porta;
            UsuarioDoEmail = usuarioDoEmail;
            SenhaDoEmail = senhaDoEmail;
            ConexaoSeguraDoEmail = conexaoSeguraDoEmail;
        }

        public string api_key { get; set; }
        public string[] to { get; set; }
        public string sender { get; set; }
        public string subject { get; set; }
        public string text_body { get; set; }
        public string html_body { get; set; }
        public class Custom_Headers
        {
            public string header { get; set; }
            public string value { get; set; }
        }
        /// <summary>
        /// The same file shape serves both attachments and inlines: a name, the content as a
        /// string, a MIME type and a content id.
        /// </summary>
        public class Anexos
        {
            public string filename { get; set; }
            public string fileblob { get; set; }
            public string mimetype { get; set; }
            public string contentId { get; set; }
        }
        public Custom_Headers[] custom_headers { get; set; }
        public Anexos[] attachments { get; set; }
        public Anexos[] inlines { get; set; }
        public string[] cc { get; set; }
        public string[] bcc { get; set; }

        public string ServidorDoEmail { get; set; }
        public int? Porta { get; set; }
        public string UsuarioDoEmail { get; set; }
        public string SenhaDoEmail { get; set; }
        public bool ConexaoSeguraDoEmail { get; set; }
    }

    
}
