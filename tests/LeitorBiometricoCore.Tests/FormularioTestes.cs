using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LeitorBiometricoCore;
using LeitorBiometricoCore.Models.Enums;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LeitorBiometricoCore.Tests
{
    public class FormularioTestes
    {
        private static T Campo<T>(Form1 formulario, string nome)
        {
            return (T)typeof(Form1).GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(formulario);
        }

        [Fact]
        public void MenuConfiguracoesDaBandejaAbreAJanelaDeConfiguracoes()
        {
            using (var formulario = new Form1())
            {
                // No Mono, PerformClick não dispara ItemClicked do menu: o clique vem do X (xdotool), como o do usuário.
                var menu = Campo<ContextMenuStrip>(formulario, "contextMenuStrip1");
                menu.Show(new Point(100, 100));
                var item = Campo<ToolStripMenuItem>(formulario, "toolStripMenuConfig");
                var ponto = menu.PointToScreen(new Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + item.Bounds.Height / 2));
                Process.Start("xdotool", $"mousemove {ponto.X} {ponto.Y} click 1").WaitForExit();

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
        }

        [Theory]
        [InlineData(EnumeradorDeTipoDeLicenca.Madu)]
        [InlineData(EnumeradorDeTipoDeLicenca.Flow)]
        public void AjustarTemaColocaAsImagensDoTemaNosBotoes(EnumeradorDeTipoDeLicenca tipo)
        {
            using (var formulario = new Form1())
            {
                formulario.Parametros = new Parametros { TipoDeLicenca = tipo };

                Assert.True((bool)typeof(Form1).GetMethod("AjustarTema", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(formulario, null));

                var salvar = tipo == EnumeradorDeTipoDeLicenca.Madu ? madu.SalvarEFechar : flow.FlowSalvarEFechar;
                var fechar = tipo == EnumeradorDeTipoDeLicenca.Madu ? madu.Fechar : flow.FlowFechar;
                Assert.Equal(salvar.Size, Campo<Button>(formulario, "BtnSalvarEFechar").Image.Size);
                Assert.Equal(fechar.Size, Campo<Button>(formulario, "BtnFechar").Image.Size);
            }
        }
    }
}
