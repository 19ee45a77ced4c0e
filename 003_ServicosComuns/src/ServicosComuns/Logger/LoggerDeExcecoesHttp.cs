/*
 * Turns an exception into a Portuguese message for the user by testing its runtime type in a fixed
 * order and falling back to a generic text with the exception's own message.
 */
using System;
using System.IO;
using System.Net;

namespace ServicosComuns.Logger;

public static class LoggerDeExcecoesHttp
{
    public static string ObterMensagemDetalhadaDoErro(Exception ex)
    {
        // WebException derives from InvalidOperationException, so this test must come before the
        // InvalidOperationException branch or web errors would get the generic "Operação inválida"
        // text.
        if (ex is WebException webEx)
        {
            // When no HTTP answer arrived, as with a refused connection or a timeout, Response is
            // not an HttpWebResponse and the transport Status is used instead.
            if (webEx.Response is HttpWebResponse response)
            {
                return response.StatusCode switch
                {
                    HttpStatusCode.NotFound => "Erro 404 - O recurso solicitado não foi encontrado no servidor remoto.",
                    HttpStatusCode.Forbidden => "Erro 403 - O acesso ao recurso foi proibido pelo servidor.",
                    HttpStatusCode.InternalServerError => "Erro 500 - Ocorreu um erro interno no servidor remoto.",
                    HttpStatusCode.BadRequest => "Erro 400 - Requisição malformada. Verifique os parâmetros enviados.",
                    HttpStatusCode.Unauthorized => "Erro 401 - Autenticação necessária para acessar o recurso.",
                    HttpStatusCode.RequestTimeout => "Erro 408 - Tempo de requisição excedido no servidor.",
                    _ => $"Erro HTTP {(int)response.StatusCode} - {response.StatusDescription}."
                };
            }
            else
            {
                return webEx.Status switch
                {
                    WebExceptionStatus.ConnectFailure => "Falha ao conectar ao servidor remoto. Verifique sua conexão.",
                    WebExceptionStatus.Timeout => "Erro de tempo limite - O servidor remoto não respondeu a tempo.",
                    WebExceptionStatus.NameResolutionFailure => "Falha na resolução de nome DNS. Verifique o endereço do servidor.",
                    _ => "Erro de comunicação com servidor remoto: " + webEx.Message
                };
            }
        }
        else if (ex is IOException ioEx)
        {
            // Subclasses such as FileNotFoundException also land here.
            return "Erro de leitura/gravação de arquivo: " + ioEx.Message;
        }
        else if (ex is UnauthorizedAccessException)
        {
            return "Acesso negado ao tentar acessar um recurso. Verifique permissões.";
        }
        else if (ex is ArgumentNullException argNullEx)
        {
            // Only ParamName is shown, so a null ParamName leaves the text ending after the colon.
            return "Erro de argumento nulo: " + argNullEx.ParamName;
        }
        else if (ex is InvalidOperationException invalidOpEx)
        {
            return "Operação inválida: " + invalidOpEx.Message;
        }

        return "Erro inesperado: " + ex.Message;
    }
}
