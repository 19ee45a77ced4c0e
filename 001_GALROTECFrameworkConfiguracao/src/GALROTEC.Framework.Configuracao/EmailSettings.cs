/*
 * Static e-mail settings (sender identity, provider API values, log address). They stay null until
 * assigned elsewhere.
 */
namespace GALROTEC.Framework.Configuracao
{
    public static class EmailSettings
    {
        public static string SMTP2GO_API { get; set; }
        public static string SMTP2GO_APIPath { get; set; }
        public static string EmailParaLogJS { get; set; }
        public static string SenderName { get; set; }
        public static string Sender { get; set; }
        public static string SendGrid_APIKey { get; set; }
    }
}
