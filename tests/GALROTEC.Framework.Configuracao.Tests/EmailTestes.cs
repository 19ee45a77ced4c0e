/*
 * Integration tests that send mail through ServicoDeEmail, ServicoDeSendGrid and
 * ServicoDeEnvioDeEmail and then read each message back from the Maildir the SMTP server writes.
 * Every test tags its messages with a unique Marcador in the subject or body, and Recebida polls
 * the Maildir's new folder until a matching file appears, so tests can share one folder. Objeto
 * builds the send object: with the default empty server it goes to the SMTP2GO API, with Smtp
 * straight to the SMTP server. Tests overwrite the SMTP2GO key and path and the SendGrid key, so
 * the constructor resets these static settings before every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GALROTEC.Framework.Configuracao;
using MimeKit;
using Xunit;
using Anexo = GALROTEC.Framework.Configuracao.ObjetoDeEnvioDeEmail.Anexos;

namespace GALROTEC.Framework.Configuracao.Tests
{
    /// <summary>
    /// E-mails pelo servidor SMTP local (aiosmtpd em 127.0.0.1:2525, Maildir em /tmp/backend-maildir, recusa acima de 1 MB)
    /// e pelos substitutos do SMTP2GO (https://localhost:5446) e do SendGrid (pelo proxy 127.0.0.1:5447), de stubs/Servidores.
    /// </summary>
    public class EmailTestes
    {
        private const string Smtp = "127.0.0.1";
        private const int PortaSmtp = 2525;
        private const string Remetente = "nao-responda@metadados.com.br";

        /// <summary>
        /// A module initializer runs once when the test assembly loads, before any test, so the
        /// variables are in place before any HttpClient reads its default proxy settings.
        /// </summary>
        [ModuleInitializer]
        internal static void ConfigurarProxy()
        {
            // O cliente SendGrid fixa api.sendgrid.com: chega ao substituto pelo proxy; o resto vai direto.
            Environment.SetEnvironmentVariable("HTTPS_PROXY", "http://127.0.0.1:5447");
            Environment.SetEnvironmentVariable("NO_PROXY", "localhost,127.0.0.1");
        }

        public EmailTestes()
        {
            // Stored in the form GerarCriptografiaSimples produces, the same form the wrong-key
            // tests use to plant a bad key.
            SMTP2GOAPI.api_key = new ServicoDeCriptografia().GerarCriptografiaSimples("api-smtp2go-testes");
            // The base path ends in /v3 because the local SMTP2GO server maps /v3/email/send and
            // /v3/activity/search.
            SMTP2GOAPI.api_path = "https://localhost:5446/v3";
            EmailSettings.SendGrid_APIKey = "SG.chave-sendgrid-testes";
            EmailSettings.Sender = Remetente;
            EmailSettings.SenderName = "Metadados";
        }

        /// <summary>
        /// "assunto-" plus 32 hex digits, unique per call, so a search for it matches only this
        /// test's message.
        /// </summary>
        private static string Marcador() => "assunto-" + Guid.NewGuid().ToString("N");

        /// <summary>A mensagem que chegou ao servidor SMTP com esse marcador no assunto ou no corpo.</summary>
        private static MimeMessage Recebida(string marcador)
        {
            // Polls every 100 ms until 10 seconds have passed, rescanning every file in new each
            // time; files no longer in new are not seen.
            for (var limite = DateTime.Now.AddSeconds(10); DateTime.Now < limite; Thread.Sleep(100))
            {
                // Subject and both bodies are joined because some sends carry the marker only in
                // the body; a null body adds nothing to the string.
                var mensagem = Directory.GetFiles("/tmp/backend-maildir/new").Select(x => MimeMessage.Load(x))
                    .FirstOrDefault(x => (x.Subject + x.HtmlBody + x.TextBody).Contains(marcador));
                if (mensagem != null)
                    return mensagem;
            }
            // A missing message fails the test with the marker in the failure text.
            throw new Xunit.Sdk.XunitException("a mensagem " + marcador + " não chegou ao servidor SMTP");
        }

        /// <summary>
        /// Counts established TCP connections to port 2525 across the whole machine, so other
        /// tests' connections are included.
        /// </summary>
        private static int ConexoesSmtp() => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
            .Count(x => x.RemoteEndPoint.Port == PortaSmtp && x.State == TcpState.Established);

        private static Attachment Arquivo(string nome, string conteudo, string contentId = null)
        {
            return new Attachment(new MemoryStream(Encoding.UTF8.GetBytes(conteudo)), nome) { ContentId = contentId };
        }

        /// <summary>
        /// Every object uses port 2525 and the body "&lt;p&gt;corpo " + assunto + "&lt;/p&gt;", so
        /// the marker is in both subject and body; anexos become attachments and the inline list
        /// stays empty.
        /// </summary>
        private static ObjetoDeEnvioDeEmail Objeto(string assunto, string servidor = "", List<Anexo> anexos = null, string destino = "cliente@metadados.com.br", string texto = "")
        {
            return new ObjetoDeEnvioDeEmail(destino, Remetente, assunto, "<p>corpo " + assunto + "</p>", new List<ObjetoDeEnvioDeEmail.Custom_Headers>(),
                anexos ?? new List<Anexo>(), new List<Anexo>(), servidor, PortaSmtp, "", "", false, texto);
        }

        /// <summary>
        /// 1,500,000 zero bytes, about 2,000,000 base64 characters: already over the server's 1 MB
        /// limit before encoding, so any route that reaches the SMTP server gets it refused.
        /// </summary>
        private static Anexo Grande() => new Anexo { filename = "grande.pdf", mimetype = "application/pdf", fileblob = Convert.ToBase64String(new byte[1500000]) };

        [Fact]
        public void EsqueciMinhaSenhaChegaAoServidorSmtp()
        {
            string marcador = Marcador();

            // Taken just before sending; the count after the send must not be higher.
            int conexoes = ConexoesSmtp();
            Assert.True(ServicoDeEmail.EnvioDeEmailEsqueciMinhaSenha("ana@metadados.com.br", Smtp, PortaSmtp, Remetente, "senha", false, "<p>" + marcador + "</p>"));
            // A conexão com o servidor SMTP é fechada depois do envio (as de outros testes podem fechar entre as contagens).
            Assert.True(ConexoesSmtp() <= conexoes);

            var mensagem = Recebida(marcador);
            Assert.Equal("ana@metadados.com.br", mensagem.To.Mailboxes.Single().Address);
            Assert.Equal(Remetente, mensagem.From.Mailboxes.Single().Address);
            // The subject is fixed by the method, so the marker travels only in the body, which
            // Recebida also searches.
            Assert.Equal("Alteração de senha", mensagem.Subject);
        }

        [Fact]
        public void EnviosPorSmtpEntregamAssuntoCorpoEAnexos()
        {
            // One marker per call below; index 7 is used by the second call.
            string[] marcadores = Enumerable.Range(0, 8).Select(_ => Marcador()).ToArray();

            Assert.True(ServicoDeEmail.EnviarEmail("a@metadados.com.br", marcadores[0], "<b>oi</b>", Smtp, PortaSmtp, new List<Attachment> { Arquivo("relatorio.txt", "conteudo") }, Remetente));
            // No sender is passed; the check at the end still expects Remetente, the value the
            // constructor puts in EmailSettings.Sender.
            Assert.True(ServicoDeEmail.EnviarEmail("h@metadados.com.br", marcadores[7], "<b>sem remetente</b>", Smtp, PortaSmtp));
            Assert.True(ServicoDeEmail.EnviarEmailHtml("b@metadados.com.br", marcadores[1], "<b>oi</b>", Smtp, PortaSmtp));
            Assert.True(ServicoDeEmail.EnviarEmailComTemplate("c@metadados.com.br", marcadores[2], "<b>modelo</b>", new List<Attachment> { Arquivo("modelo.txt", "x") }, Smtp, PortaSmtp));
            Assert.True(ServicoDeEmail.EnviarEmailComTemplate(new MailMessage(Remetente, "d@metadados.com.br", marcadores[3], "<b>d</b>"), Smtp, PortaSmtp));
            Assert.True(ServicoDeEmail.EnviarEmailComTemplate(new MailMessage(Remetente, "e@metadados.com.br", marcadores[4], "<b>e</b>"), new SmtpClient(Smtp, PortaSmtp)));
            // On success the out error is an empty string, not null.
            Assert.True(ServicoDeEmail.EnviarEmailComTemplate(new MailMessage(Remetente, "f@metadados.com.br", marcadores[5], "<b>f</b>"), new SmtpClient(Smtp, PortaSmtp), out string erro));
            Assert.Equal("", erro);
            // Logo.png goes among the ordinary attachments, yet the checks expect a body part
            // whose Content-ID is that file name, which the activation template references as
            // cid:Logo.png.
            var inline = new List<Anexo> { new Anexo { filename = "Logo.png", mimetype = "image/png", fileblob = Convert.ToBase64String(new byte[] { 1, 2, 3 }) } };
            var objeto = Objeto(marcadores[6], Smtp, inline, texto: "Olá em texto");
            objeto.to = new[] { "g@metadados.com.br", "g2@metadados.com.br" };
            objeto.cc = new[] { "copia@metadados.com.br" };
            // A direct SMTP send still reports its result in the SMTP2GO enumeration, as
            // delivered.
            Assert.True(ServicoDeEmail.EnviarEmail(objeto, out var retorno, out _));
            Assert.Equal(EnumeradorDeRetornoDeEmailSMTP2GO.delivered, retorno);

            Assert.Equal("relatorio.txt", ((MimePart)Recebida(marcadores[0]).Attachments.Single()).FileName);
            Assert.Equal(Remetente, Recebida(marcadores[1]).From.Mailboxes.Single().Address);
            Assert.Equal("modelo.txt", ((MimePart)Recebida(marcadores[2]).Attachments.Single()).FileName);
            // Indices 3, 4 and 5, the three MailMessage overloads, which only need an HTML body.
            foreach (var marcador in marcadores.Skip(3).Take(3))
                Assert.NotNull(Recebida(marcador).HtmlBody);
            Assert.Contains(Recebida(marcadores[6]).BodyParts, x => x.ContentId == "Logo.png");
            Assert.Contains(Recebida(marcadores[6]).BodyParts.OfType<TextPart>(), x => x.IsPlain && x.Text == "Olá em texto");
            // The To addresses come first in their given order, then the Cc address.
            Assert.Equal(new[] { "g@metadados.com.br", "g2@metadados.com.br", "copia@metadados.com.br" }, Recebida(marcadores[6]).To.Mailboxes.Concat(Recebida(marcadores[6]).Cc.Mailboxes).Select(x => x.Address));
            Assert.Equal(Remetente, Recebida(marcadores[7]).From.Mailboxes.Single().Address);
        }

        [Fact]
        public void EnviarEmailsPeloServidorProprioEVerificar()
        {
            string marcador = Marcador();

            var varios = Objeto(marcador, Smtp);
            varios.to = new[] { "a@metadados.com.br", "b@metadados.com.br" };
            // Both go to the SMTP server; the second carries Grande, so the server refuses it.
            var situacoes = ServicoDeEmail.EnviarEmails(new List<ObjetoDeEnvioDeEmail> { varios, Objeto(Marcador(), Smtp, new List<Anexo> { Grande() }) });
            var verificacao = ServicoDeEmail.VerificarEmails(situacoes, CancellationToken.None);

            // Results follow the input order, and both sends count as own-server ones because each
            // names a server.
            Assert.Equal(new[] { true, false }, situacoes.Select(x => x.Situacao));
            Assert.Equal(new[] { EnumeradorDeRetornoDeEmailSMTP2GO.delivered, EnumeradorDeRetornoDeEmailSMTP2GO.rejected }, verificacao.Select(x => x.RetornoDeEmail));
            Assert.All(verificacao, x => Assert.True(x.ServidorProprio));
            // Both To addresses arrive on the one message.
            Assert.Equal(2, Recebida(marcador).To.Count);
        }

        [Fact]
        public void EnvioRecusadoPeloServidorSmtpVoltaComoRejeitado()
        {
            // Refused by the SMTP server, the object route returns false with rejected and a
            // non-empty message.
            Assert.False(ServicoDeEmail.EnviarEmail(Objeto(Marcador(), Smtp, new List<Anexo> { Grande() }), out var retorno, out string mensagem));
            Assert.Equal(EnumeradorDeRetornoDeEmailSMTP2GO.rejected, retorno);
            Assert.False(string.IsNullOrEmpty(mensagem));

            var grande = new MailMessage(Remetente, "g@metadados.com.br", Marcador(), "x");
            grande.Attachments.Add(new Attachment(new MemoryStream(new byte[1500000]), "grande.bin"));
            // The MailMessage route reports the same refusal only through its out error.
            Assert.False(ServicoDeEmail.EnviarEmailComTemplate(grande, new SmtpClient(Smtp, PortaSmtp), out string erro));
            Assert.False(string.IsNullOrEmpty(erro));
        }

        [Fact]
        public void EnviarPeloSmtp2GoAguardaAEntregaERetornaDelivered()
        {
            string marcador = Marcador();

            // With no server named, the message goes to the local SMTP2GO server, which hands it
            // to the same SMTP server, so it still reaches the Maildir.
            Assert.True(ServicoDeEmail.EnviarEmail(Objeto(marcador), out var retorno, out string mensagem));

            Assert.Equal(EnumeradorDeRetornoDeEmailSMTP2GO.delivered, retorno);
            Assert.Equal("E-mail enviado", mensagem);
            Assert.Contains("corpo " + marcador, Recebida(marcador).HtmlBody);
        }

        [Fact]
        public void Smtp2GoComCancelamentoRecusaEChaveErrada()
        {
            Assert.True(ServicoDeEmail.EnviarEmail(Objeto(Marcador()), CancellationToken.None, out var entregue, out _));
            Assert.Equal(EnumeradorDeRetornoDeEmailSMTP2GO.delivered, entregue);

            // A token already cancelled ends the send as erroAPI, not rejected.
            Assert.False(ServicoDeEmail.EnviarEmail(Objeto(Marcador()), new CancellationToken(true), out var cancelado, out _));
            Assert.Equal(EnumeradorDeRetornoDeEmailSMTP2GO.erroAPI, cancelado);

            // The local SMTP2GO server forwards Grande to the SMTP server, records the refusal as
            // rejected, and the method reports that.
            Assert.False(ServicoDeEmail.EnviarEmail(Objeto(Marcador(), anexos: new List<Anexo> { Grande() }), out var rejeitado, out _));
            Assert.Equal(EnumeradorDeRetornoDeEmailSMTP2GO.rejected, rejeitado);

            SMTP2GOAPI.api_key = new ServicoDeCriptografia().GerarCriptografiaSimples("chave-errada");
            Assert.False(ServicoDeEmail.EnviarEmail(Objeto(Marcador()), out var erroDaApi, out string mensagem));
            Assert.Equal(EnumeradorDeRetornoDeEmailSMTP2GO.erroAPI, erroDaApi);
            // The local server answers a wrong key with 401, and the returned text carries
            // "Unauthorized", the reason phrase of that status.
            Assert.Contains("Unauthorized", mensagem);

            // Enviados, mas a busca da situação nunca responde: a espera acaba e o envio volta como erro da API.
            var enviados = new[] { Objeto(Marcador()), Objeto(Marcador()) };
            Array.ForEach(enviados, x => x.api_key = "api-smtp2go-testes");
            // Both overloads run in parallel, so the elapsed time is about the longer of the two
            // waits, and it must stay under two minutes.
            var espera = System.Diagnostics.Stopwatch.StartNew();
            var semSituacao = Task.WhenAll(
                Task.Run(() => (ServicoDeEmail.EnviarEmail(enviados[0], out var retorno, out _), retorno)),
                Task.Run(() => (ServicoDeEmail.EnviarEmail(enviados[1], CancellationToken.None, out var retorno, out _), retorno))).Result;
            Assert.All(semSituacao, x => Assert.Equal((false, EnumeradorDeRetornoDeEmailSMTP2GO.erroAPI), x));
            Assert.True(espera.Elapsed < TimeSpan.FromMinutes(2));
        }

        [Fact]
        public void EnviarEmailsMistoEVerificarEmails()
        {
            string pelaApi = Marcador(), proprio = Marcador();
            var emails = new List<ObjetoDeEnvioDeEmail> { Objeto(pelaApi), Objeto(proprio, Smtp) };

            // One message goes through the API and one straight to the SMTP server, in that order.
            var situacoes = ServicoDeEmail.EnviarEmails(emails, CancellationToken.None);
            var verificacao = ServicoDeEmail.VerificarEmails(situacoes, CancellationToken.None);

            Assert.All(situacoes, x => Assert.True(x.Situacao));
            // The API send carries the id from the local SMTP2GO server, so its EmailId differs
            // from "servidorProprio".
            Assert.NotEqual("servidorProprio", situacoes[0].EmailId);
            // The API send is verified as processed and the own-server one as delivered, with
            // ServidorProprio telling them apart.
            Assert.Equal((EnumeradorDeRetornoDeEmailSMTP2GO.processed, false), (verificacao[0].RetornoDeEmail, verificacao[0].ServidorProprio));
            Assert.Equal((EnumeradorDeRetornoDeEmailSMTP2GO.delivered, true), (verificacao[1].RetornoDeEmail, verificacao[1].ServidorProprio));
            Recebida(pelaApi);
            Recebida(proprio);

            SMTP2GOAPI.api_key = new ServicoDeCriptografia().GerarCriptografiaSimples("chave-errada");
            // A wrong key gives Situacao false rather than an exception.
            Assert.False(ServicoDeEmail.EnviarEmails(new List<ObjetoDeEnvioDeEmail> { Objeto(Marcador()) }).Single().Situacao);

            // API fora do ar: o e-mail dela volta como não enviado e os seguintes ainda são enviados.
            SMTP2GOAPI.api_path = "https://localhost:1/v3";
            // Nothing listens on port 1, so the connection is refused at once; both overloads must
            // still send the next message.
            Assert.Equal(new[] { false, true }, ServicoDeEmail.EnviarEmails(new List<ObjetoDeEnvioDeEmail> { Objeto(Marcador()), Objeto(Marcador(), Smtp) }).Select(x => x.Situacao));
            Assert.Equal(new[] { false, true }, ServicoDeEmail.EnviarEmails(new List<ObjetoDeEnvioDeEmail> { Objeto(Marcador()), Objeto(Marcador(), Smtp) }, CancellationToken.None).Select(x => x.Situacao));
        }

        /// <summary>
        /// Single throws unless exactly one MIME part has a Content-Disposition, so every message
        /// checked this way must carry exactly one attachment or inline part.
        /// </summary>
        private static (string, string) Disposicao(MimeMessage mensagem)
        {
            var parte = mensagem.BodyParts.OfType<MimePart>().Single(x => x.ContentDisposition != null);
            return (parte.FileName, parte.ContentDisposition.Disposition);
        }

        /// <summary>
        /// The theory runs once per class, so both classes must expose public static methods with
        /// the names called below.
        /// </summary>
        public static IEnumerable<object[]> ServicosSendGrid() => new[] { new object[] { typeof(ServicoDeSendGrid) }, new object[] { typeof(ServicoDeEnvioDeEmail) } };

        [Theory]
        [MemberData(nameof(ServicosSendGrid))]
        public async Task SendGridEntregaCadaEnvioComAnexosEImagensInline(Type servico)
        {
            string[] marcadores = Enumerable.Range(0, 6).Select(_ => Marcador()).ToArray();
            // Picks the public method by name and parameter count, so two overloads sharing a
            // count would make Single throw; Invoke with null calls it as static, and exceptions
            // come wrapped in TargetInvocationException.
            Func<string, object[], Task<bool>> chamar = (metodo, argumentos) =>
                (Task<bool>)servico.GetMethods().Single(x => x.Name == metodo && x.GetParameters().Length == argumentos.Length).Invoke(null, argumentos);

            var comTemplate = new MailMessage(Remetente, "c@metadados.com.br", marcadores[2], "<p>modelo</p>");
            // With the Content-ID "logo", this attachment is expected inline and findable by that
            // id.
            comTemplate.Attachments.Add(Arquivo("logo.png", "png", "logo"));
            comTemplate.To.Add("c2@metadados.com.br");
            comTemplate.CC.Add("copia@metadados.com.br");
            comTemplate.Bcc.Add("oculta@metadados.com.br");
            // The same image appears with and without contentId below; only the one with an id is
            // expected inline.
            var inline = new Anexo { filename = "foto.jpg", mimetype = "image/jpeg", fileblob = Convert.ToBase64String(new byte[] { 9 }), contentId = "foto" };
            var objeto = Objeto(marcadores[3], anexos: new List<Anexo> { inline });
            objeto.to = new[] { "d@metadados.com.br", "d2@metadados.com.br" };
            objeto.cc = new[] { "copia@metadados.com.br" };
            objeto.bcc = new[] { "oculta@metadados.com.br" };
            var semContentId = new Anexo { filename = "foto.jpg", mimetype = "image/jpeg", fileblob = Convert.ToBase64String(new byte[] { 9 }) };

            Assert.True(await chamar("EnvioDeEmailEsqueciMinhaSenha", new object[] { "a@metadados.com.br", Remetente, "<p>" + marcadores[0] + "</p>", new List<Attachment> { Arquivo("termo.pdf", "pdf") } }));
            Assert.True(await chamar("EnviarEmail", new object[] { "b@metadados.com.br", marcadores[1], "<p>texto</p>", new List<Attachment> { Arquivo("imagem.png", "png") }, Remetente }));
            Assert.True(await chamar("EnviarEmailComTemplate", new object[] { comTemplate }));
            Assert.True(await chamar("EnviarEmail", new object[] { objeto }));
            Assert.True(await chamar("EnviarEmail", new object[] { Objeto(marcadores[4], anexos: new List<Anexo> { semContentId }) }));
            // Null attachments and a null sender; From must still come from EmailSettings.Sender.
            Assert.True(await chamar("EnviarEmail", new object[] { "e@metadados.com.br", marcadores[5], "<p>sem remetente</p>", null, null }));

            Assert.Equal(("termo.pdf", "attachment"), Disposicao(Recebida(marcadores[0])));
            // System.Net.Mail gera um Content-ID para todo anexo: toda imagem vai inline.
            Assert.Equal(("imagem.png", "inline"), Disposicao(Recebida(marcadores[1])));
            Assert.Equal(("logo.png", "inline"), Disposicao(Recebida(marcadores[2])));
            Assert.Contains(Recebida(marcadores[2]).BodyParts, x => x.ContentId == "logo");
            Assert.Equal(("foto.jpg", "inline"), Disposicao(Recebida(marcadores[3])));
            // Imagem sem Content-ID, que nada no corpo referencia, vai como anexo comum.
            Assert.Equal(("foto.jpg", "attachment"), Disposicao(Recebida(marcadores[4])));
            Assert.Equal(Remetente, Recebida(marcadores[5]).From.Mailboxes.Single().Address);
            // Todos os destinatários, as cópias e as cópias ocultas (estas só no envelope SMTP).
            foreach (var (marcador, destinos) in new[] { (marcadores[2], "c@metadados.com.br c2@metadados.com.br"), (marcadores[3], "d@metadados.com.br d2@metadados.com.br") })
            {
                var recebida = Recebida(marcador);
                Assert.Equal(destinos + " copia@metadados.com.br", string.Join(" ", recebida.To.Mailboxes.Concat(recebida.Cc.Mailboxes).Select(x => x.Address)));
                // X-RcptTo is written by the receiving server from the envelope, so finding the
                // Bcc address here shows it was sent to.
                Assert.Contains("oculta@metadados.com.br", recebida.Headers["X-RcptTo"]);
            }

            // A wrong key makes the call return false instead of throwing; the next test's
            // constructor restores the key.
            EmailSettings.SendGrid_APIKey = "SG.chave-errada";
            Assert.False(await chamar("EnviarEmail", new object[] { Objeto(Marcador()) }));
        }

        [Fact]
        public void ModelosHtmlLevamSuasEntradas()
        {
            // The expected texts use the DateTime's default ToString, so they match only if the
            // templates format dates the same way under the current culture.
            var data = new DateTime(2026, 12, 10, 8, 30, 0);

            Assert.Contains("<p style=\"margin: 0;\">Tarefa concluída</p>", ServicoDeEmail.TemplateEmailConclusaoDeTarefaPortalMadu("Tarefa concluída"));
            // The activation template comes back with its #...# placeholders still in it and
            // refers to the logo as cid:Logo.png.
            Assert.All(new[] { "#RAZAOSOCIAL#", "#DESCRICAOLICENSA#", "#LINKATIVACAO#", "#DISPLAYLOGO#", "cid:Logo.png" }, x => Assert.Contains(x, ServicoDeEmail.TemplateEmailPortalMaduAtivacao()));

            string processo = ServicoDeEmail.templateEmailProcesso("Finalizado", "Cálculo", "Folha", data);
            Assert.All(new[] { "Estado do processo: Finalizado", "Tipo do processo: Cálculo", "Tipo de serviço do processo: Folha", "Data de gravação: " + data }, x => Assert.Contains(x, processo));

            string tarefa = ServicoDeEmail.templateEmailTarefa("Revisar", "Conferir a folha", data, data.AddDays(1));
            Assert.All(new[] { "Assunto: Revisar", "Descrição: Conferir a folha", "Previsão de conclusão: " + data, "Lembrar em: " + data.AddDays(1) }, x => Assert.Contains(x, tarefa));
        }
    }
}
