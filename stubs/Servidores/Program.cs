// Inicia os substitutos (stand-ins) dos servidores externos usados pelo Back end; as portas vêm de appsettings.json.
using System.Security.Cryptography.X509Certificates;
using Servidores;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
var configuracao = builder.Configuration;
string pastaDoProjeto = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../.."));
var certificado = X509Certificate2.CreateFromPemFile(
    Path.Combine(pastaDoProjeto, configuracao["Certificado:Arquivo"]),
    Path.Combine(pastaDoProjeto, configuracao["Certificado:Chave"]));

builder.WebHost.ConfigureKestrel(kestrel =>
{
    kestrel.ListenLocalhost(configuracao.GetValue<int>("SistemaMetadados:Porta"), o => o.UseHttps(certificado));
});

builder.Services.AddHostedService<ServidorSqlServer>();

var app = builder.Build();
SistemaMetadados.Mapear(app, configuracao["SistemaMetadados:NomeDaAplicacao"]);
app.Run();
