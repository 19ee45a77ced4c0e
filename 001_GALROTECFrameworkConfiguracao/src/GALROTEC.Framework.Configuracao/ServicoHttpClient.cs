/*
 * Sends HTTP requests (form and JSON POST, PATCH, PUT, GET, DELETE) and returns every outcome as
 * an HttpClientResponse rather than throwing. Each public method builds and disposes its own
 * HttpClient, so no headers or connections carry over between calls. Headers go onto that client's
 * DefaultRequestHeaders through AdicionarHeaders and then AdicionarAutenticacao. JSON bodies are
 * the argument's ToString() text. Each response is read as a string and, on the statuses that
 * method accepts, deserialized into T with Newtonsoft.Json. Exceptions become a null StatusCode
 * plus a message that names the failing step.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace GALROTEC.Framework.Configuracao
{
    public static class ServicoHttpClient
    {
        /// <summary>
        /// Posts listaDeParametros as a form-urlencoded body and deserializes the reply into T
        /// whatever its status, ignoring JSON members T lacks. A 4xx error body therefore still
        /// comes back with its status in StatusCode and any matching fields filled in Objeto.
        /// </summary>
        public static async Task<HttpClientResponse<T>> Autenticar<T>(string url,
            IList<KeyValuePair<string, string>> listaDeParametros)
        {
            try
            {
                #region client
                // A new client per call means nothing set here affects other requests, and the
                // using disposes it once the return value is built.
                using (HttpClient client = new HttpClient())
                {

                    #region content
                    // Pairs are encoded in list order, e.g. (grant_type, password) and (user, a b)
                    // become grant_type=password&user=a+b. A null list throws here and is reported
                    // by the outer catch with the Autenticar: prefix.
                    HttpContent content = new FormUrlEncodedContent(listaDeParametros);
                    #endregion


                    #region responseMessage
                    // A malformed url throws UriFormatException here, outside the inner try, so
                    // the outer catch reports it with the Autenticar: prefix and without the url.
                    Uri webUri = new Uri(url);

                    try
                    {
                        // The response is disposed when this using ends, which happens only after
                        // its body has been copied into jsonString.
                        using (HttpResponseMessage responseMessage = await client.PostAsync(webUri, content))
                        {
                            if (responseMessage != null)
                            {
                                // The body is read in full before parsing so it can be echoed in
                                // the error text if deserialization fails.
                                string jsonString = await responseMessage.Content.ReadAsStringAsync();

                                try
                                {
                                    T objeto = JsonConvert.DeserializeObject<T>(jsonString,
                                        new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });

                                    return new HttpClientResponse<T>(responseMessage.StatusCode, objeto);
                                }
                                catch (Exception ex)
                                {
                                    // The server's status is dropped on this path, so callers see
                                    // a null StatusCode even though a reply arrived. The raw body
                                    // follows the exception message.
                                    return new HttpClientResponse<T>(null, $"Autenticar DeserializeObject: {ex.Message} - {jsonString}");
                                }
                            }
                            else
                            {
                                return new HttpClientResponse<T>(null, "Requisição sem retorno");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Covers network failures, timeouts and cancellation of the send or the
                        // body read. The message carries only the exception text.
                        return new HttpClientResponse<T>(null, $"Autenticar client.PostAsync: {ex.Message}");
                    }
                    #endregion
                }
                #endregion
            }
            catch (Exception ex)
            {
                return new HttpClientResponse<T>(null, $"Autenticar: {ex.Message}");
            }
        }

        /// <summary>
        /// Envio de multipart para APIs
        /// </summary>
        /// <typeparam name="T">Classe destino</typeparam>
        /// <param name="url">pega endpoints no appsettings/configuracao</param>
        /// <param name="formData"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public static async Task<HttpClientResponse<T>> PostAsyncForm<T>(string url, MultipartFormDataContent formData, string token = "")
        {
            // Only a 200 reply is deserialized into T. Any other status, including 201 and 204, is
            // read as an ErroApiResponse and reported as text with the status kept.
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    if (!string.IsNullOrEmpty(token))
                    {
                        // The token becomes the whole Authorization value, unlike
                        // AdicionarAutenticacao, which adds the Bearer scheme. Callers therefore
                        // pass the scheme themselves, e.g. Bearer abc. A value the header parser
                        // rejects throws before the inner try and returns with the POST: prefix.
                        client.DefaultRequestHeaders.Add("Authorization", token);
                    }

                    try
                    {
                        // formData is not disposed by this method, so its lifetime stays with the
                        // caller.
                        var responseMessage = await client.PostAsync(url, formData);

                        if (responseMessage != null)
                        {
                            var jsonString = await responseMessage.Content.ReadAsStringAsync();
                            if (responseMessage.StatusCode == HttpStatusCode.OK)
                            {
                                try
                                {
                                    // Members in the JSON that T lacks are ignored here. Malformed
                                    // JSON or a type mismatch still throws and is reported below.
                                    T objeto = JsonConvert.DeserializeObject<T>(jsonString,
                                        new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });

                                    return new HttpClientResponse<T>(responseMessage.StatusCode, objeto);
                                }
                                catch (Exception ex)
                                {
                                    return new HttpClientResponse<T>(null, $"POST DeserializeObject: {ex.Message} - {jsonString}");
                                }
                            }
                            else
                            {
                                try
                                {
                                    // Example: a 400 with body {"code":17,"error":"invalid field"}
                                    // yields MensagemDeErro 17: invalid field, because Newtonsoft
                                    // matches property names without regard to case. An empty or
                                    // null body makes erroApi null, and reading Code then throws
                                    // into the catch below.
                                    var erroApi = JsonConvert.DeserializeObject<ErroApiResponse>(jsonString);
                                    return new HttpClientResponse<T>(responseMessage.StatusCode, $"{erroApi.Code}: {erroApi.Error}");
                                }
                                catch
                                {
                                    // Any parse failure, such as an HTML error page, keeps the
                                    // status and puts the raw body after the Erro desconhecido
                                    // text.
                                    return new HttpClientResponse<T>(responseMessage.StatusCode, $"Erro desconhecido: {jsonString}");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return new HttpClientResponse<T>(null, $"PostAsync client.PostAsync: {ex.Message}, {url}");
                    }

                    // Reached only when PostAsync produced a null response, because every other
                    // path above returns.
                    return new HttpClientResponse<T>(null, "Requisição sem retorno");
                }
            }
            catch (Exception ex)
            {
                return new HttpClientResponse<T>(null, $"POST: {ex.Message}");
            }
        }

        /// <summary>
        /// Same request as PostAsyncForm&lt;T&gt;, but it returns the raw body. A 200 puts the body
        /// in Objeto, and any other status puts it in MensagemDeErro with the status kept.
        /// </summary>
        public static async Task<HttpClientResponse<string>> PostAsyncForm(string url, MultipartFormDataContent formData, string token = "")
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    if (!string.IsNullOrEmpty(token))
                    {
                        client.DefaultRequestHeaders.Add("Authorization", token);
                    }

                    try
                    {
                        var responseMessage = await client.PostAsync(url, formData);

                        if (responseMessage != null)
                        {
                            var jsonString = await responseMessage.Content.ReadAsStringAsync();
                            if (responseMessage.StatusCode == HttpStatusCode.OK)
                            {
                                // The non-nullable status makes this call bind to the (status, T)
                                // constructor, so the body is returned as Objeto.
                                return new HttpClientResponse<string>(responseMessage.StatusCode, jsonString);
                            }
                            else
                            {
                                // The explicit null for Objeto selects the three-argument
                                // constructor, which sends the body to MensagemDeErro. The
                                // two-argument form would put it in Objeto instead.
                                return new HttpClientResponse<string>(responseMessage.StatusCode, null, jsonString);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The url is appended so the failing endpoint shows in the message.
                        // StatusCode stays null because no reply was obtained.
                        return new HttpClientResponse<string>(null, null, $"PostAsync client.PostAsync: {ex.Message}, {url}");
                    }

                    return new HttpClientResponse<string>(null, null, "Requisição sem retorno");
                }
            }
            catch (Exception ex)
            {
                return new HttpClientResponse<string>(null, null, $"POST: {ex.Message}");
            }
        }

        /// <summary>
        /// Autenticação em API. Não guarda o json enviado em variável
        /// </summary>
        /// <typeparam name="T">Tipo de objeto de retorno</typeparam>
        /// <param name="url">Url</param>
        /// <param name="json">Objeto serializável</param>
        /// <returns>HttpClientResponse com o resultado da api.</returns>
        public static async Task<HttpClientResponse<T>> Autenticar<T>(string url, object json)
        {
            // Like the form overload, but posts json.ToString() as application/json. json must
            // already be JSON text or an object whose ToString() yields JSON, such as a JObject;
            // an ordinary class would send its type name. A null json throws outside the inner try
            // and returns with the Autenticar: prefix.
            try
            {
                #region client
                using (HttpClient client = new HttpClient())
                {


                    #region content
                    HttpContent content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                    #endregion


                    #region responseMessage
                    // A malformed url throws here, outside the inner try, and reaches the
                    // UriFormatException handler below, which appends the url to the message.
                    Uri webUri = new Uri(url);

                    try
                    {
                        using (HttpResponseMessage responseMessage = await client.PostAsync(webUri, content))
                        {
                            if (responseMessage != null)
                            {
                                string jsonString = await responseMessage.Content.ReadAsStringAsync();

                                try
                                {
                                    // The status is not checked before parsing, so an error reply
                                    // is also deserialized into T with
                                    // MissingMemberHandling.Ignore. Its status is passed on
                                    // unchanged.
                                    T objeto = JsonConvert.DeserializeObject<T>(jsonString,
                                        new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });

                                    return new HttpClientResponse<T>(responseMessage.StatusCode, objeto);
                                }
                                catch (Exception ex)
                                {
                                    return new HttpClientResponse<T>(null, $"Autenticar DeserializeObject: {ex.Message} - {jsonString}");
                                }
                            }
                            else
                            {
                                return new HttpClientResponse<T>(null, "Requisição sem retorno");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return new HttpClientResponse<T>(null, $"Autenticar client.PostAsync: {ex.Message}");
                    }
                    #endregion
                }
                #endregion
            }
            catch (System.UriFormatException ufe)
            {
                // Reached only by failures raised outside the inner try, such as new Uri(url).
                // Send failures are handled by the inner catch.
                return new HttpClientResponse<T>(null, $"{ufe.Message}, {url}");
            }
            catch (Exception ex)
            {
                return new HttpClientResponse<T>(null, $"Autenticar: {ex.Message}");
            }
        }

        /// <summary>
        /// Blocking version of Autenticar(url, json). Because it waits on .Result, a failure in
        /// PostAsync or ReadAsStringAsync arrives wrapped in AggregateException, and ex.Message is
        /// the wrapper's text rather than the inner error's.
        /// </summary>
        public static HttpClientResponse<T> AutenticarSync<T>(string url, object json)
        {
            try
            {
                #region client

                var hndlr = new System.Net.Http.HttpClientHandler();
                // Proxy use is off, so the request goes directly to the host even when a system
                // proxy is configured. The HttpClient built on this handler disposes the handler
                // when its using ends.
                hndlr.UseProxy = false;
                using (HttpClient client = new HttpClient(hndlr))
                {

                    #region content
                    HttpContent content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                    #endregion


                    #region responseMessage
                    Uri webUri = new Uri(url);

                    try
                    {
                        // .Result blocks the calling thread until the whole reply is buffered. The
                        // read on the next lines blocks again until the body string is ready.
                        using (HttpResponseMessage responseMessage = client.PostAsync(webUri, content).Result)
                        {
                            if (responseMessage != null)
                            {
                                string jsonString = responseMessage.Content.ReadAsStringAsync().Result;

                                try
                                {
                                    T objeto = JsonConvert.DeserializeObject<T>(jsonString,
                                        new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });

                                    return new HttpClientResponse<T>(responseMessage.StatusCode, objeto);
                                }
                                catch (Exception ex)
                                {
                                    return new HttpClientResponse<T>(null, $"Autenticar DeserializeObject: {ex.Message} - {jsonString}");
                                }
                            }
                            else
                            {
                                return new HttpClientResponse<T>(null, "Requisição sem retorno");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return new HttpClientResponse<T>(null, $"Autenticar client.PostAsync: {ex.Message}");
                    }
                    #endregion
                }
                #endregion
            }
            catch (System.UriFormatException ufe)
            {
                return new HttpClientResponse<T>(null, $"{ufe.Message}, {url}");
            }
            catch (Exception ex)
            {
                return new HttpClientResponse<T>(null, $"Autenticar: {ex.Message}");
            }
        }


        /// <summary>
        /// POST em API. Não guarda o json enviado em variável
        /// </summary>
        /// <typeparam name="T">Tipo de objeto de retorno</typeparam>
        /// <param name="url">Url</param>
        /// <param name="json">Objeto serializável</param>
        /// <param name="token">Token para autenticação</param>
        /// <param name="autenticacao">AuthenticationHeaderValue para uso de chaves OCP-APIM</param>
        /// <param name="missingMemberHandling"></param>
        /// <param name="headers"></param>
        /// <returns>HttpClientResponse com o resultado da api.</returns>
        public static async Task<HttpClientResponse<T>> PostAsync<T>(string url,
                                                                     object json,
                                                                     string token = "",
                                                                     AuthenticationHeaderValue autenticacao = null,
                                                                     MissingMemberHandling missingMemberHandling = MissingMemberHandling.Error,
                                                                     Dictionary<string, string> headers = null)
        {
            // Only 200 and 201 are deserialized into T, using the caller's missingMemberHandling.
            // With the default Error, a reply like {"id":1,"extra":2} for a T that has only Id
            // fails and returns with a null status. Other statuses, including 204, return the
            // status with the raw body in MensagemDeErro.
            try
            {
                #region client
                using (HttpClient client = new HttpClient())
                {
                    // Headers are added before authentication, so an Authorization entry in
                    // headers is always replaced or removed by AdicionarAutenticacao.
                    AdicionarHeaders(headers, client);

                    AdicionarAutenticacao(token, autenticacao, client);


                    #region responseMessage
                    try
                    {
                        #region content
                        // The content is built inside the inner try, so a null json is reported
                        // with the PostAsync client.PostAsync prefix and the url.
                        HttpContent content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                        #endregion

                        // Passing url as a string lets HttpClient build the Uri. A relative or
                        // malformed url therefore throws inside the inner try, and the inner catch
                        // reports it with the url appended.
                        HttpResponseMessage responseMessage = await client.PostAsync(url, content);
                        if (responseMessage != null)
                        {
                            var jsonString = await responseMessage.Content.ReadAsStringAsync();

                            try
                            {
                                if (responseMessage.StatusCode == HttpStatusCode.OK || responseMessage.StatusCode == HttpStatusCode.Created)
                                {
                                    T objeto = JsonConvert.DeserializeObject<T>(jsonString,
                                        new JsonSerializerSettings { MissingMemberHandling = missingMemberHandling });
                                    return new HttpClientResponse<T>(responseMessage.StatusCode, objeto);
                                }

                                // jsonString is a string, not T, so this binds to the error
                                // constructor. Example: a 400 with body {"msg":"x"} returns
                                // StatusCode 400 with MensagemDeErro holding that body.
                                return new HttpClientResponse<T>(responseMessage.StatusCode, jsonString);

                            }
                            catch (Exception ex)
                            {
                                // Only deserialization can throw inside this try, so the status is
                                // discarded here and the raw body is appended.
                                return new HttpClientResponse<T>(null, $"POST DeserializeObject: {ex.Message} - {jsonString}");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return new HttpClientResponse<T>(null, $"PostAsync client.PostAsync: {ex.Message}, {url}");
                    }
                    #endregion

                    // Reached only when the response object is null.
                    return new HttpClientResponse<T>(null, "Requisição sem retorno");
                }
                #endregion
            }
            catch (System.UriFormatException ufe)
            {
                return new HttpClientResponse<T>(null, $"{ufe.Message}, {url}");
            }
            catch (Exception ex)
            {
                return new HttpClientResponse<T>(null, $"POST: {ex.Message}");
            }
        }

        /// <summary>
        /// POST em API. Não guarda o json enviado em variável
        /// </summary>
        /// <param name="url">Url</param>
        /// <param name="json">Objeto serializável</param>
        /// <param name="token">Token para autenticação</param>
        /// <param name="autenticacao">AuthenticationHeaderValue para uso de chaves OCP-APIM</param>
        /// <param name="missingMemberHandling"></param>
        /// <param name="headers"></param>
        /// <returns>HttpClientResponse com o resultado da api.</returns>
        public static async Task<HttpClientResponse<string>> PostAsync(string url,
                                                               object json,
                                                               string token = "",
                                                               AuthenticationHeaderValue autenticacao = null,
                                                               MissingMemberHandling missingMemberHandling = MissingMemberHandling.Error,
                                                               Dictionary<string, string> headers = null)
        {
            // Unlike PostAsync<T>, any 2xx status counts as success and the body is returned
            // unparsed. A 200 with body abc gives Objeto abc, while a 404 gives MensagemDeErro
            // with the body and StatusCode 404.
            try
            {
                #region client
                using (HttpClient client = new HttpClient())
                {
                    AdicionarHeaders(headers, client);

                    AdicionarAutenticacao(token, autenticacao, client);


                    #region responseMessage
                    try
                    {
                        #region content
                        HttpContent content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                        #endregion

                        HttpResponseMessage responseMessage = await client.PostAsync(url, content);
                        if (responseMessage != null)
                        {
                            var jsonString = await responseMessage.Content.ReadAsStringAsync();

                            // Casting to int tests the whole 2xx range, so 201 and 204 pass and
                            // 400 does not.
                            if ((int)responseMessage.StatusCode >= 200 && (int)responseMessage.StatusCode < 300)
                            {
                                return new HttpClientResponse<string>(responseMessage.StatusCode, jsonString);
                            }
                            else
                            {
                                // The null Objeto sends the body to MensagemDeErro, so a non-2xx
                                // reply never fills Objeto.
                                return new HttpClientResponse<string>(responseMessage.StatusCode, null, jsonString);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return new HttpClientResponse<string>(null, null, $"PostAsync client.PostAsync: {ex.Message}, {url}");
                    }
                    #endregion

                    return new HttpClientResponse<string>(null, null, "Requisição sem retorno");
                }
                #endregion
            }
            catch (System.UriFormatException ufe)
            {
                return new HttpClientResponse<string>(null, null, $"{ufe.Message}, {url}");
            }
            catch (Exception ex)
            {
                return new HttpClientResponse<string>(null, null, $"POST: {ex.Message}");
            }
        }

        /// <summary>
        /// PATCH em API. Não guarda o json enviado em variável
        /// </summary>
        /// <param name="url">Url</param>
        /// <param name="json">Objeto serializável</param>
        /// <param name="token">Token para autenticação</param>
        /// <param name="autenticacao">AuthenticationHeaderValue para uso de chaves OCP-APIM</param>
        /// <param name="missingMemberHandling"></param>
        /// <param name="headers"></param>
        /// <returns>HttpClientResponse com o resultado da api.</returns>
        public static async Task<HttpClientResponse<string>> PatchAsync(string url,
                                                               object json,
                                                               string token = "",
                                                               AuthenticationHeaderValue autenticacao = null,
                                                               MissingMemberHandling missingMemberHandling = MissingMemberHandling.Error,
                                                               Dictionary<string, string> headers = null)
        {
            // Same flow and 2xx rule as the string PostAsync, but sends PATCH. Unlike PostAsync,
            // send failures leave the url out of the message.
            try
            {
                #region client
                using (HttpClient client = new HttpClient())
                {
                    AdicionarHeaders(headers, client);

                    AdicionarAutenticacao(token, autenticacao, client);


                    #region responseMessage
                    try
                    {
                        #region content
                        HttpContent content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                        #endregion

                        // The content is sent as built, so the target API must accept
                        // application/json on PATCH.
                        HttpResponseMessage responseMessage = await client.PatchAsync(url, content);
                        if (responseMessage != null)
                        {
                            var jsonString = await responseMessage.Content.ReadAsStringAsync();

                            if ((int)responseMessage.StatusCode >= 200 && (int)responseMessage.StatusCode < 300)
                            {
                                return new HttpClientResponse<string>(responseMessage.StatusCode, jsonString);
                            }
                            else
                            {
                                return new HttpClientResponse<string>(responseMessage.StatusCode, null, jsonString);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return new HttpClientResponse<string>(null, null, $"PatchAsync client.PatchAsync: {ex.Message}");
                    }
                    #endregion

                    return new HttpClientResponse<string>(null, null, "Requisição sem retorno");
                }
                #endregion
            }
            catch (System.UriFormatException ufe)
            {
                return new HttpClientResponse<string>(null, null, $"{ufe.Message}, {url}");
            }
            catch (Exception ex)
            {
                return new HttpClientResponse<string>(null, null, $"PATCH: {ex.Message}");
            }
        }


        /// <summary>
        /// POST em API. Não guarda o json enviado em variável
        /// </summary>
        /// <typeparam name="T">Tipo de objeto de retorno</typeparam>
        /// <param name="url">Url</param>
        /// <param name="json">Objeto serializável</param>
        /// <param name="token">Token para autenticação</param>
        /// <param name="autenticacao">AuthenticationHeaderValue para uso de chaves OCP-APIM</param>
        /// <param name="missingMemberHandling"></param>
        /// <param name="headers"></param>
        /// <returns>HttpClientResponse com o resultado da api.</returns>
        public static HttpClientResponse<T> PostSync<T>(string url, object json, string token = "", AuthenticationHeaderValue autenticacao = null, MissingMemberHandling missingMemberHandling = MissingMemberHandling.Error, Dictionary<string, string> headers = null)
        {
            // Blocking form of PostAsync<T>, with the same headers and the same 200/201 rule.
            // Because .Result wraps send and read failures in AggregateException, that wrapper's
            // Message is what follows the PostAsync client.PostAsync prefix.
            try
            {
                #region client
                using (HttpClient client = new HttpClient())
                {
                    AdicionarHeaders(headers, client);

                    AdicionarAutenticacao(token, autenticacao, client);


                    #region responseMessage
                    try
                    {
                        #region content
                        HttpContent content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                        #endregion

                        // Blocks the calling thread until the reply has been buffered.
                        HttpResponseMessage responseMessage = client.PostAsync(url, content).Result;
                        if (responseMessage != null)
                        {
                            var jsonString = responseMessage.Content.ReadAsStringAsync().Result;

                            try
                            {
                                if (responseMessage.StatusCode == HttpStatusCode.OK || responseMessage.StatusCode == HttpStatusCode.Created)
                                {
                                    // The caller's missingMemberHandling applies. Under the
                                    // default Error, any extra property in the reply sends control
                                    // to the catch below with a null status.
                                    T objeto = JsonConvert.DeserializeObject<T>(jsonString,
                                        new JsonSerializerSettings { MissingMemberHandling = missingMemberHandling });
                                    return new HttpClientResponse<T>(responseMessage.StatusCode, objeto);
                                }

                                // Binds to the error constructor because jsonString is not a T, so
                                // non-200/201 bodies land in MensagemDeErro.
                                return new HttpClientResponse<T>(responseMessage.StatusCode, jsonString);

                            }
                            catch (Exception ex)
                            {
                                return new HttpClientResponse<T>(null, $"POST DeserializeObject: {ex.Message} - {jsonString}");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return new HttpClientResponse<T>(null, $"PostAsync client.PostAsync: {ex.Message}, {url}");
                    }
                    #endregion

                    return new HttpClientResponse<T>(null, "Requisição sem retorno");
                }
                #endregion
            }
            catch (System.UriFormatException ufe)
            {
                return new HttpClientResponse<T>(null, $"{ufe.Message}, {url}");
            }
            catch (Exception ex)
            {
                return new HttpClientResponse<T>(null, $"POST: {ex.Message}");
            }
        }

        /// <summary>
        /// GET em API.
        /// </summary>
        /// <typeparam name="T">Tipo de objeto de retorno</typeparam>
        /// <param name="url">Url</param>
        /// <param name="parametros">Parâmetros concatenados à url</param>
        /// <param name="token">Token para autenticação</param>
        /// <returns>HttpClientResponse com o resultado da api.</returns>
        public static async Task<HttpClientResponse<T>> GetAsync<T>(string url, string parametros,
                                                                    string token = "",
                                                                    AuthenticationHeaderValue autenticacao = null,
                                                                    MissingMemberHandling missingMemberHandling = MissingMemberHandling.Error,
                                                                    Dictionary<string, string> headers = null)
        {
            // Only 200 is deserialized into T. Any other status returns the status plus the raw
            // body as error text. Failure messages from this method reuse the POST and PostAsync
            // prefixes.
            try
            {
                #region client
                using (HttpClient client = new HttpClient())
                {
                    AdicionarHeaders(headers, client);

                    AdicionarAutenticacao(token, autenticacao, client);

                    #region responseMessage
                    try
                    {
                        // parametros is appended as is, so it must bring its own ? and encoding.
                        // For example, url .../itens with parametros ?id=5&ativo=true requests
                        // .../itens?id=5&ativo=true. A null parametros adds nothing, because
                        // string concatenation treats null as empty.
                        HttpResponseMessage responseMessage = await client.GetAsync(url + parametros);
                        if (responseMessage != null)
                        {
                            string jsonString = await responseMessage.Content.ReadAsStringAsync();

                            try
                            {
                                if (responseMessage.StatusCode == HttpStatusCode.OK)
                                {
                                    T objeto = JsonConvert.DeserializeObject<T>(jsonString,
                                        new JsonSerializerSettings { MissingMemberHandling = missingMemberHandling });

                                    return new HttpClientResponse<T>(responseMessage.StatusCode, objeto);
                                }

                                // A 404 or 500 lands here with its body as MensagemDeErro and
                                // Objeto left at default(T).
                                return new HttpClientResponse<T>(responseMessage.StatusCode, jsonString);


                            }
                            catch (Exception ex)
                            {
                                return new HttpClientResponse<T>(null, $"POST DeserializeObject: {ex.Message} - {jsonString}");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return new HttpClientResponse<T>(null, $"PostAsync client.PostAsync: {ex.Message}, {url}");
                    }
                    #endregion

                    return new HttpClientResponse<T>(null, "Requisição sem retorno");
                }
                #endregion
            }
            catch (System.UriFormatException ufe)
            {
                return new HttpClientResponse<T>(null, $"{ufe.Message}, {url}");
            }
            catch (Exception ex)
            {
                return new HttpClientResponse<T>(null, $"POST: {ex.Message}");
            }
        }

        /// <summary>
        /// PUT em API. Não guarda o json enviado em variável
        /// </summary>
        /// <typeparam name="T">Tipo de objeto de retorno</typeparam>
        /// <param name="url">Url</param>
        /// <param name="json">Objeto serializável</param>
        /// <param name="token">Token para autenticação</param>
        /// <returns>HttpClientResponse com o resultado da api.</returns>
        public static async Task<HttpClientResponse<T>> PutAsync<T>(string url, object json,
                                                                    string token = "",
                                                                    AuthenticationHeaderValue autenticacao = null,
                                                                    MissingMemberHandling missingMemberHandling = MissingMemberHandling.Error,
                                                                    Dictionary<string, string> headers = null)
        {
            // PUT with json.ToString() as application/json. Only 200 is deserialized, so a 201 or
            // 204 reply comes back as the status plus the body in MensagemDeErro.
            try
            {
                #region client
                using (HttpClient client = new HttpClient())
                {
                    AdicionarHeaders(headers, client);

                    AdicionarAutenticacao(token, autenticacao, client);

                    #region responseMessage
                    try
                    {
                        var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");

                        // A relative or malformed url throws inside this try, and the inner catch
                        // reports it without the url.
                        HttpResponseMessage responseMessage = await client.PutAsync(url, content);
                        if (responseMessage != null)
                        {
                            string jsonString = await responseMessage.Content.ReadAsStringAsync();

                            try
                            {
                                if (responseMessage.StatusCode == HttpStatusCode.OK)
                                {
                                    // An empty 200 body does not reach an exception path here.
                                    // Malformed JSON, or members rejected by
                                    // missingMemberHandling, go to the catch below with a null
                                    // status.
                                    T objeto = JsonConvert.DeserializeObject<T>(jsonString,
                                        new JsonSerializerSettings { MissingMemberHandling = missingMemberHandling });

                                    return new HttpClientResponse<T>(responseMessage.StatusCode, objeto);
                                }

                                return new HttpClientResponse<T>(responseMessage.StatusCode, jsonString);

                            }
                            catch (Exception ex)
                            {
                                return new HttpClientResponse<T>(null, $"PUT DeserializeObject: {ex.Message} - {jsonString}");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return new HttpClientResponse<T>(null, $"PutAsync client.PutAsync: {ex.Message}");
                    }
                    #endregion

                    return new HttpClientResponse<T>(null, "Requisição sem retorno");
                }
                #endregion
            }
            catch (System.UriFormatException ufe)
            {
                return new HttpClientResponse<T>(null, $"{ufe.Message}, {url}");
            }
            catch (Exception ex)
            {
                return new HttpClientResponse<T>(null, $"PUT: {ex.Message}");
            }
        }

        /// <summary>
        /// DELETE em API.
        /// </summary>
        /// <typeparam name="T">Tipo de objeto de retorno</typeparam>
        /// <param name="url">Url</param>
        /// <param name="token">Token para autenticação</param>
        /// <returns>HttpClientResponse com o resultado da api.</returns>
        public static async Task<HttpClientResponse<T>> DeleteAsync<T>(string url,
                                                                       string token = "",
                                                                       AuthenticationHeaderValue autenticacao = null,
                                                                       MissingMemberHandling missingMemberHandling = MissingMemberHandling.Error,
                                                                       Dictionary<string, string> headers = null)
        {
            // Sends DELETE without a body. A 200 reply is deserialized into T, while other
            // statuses, including 204, keep the raw body as error text with their status.
            try
            {
                #region client
                using (HttpClient client = new HttpClient())
                {
                    AdicionarHeaders(headers, client);

                    AdicionarAutenticacao(token, autenticacao, client);

                    #region responseMessage
                    try
                    {
                        HttpResponseMessage responseMessage = await client.DeleteAsync(url);
                        if (responseMessage != null)
                        {
                            string jsonString = await responseMessage.Content.ReadAsStringAsync();

                            try
                            {
                                // Only an exact 200 counts, unlike the DeleteAsync overload with a
                                // body, which accepts any 2xx.
                                if (responseMessage.StatusCode == HttpStatusCode.OK)
                                {
                                    T objeto = JsonConvert.DeserializeObject<T>(jsonString,
                                        new JsonSerializerSettings { MissingMemberHandling = missingMemberHandling });

                                    return new HttpClientResponse<T>(responseMessage.StatusCode, objeto);
                                }

                                return new HttpClientResponse<T>(responseMessage.StatusCode, jsonString);

                            }
                            catch (Exception ex)
                            {
                                return new HttpClientResponse<T>(null, $"DELETE DeserializeObject: {ex.Message} - {jsonString}");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in this try, whether a bad url or a network error, is
                        // reported under the DeleteAsync client.PostAsync prefix.
                        return new HttpClientResponse<T>(null, $"DeleteAsync client.PostAsync: {ex.Message}");
                    }
                    #endregion

                    return new HttpClientResponse<T>(null, "Requisição sem retorno");
                }
                #endregion
            }
            catch (System.UriFormatException ufe)
            {
                return new HttpClientResponse<T>(null, $"{ufe.Message}, {url}");
            }
            catch (Exception ex)
            {
                return new HttpClientResponse<T>(null, $"DELETE: {ex.Message}");
            }
        }

        /// <summary>
        /// DELETE em API. Não guarda o json enviado em variável
        /// </summary>
        /// <typeparam name="T">Tipo de objeto de retorno</typeparam>
        /// <param name="url">Url</param>
        /// <param name="json">Objeto serializável</param>
        /// <param name="token">Token para autenticação</param>
        /// <returns>HttpClientResponse com o resultado da api.</returns>
        public static async Task<HttpClientResponse<T>> DeleteAsync<T>(string url,
            object json,
            string token = "",
            AuthenticationHeaderValue autenticacao = null,
            MissingMemberHandling missingMemberHandling = MissingMemberHandling.Error,
            Dictionary<string, string> headers = null)
        {
            // Sends DELETE with a JSON body and accepts any 2xx as success, deserializing the body
            // into T.
            try
            {
                #region client
                using (HttpClient client = new HttpClient())
                {
                    AdicionarHeaders(headers, client);

                    AdicionarAutenticacao(token, autenticacao, client);

                    #region responseMessage
                    try
                    {
                        var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");

                        // HttpClient.DeleteAsync takes no content, so the request is built by hand
                        // to carry a body. new Uri(url) sits inside the inner try, so a malformed
                        // url is reported by the inner catch, not the UriFormatException handler.
                        HttpRequestMessage request = new HttpRequestMessage { Content = content, Method = HttpMethod.Delete, RequestUri = new Uri(url) };
                        // SendAsync still applies the DefaultRequestHeaders set above, so extra
                        // headers and Authorization reach this request too.
                        HttpResponseMessage responseMessage = await client.SendAsync(request);
                        if (responseMessage != null)
                        {
                            string jsonString = await responseMessage.Content.ReadAsStringAsync();

                            try
                            {
                                // Example: 200 or 204 with a JSON body is parsed into T, while 404
                                // returns its status and body as MensagemDeErro.
                                if ((int)responseMessage.StatusCode >= 200 && (int)responseMessage.StatusCode < 300)
                                {
                                    T objeto = JsonConvert.DeserializeObject<T>(jsonString,
                                        new JsonSerializerSettings { MissingMemberHandling = missingMemberHandling });

                                    return new HttpClientResponse<T>(responseMessage.StatusCode, objeto);
                                }

                                return new HttpClientResponse<T>(responseMessage.StatusCode, jsonString);
                            }
                            catch (Exception ex)
                            {
                                return new HttpClientResponse<T>(null, $"DELETE DeserializeObject: {ex.Message} - {jsonString}");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return new HttpClientResponse<T>(null, $"DeleteAsync client.SendAsync: {ex.Message}");
                    }
                    #endregion

                    return new HttpClientResponse<T>(null, "Requisição sem retorno");
                }
                #endregion
            }
            catch (System.UriFormatException ufe)
            {
                return new HttpClientResponse<T>(null, $"{ufe.Message}, {url}");
            }
            catch (Exception ex)
            {
                return new HttpClientResponse<T>(null, $"DELETE: {ex.Message}");
            }
        }

        /// <summary>
        /// Chooses the Authorization header. A bearer token is used only when no explicit header
        /// value is given; for example, token abc with autenticacao null gives Bearer abc.
        /// Otherwise autenticacao wins and token is ignored. When both are absent, the assignment
        /// sets null, which removes any Authorization added through headers.
        /// </summary>
        static void AdicionarAutenticacao(string token, AuthenticationHeaderValue autenticacao, HttpClient client)
        {
            if (autenticacao == null && !string.IsNullOrEmpty(token))
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            else
            {
                // Assigning the header object replaces any earlier Authorization value instead of
                // appending to it.
                client.DefaultRequestHeaders.Authorization = autenticacao;
            }
        }

        /// <summary>
        /// Adds each pair with DefaultRequestHeaders.Add, which validates names and values. A
        /// content header name such as Content-Type, or an unparseable value, throws outside the
        /// inner try, so the call returns through the outer catch with the method's generic prefix.
        /// A null dictionary adds nothing.
        /// </summary>
        private static void AdicionarHeaders(Dictionary<string, string> headers, HttpClient client)
        {
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    // Add appends rather than replaces, so a header already present on the client
                    // would gain a second value. On the fresh client each method creates, only
                    // this dictionary supplies values.
                    client.DefaultRequestHeaders.Add(header.Key, header.Value);
                }
            }
        }
    }
}
