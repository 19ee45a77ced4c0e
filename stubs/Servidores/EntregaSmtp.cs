// Entrega as mensagens recebidas pelos substitutos do SMTP2GO e do SendGrid ao servidor SMTP local (aiosmtpd).
using System.Net.Mail;

namespace Servidores
{
    public static class EntregaSmtp
    {
        public static string Servidor { get; set; }
        public static int Porta { get; set; }

        /// <summary>Entrega a mensagem; devolve null se o servidor aceitou ou o motivo da recusa.</summary>
        public static string Entregar(MailMessage mensagem)
        {
            try
            {
                using (mensagem)
                using (var cliente = new SmtpClient(Servidor, Porta))
                    cliente.Send(mensagem);
                return null;
            }
            catch (SmtpException erro)
            {
                return erro.Message;
            }
        }
    }
}
