// Inicia os substitutos (stand-ins) dos servidores externos usados pelo Back end; as portas vêm de appsettings.json.
using System.Security.Cryptography.X509Certificates;
using Servidores;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
var configuracao = builder.Configuration;
string pastaDoProjeto = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../.."));
var certificado = X509Certificate2.CreateFromPemFile(
    Path.Combine(pastaDoProjeto, configuracao["Certificado:Arquivo"]),
    Path.Combine(pastaDoProjeto, configuracao["Certificado:Chave"]));

int portaDoSistema = configuracao.GetValue<int>("SistemaMetadados:Porta");
int portaDoKeyVault = configuracao.GetValue<int>("AzureKeyVault:Porta");
int portaDoServiceBus = configuracao.GetValue<int>("AzureServiceBus:Porta");
int portaDoSmtp2Go = configuracao.GetValue<int>("Smtp2Go:Porta");
int portaDoSendGrid = configuracao.GetValue<int>("SendGrid:Porta");

builder.WebHost.ConfigureKestrel(kestrel =>
{
    kestrel.ListenLocalhost(portaDoSistema, o => o.UseHttps(certificado));
    kestrel.ListenLocalhost(portaDoKeyVault, o => o.UseHttps(certificado));
    kestrel.ListenLocalhost(portaDoServiceBus);
    kestrel.ListenLocalhost(portaDoSmtp2Go, o => o.UseHttps(certificado));
    kestrel.ListenLocalhost(portaDoSendGrid, o => o.UseHttps(certificado));
});
builder.Services.AddHostedService<ServidorSqlServer>();
builder.Services.AddHostedService<ProxyHttps>();
EntregaSmtp.Servidor = configuracao["Smtp:Servidor"];
EntregaSmtp.Porta = configuracao.GetValue<int>("Smtp:Porta");

var app = builder.Build();
SistemaMetadados.Mapear(app.MapGroup("").RequireHost($"*:{portaDoSistema}"), configuracao["SistemaMetadados:NomeDaAplicacao"]);
var cofre = app.MapGroup("").RequireHost($"*:{portaDoKeyVault}");
EntraId.Mapear(cofre, configuracao);
AzureKeyVault.Mapear(cofre, configuracao);
AzureServiceBus.Mapear(app.MapGroup("").RequireHost($"*:{portaDoServiceBus}"), configuracao);
Smtp2Go.Mapear(app.MapGroup("").RequireHost($"*:{portaDoSmtp2Go}"), configuracao);
ApiSendGrid.Mapear(app.MapGroup("").RequireHost($"*:{portaDoSendGrid}", "api.sendgrid.com"), configuracao);
app.Run();
