using System;
using System.Security.Cryptography;
using System.Text;

namespace GALROTEC.Framework.Configuracao
{
    /// <summary>
    /// AES with the fixed Chave and Vetor above, so equal plaintexts always give equal ciphertexts.
    /// Chave must be 16, 24 or 32 bytes and Vetor 16 bytes. Changing either makes every value
    /// already stored with it unreadable, including configuration secrets and license files.
    /// </summary>
    public class ServicoDeCriptografia
    {
        #region chaves
        private static readonly byte[] Chave = Encoding.UTF8.GetBytes("GALROTEC-Framework-Chave-AES-256");
        private static readonly byte[] Vetor = Encoding.UTF8.GetBytes("GALROTEC-Vetor16");
        #endregion

        /// <summary>
        /// Criptografa o texto (UTF-8) com AES e retorna o resultado em Base64.
        /// </summary>
        public string GerarCriptografiaSimples(string texto)
        {
            // Null and empty pass through unchanged, so "" round-trips as "".
            if (string.IsNullOrEmpty(texto))
                return texto;

            using (Aes aes = Aes.Create())
            using (ICryptoTransform criptografador = aes.CreateEncryptor(Chave, Vetor))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(texto);
                return Convert.ToBase64String(criptografador.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// Descriptografa um texto gerado por <see cref="GerarCriptografiaSimples"/>.
        /// Lança exceção quando o texto não é uma saída desta criptografia.
        /// </summary>
        public string DescriptografarCriptografiaSimples(string textoCriptografado)
        {
            // Null and empty pass through unchanged. Text that is not Base64 throws
            // FormatException.
            if (string.IsNullOrEmpty(textoCriptografado))
                return textoCriptografado;

            using (Aes aes = Aes.Create())
            using (ICryptoTransform descriptografador = aes.CreateDecryptor(Chave, Vetor))
            {
                byte[] bytes = Convert.FromBase64String(textoCriptografado);
                return Encoding.UTF8.GetString(descriptografador.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
    }
}
