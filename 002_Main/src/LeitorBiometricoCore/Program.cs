/*
 * Starts the reader application. It first registers the metadados URL scheme, so that links using
 * that scheme launch this executable with the link as its argument. It then lets only one instance
 * run, using a named system mutex. Registration happens before the mutex wait, so even a second
 * launch that exits still refreshes the registry entry.
 */
using GALROTEC.Framework.Configuracao;
using LeitorBiometricoCore.Models;
using LeitorBiometricoCore.Models.Enums;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Windows.Forms;

namespace LeitorBiometricoCore
{
    static class Program
    {
        /// <summary>
        /// Named, so processes in the same session share one mutex; it is created unowned, so a
        /// process owns it only after WaitOne succeeds.
        /// </summary>
        private static Mutex mutex = new Mutex(false, "LeitorBiometrico");

        [STAThread]
        static void Main()
        {
            RegistrarURLProtocolo("metadados", Application.ExecutablePath);

            try
            {
                // Waits up to three seconds for an earlier instance to release the mutex; if it
                // stays held, this process exits without showing a form.
                if (mutex.WaitOne(timeout: TimeSpan.FromMilliseconds(3000), exitContext: false))
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new Form1());
                }
                else
                {
                    Environment.Exit(0);
                }
            }
            finally { mutex.ReleaseMutex(); }
        }

        static void RegistrarURLProtocolo(string nomeDoProtocolo, string caminhoBase)
        {
            // Quotes both the path and %1, giving for example "C:\app\Leitor.exe" "%1", so a path
            // or link containing spaces arrives as a single argument.
            string comando = "\"" + caminhoBase + "\" \"%1\"";

            try
            {
                RegistryKey key = Registry.ClassesRoot.OpenSubKey(nomeDoProtocolo, true);

                if (key == null)
                {
                    key = Registry.ClassesRoot.CreateSubKey(nomeDoProtocolo);
                    key.SetValue(string.Empty, "URL: " + nomeDoProtocolo + " Protocolo");
                    key.SetValue("URL Protocol", string.Empty);

                    using (RegistryKey chaveDoComando = key.CreateSubKey(@"shell\open\command"))
                        chaveDoComando.SetValue(string.Empty, comando);
                }
                else
                {
                    key.SetValue("URL Protocol", string.Empty); // registros antigos podem não ter a marca de protocolo
                    RegistryKey subKey = key.OpenSubKey(@"shell\open\command", true) ?? key.CreateSubKey(@"shell\open\command");
                    // Rewrites the command only when it differs, for example after the executable
                    // has moved.
                    if (subKey.GetValue("")?.ToString() != comando)
                    {
                        subKey.DeleteValue("", false);
                        subKey.SetValue(string.Empty, comando);
                    }
                    subKey.Close();
                }

                key.Close();
            }
            catch (Exception ex)
            {
                // Registry failures, such as lacking write access to HKEY_CLASSES_ROOT, are only
                // printed, and startup continues.
                Console.WriteLine("Exception: " + ex.Message);
            }
        }
    }
}
