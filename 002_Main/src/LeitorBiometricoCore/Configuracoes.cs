/*
 * An empty 400×300 window, centred on screen and built only by InitializeComponent.
 */
using System.Windows.Forms;

namespace LeitorBiometricoCore
{
    public partial class Configuracoes : Form
    {
        public Configuracoes()
        {
            InitializeComponent();
        }
    }
}
