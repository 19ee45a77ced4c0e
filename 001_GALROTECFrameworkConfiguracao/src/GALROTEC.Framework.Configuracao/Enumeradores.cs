/*
 * Lists the statuses an e-mail sending service can report for a message, each member carrying a
 * Portuguese label in a DescriptionAttribute that code can read by reflection, plus erroAPI for a
 * send that failed.
 */
using System.ComponentModel;

namespace GALROTEC.Framework.Configuracao
{
    public enum EnumeradorDeRetornoDeEmailSMTP2GO
    {
        /// <summary>
        /// With no explicit values, processed is 0, so it is the value an unassigned field of this
        /// enum holds.
        /// </summary>
        [Description("Aguardando Retorno")]
        processed,

        [Description("E-mail foi devolvido após entrega")]
        softbounced,

        [Description("E-mail rejeitado pelo destino")]
        hardbounced,

        [Description("E-mail rejeitado")]
        rejected,

        [Description("Destinatário fez reclamação de spam")]
        spam,

        [Description("E-mail entregue")]
        delivered,

        [Description("Destinatário se descadastrou pelo link")]
        unsubscribed,

        [Description("Destinatário se rescadastrou pelo link")]
        resubscribed,

        [Description("Destinatário abriu o E-mail")]
        opend,


        [Description("Destinatário abriu um link do E-mail")]
        clicked,

        [Description("Envio de e-mail retornou erro")]
        erroAPI
    }
}
