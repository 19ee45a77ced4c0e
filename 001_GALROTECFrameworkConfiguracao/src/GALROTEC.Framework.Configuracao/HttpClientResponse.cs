/*
 * Holds the result of an HTTP call made by ServicoHttpClient: the status code, a deserialized body
 * in Objeto, or text in MensagemDeErro. A null status marks an exception or a body that could not
 * be parsed.
 */
using System.Net;

namespace GALROTEC.Framework.Configuracao
{
    public class HttpClientResponse<T>
    {
        public HttpClientResponse(HttpStatusCode? statusCode)
        {
            StatusCode = statusCode;
        }

        /// <summary>
        /// When T is string, a non-null status plus one string binds here rather than to the error
        /// constructor, so that string lands in Objeto.
        /// </summary>
        public HttpClientResponse(HttpStatusCode statusCode, T responseObject) : this(statusCode)
        {
            Objeto = responseObject;
        }

        public HttpClientResponse(HttpStatusCode? statusCode, string error) : this(statusCode)
        {
            MensagemDeErro = error;
        }

        public HttpClientResponse(HttpStatusCode? statusCode, T responseObject, string error) : this(statusCode)
        {
            MensagemDeErro = error;
            Objeto = responseObject;
        }

        public HttpStatusCode? StatusCode { get; set; }
        public T Objeto { get; set; }
        public string MensagemDeErro { get; set; }
    }

    public class ErroApiResponse
    {
        public int Code { get; set; }
        public string Error { get; set; }
    }
}
