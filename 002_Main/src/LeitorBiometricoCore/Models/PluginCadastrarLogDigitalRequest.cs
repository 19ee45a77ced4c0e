/*
 * Request body for a fingerprint log entry: person, finger, template and Guid, all nullable.
 */
using System;

namespace LeitorBiometricoCore.Models
{
    public class PluginCadastrarLogDigitalRequest
    {
        public int? IdDaPessoa { get; set; }

        public int? Dedo { get; set; }

        public string Template { get; set; }

        public Guid? Guid { get; set; }
    }
}
