using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LeitorBiometricoCore;
using LeitorBiometricoCore.Models.Enums;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LeitorBiometricoCore.Tests
{
    public class FormularioTestes
    {
        /// <summary>
        /// Reads a non-public instance field by name through reflection. If the field is renamed,
        /// GetField returns null and this throws NullReferenceException instead of failing an
        /// assertion.
        /// </summary>
        private static T Campo<T>(Form1 formulario, string nome)
        {
            return (T)typeof(Form1).GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(formulario);
        }

        /// <summary>Form1 cujo ícone sai da bandeja junto com ele: no Mono o contêiner não descarta o NotifyIcon, e o Form1 só o
        /// descarta na saída do processo, que no processo de testes vem de outra thread e trava com uma bandeja no ar.</summary>
        private static Form1 NovoFormulario()
        {
            var formulario = new Form1();
            // The handler captures this instance, so the icon is disposed when the using block
            // disposes the form.
            formulario.Disposed += (s, e) => Campo<NotifyIcon>(formulario, "notifyIcon1").Dispose();
            return formulario;
        }

        [Fact]
        public void MenuDaBandejaAbreAsConfiguracoesEFecharEncerraOLeitor()
        {
            using (var formulario = NovoFormulario())
            {
                // No Mono, PerformClick não dispara ItemClicked do menu: o clique vem do X (xdotool), como o do usuário.
                var menu = Campo<ContextMenuStrip>(formulario, "contextMenuStrip1");
                menu.Show(new Point(100, 100));
                var item = Campo<ToolStripMenuItem>(formulario, "toolStripMenuConfig");
                // xdotool moves in screen coordinates, so the centre of the item's bounds is
                // converted from menu coordinates with PointToScreen.
                var ponto = menu.PointToScreen(new Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + item.Bounds.Height / 2));
                Process.Start("xdotool", $"mousemove {ponto.X} {ponto.Y} click 1").WaitForExit();

                // Polls for up to 10 seconds and pumps messages with DoEvents so the click is
                // handled on this thread. If the window never opens, Single below fails.
                var limite = DateTime.Now.AddSeconds(10);
                while (!Application.OpenForms.OfType<Configuracoes>().Any() && DateTime.Now < limite)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }

                var janela = Application.OpenForms.OfType<Configuracoes>().Single();
                Assert.Equal("Configurações", janela.Text);
                janela.Close();
            }

            // "Fechar" encerra o executável real com o código 1 e informa o sistema que o leitor está inativo.
            using (var leitor = new Leitor("Validar", Leitor.NovaPessoa(), 2).Iniciar())
            {
                // Status is the list of reports the reader sent. The tray menu is clicked only
                // after the first active report.
                Assert.True(Leitor.Esperar(() => leitor.Sessao()["Status"].Values<bool>().Contains(true)));
                // Each attempt clicks the tray item and waits up to 3 s for exit, retried for up
                // to 60 s. The process output becomes the failure message.
                Assert.True(Leitor.Esperar(() =>
                {
                    Leitor.ClicarEmFecharNoMenuDaBandeja();
                    return leitor.Processo.WaitForExit(3000);
                }, 60), leitor.Saida.ToString());

                Assert.Equal(1, leitor.Processo.ExitCode);
                // Exactly two reports are expected, active and then inactive, with nothing in
                // between.
                Assert.Equal(new[] { true, false }, leitor.Sessao()["Status"].Values<bool>());
            }
        }

        [Theory]
        [InlineData(EnumeradorDeTipoDeLicenca.Madu)]
        [InlineData(EnumeradorDeTipoDeLicenca.Flow)]
        public void AjustarTemaColocaAsImagensDoTemaNosBotoes(EnumeradorDeTipoDeLicenca tipo)
        {
            using (var formulario = NovoFormulario())
            {
                formulario.Parametros = new Parametros { TipoDeLicenca = tipo };

                // AjustarTema is not public and returns a bool, so it is invoked through
                // reflection and the result is unboxed.
                Assert.True((bool)typeof(Form1).GetMethod("AjustarTema", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(formulario, null));

                var salvar = tipo == EnumeradorDeTipoDeLicenca.Madu ? madu.SalvarEFechar : flow.FlowSalvarEFechar;
                var fechar = tipo == EnumeradorDeTipoDeLicenca.Madu ? madu.Fechar : flow.FlowFechar;
                // Only the sizes are compared, not the image instances.
                Assert.Equal(salvar.Size, Campo<Button>(formulario, "BtnSalvarEFechar").Image.Size);
                Assert.Equal(fechar.Size, Campo<Button>(formulario, "BtnFechar").Image.Size);
            }
        }
    }
}
