using System;
using Microsoft.AspNetCore.Hosting;

namespace ServicosComuns
{
    public class InformacoesDoAmbiente
    {
        public static IWebHostEnvironment servidor;

        public static String ProtocoloURI => "https://";
    }
}
