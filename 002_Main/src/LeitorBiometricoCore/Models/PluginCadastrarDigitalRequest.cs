/*
 * Request body for registering a fingerprint template for a person and finger; every field may be
 * null.
 */
using System;

namespace LeitorBiometricoCore.Models
{
    public class PluginCadastrarDigitalRequest
    {
        public int? IdDaPessoa { get; set; }

        public string Template { get; set; }

        public int? Dedo { get; set; }

        public Guid? Guid { get; set; }
    }
}
