/*
 * Connects the process to a Windows network share given by a UNC path. It fills a resource record,
 * joins the domain and user name, and calls WNetAddConnection2 from mpr.dll once, in the
 * constructor. A nonzero result is thrown as a Win32Exception that carries the native error code.
 */
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;

namespace GALROTEC.Framework.Configuracao
{
    /// <summary>
    /// Conecta a um compartilhamento de rede do Windows (caminho UNC) com as credenciais informadas (mpr.dll).
    /// </summary>
    public class NetworkConnection
    {
        public NetworkConnection(string caminhoDeRede, NetworkCredential credenciais)
        {
            // NomeLocal stays null, so no drive letter is mapped and the share is reached only
            // through its UNC path.
            var recurso = new RecursoDeRede
            {
                Escopo = 2,       // RESOURCE_GLOBALNET
                Tipo = 1,         // RESOURCETYPE_DISK
                TipoDeExibicao = 3, // RESOURCEDISPLAYTYPE_SHARE
                NomeRemoto = caminhoDeRede
            };

            string usuario = string.IsNullOrEmpty(credenciais.Domain) ? credenciais.UserName : credenciais.Domain + "\\" + credenciais.UserName;

            // The last argument, 0, sets no connection flags. The function returns 0 on success
            // and a Win32 error code otherwise.
            int resultado = WNetAddConnection2(recurso, credenciais.Password, usuario, 0);

            if (resultado != 0)
            {
                throw new Win32Exception(resultado, "Erro ao conectar ao caminho de rede " + caminhoDeRede);
            }
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(RecursoDeRede recurso, string senha, string usuario, int opcoes);

        /// <summary>
        /// With sequential layout and Unicode strings, this class is marshalled as the NETRESOURCE
        /// structure that the native call expects, so the field order must stay as it is.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class RecursoDeRede
        {
            public int Escopo;
            public int Tipo;
            public int TipoDeExibicao;
            public int Uso;
            public string NomeLocal;
            public string NomeRemoto;
            public string Comentario;
            public string Provedor;
        }
    }
}
