/*
 * Sends JSON requests through IHttpClientFactory and turns the replies into typed objects. Every
 * public call goes through SendRawAsync, which builds the request with an optional bearer token,
 * extra headers and a Newtonsoft.Json body. The typed calls then pass the reply through SendAsync,
 * which deserializes it, while DeleteAsync only checks the status code. The class keeps no state
 * besides the factory, so each call takes a fresh HttpClient from it.
 */
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace RevenueDataExchange.WebApi.ApiNegotiator
{
    /// <summary>
    /// Calls the DataExchange through the HTTP client factory with Newtonsoft.Json on the wire. A
    /// JSON body is read whatever the status code, so a refusal comes back as the envelope it
    /// carries; any other failure throws HttpRequestException.
    /// </summary>
    public class GenericHttpClientHandlerService : IGenericHttpClientHandlerService
    {
        private readonly IHttpClientFactory _httpClientFactory;

        public GenericHttpClientHandlerService(IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
        }

        /// <summary>
        /// GET sends no body. authToken defaults to null here and to an empty string in the other
        /// helpers, and SendRawAsync treats both alike by adding no Authorization header.
        /// </summary>
        public Task<T> GetAsync<T>(string uri, string authToken = null, Dictionary<string, string> headers = null)
        {
            return SendAsync<T>(HttpMethod.Get, uri, null, "DefaultClient", authToken, headers);
        }

        /// <summary>
        /// T is both the body type and the reply type, so the reply is read into the same shape
        /// that was posted.
        /// </summary>
        public Task<T> PostAsync<T>(string uri, T data, string authToken = "", Dictionary<string, string> headers = null)
        {
            return SendAsync<T>(HttpMethod.Post, uri, data, "DefaultClient", authToken, headers);
        }

        /// <summary>
        /// Posts a T and reads the reply as TR; ServiceManager calls this with TR set to a Response
        /// envelope.
        /// </summary>
        public Task<TR> PostAsync<T, TR>(string uri, T data, string authToken = "", Dictionary<string, string> headers = null)
        {
            return SendAsync<TR>(HttpMethod.Post, uri, data, "DefaultClient", authToken, headers);
        }

        /// <summary>
        /// Same as the T-only post, but on the factory client named clientName; a name with no
        /// configuration gets a default client from the factory.
        /// </summary>
        public Task<T> PostAsync<T>(string uri, T data, string clientName = "DefaultClient", string authToken = "", Dictionary<string, string> headers = null)
        {
            return SendAsync<T>(HttpMethod.Post, uri, data, clientName, authToken, headers);
        }

        public Task<T> PutAsync<T>(string uri, T data, string authToken = "", Dictionary<string, string> headers = null)
        {
            return SendAsync<T>(HttpMethod.Put, uri, data, "DefaultClient", authToken, headers);
        }

        /// <summary>
        /// A refusal here throws HttpRequestException from EnsureSuccessStatusCode, because there
        /// is no typed body to hand back.
        /// </summary>
        public async Task DeleteAsync(string uri, string authToken = "", Dictionary<string, string> headers = null)
        {
            using var response = await SendRawAsync(HttpMethod.Delete, uri, null, "DefaultClient", authToken, headers);
            response.EnsureSuccessStatusCode();
        }

        private async Task<T> SendAsync<T>(HttpMethod method, string uri, object? data, string clientName, string? authToken, Dictionary<string, string>? headers)
        {
            using var response = await SendRawAsync(method, uri, data, clientName, authToken, headers);
            // The whole body is read as text before the response is disposed when this method
            // returns, so the result holds no link to the connection.
            var body = await response.Content.ReadAsStringAsync();

            // The test is a substring match on the media type. application/json and
            // application/problem+json pass, text/html fails, and a reply with no Content-Type
            // fails too, because the null chain does not compare equal to true.
            if (response.Content.Headers.ContentType?.MediaType?.Contains("json") != true)
            {
                throw new HttpRequestException($"The DataExchange answered {(int)response.StatusCode} {response.ReasonPhrase} without a JSON body.");
            }

            // A body holding the JSON literal null gives null despite the null-forgiving operator;
            // ServiceManager.ForwardAsync turns that into a failure with its ?? fallback.
            return JsonConvert.DeserializeObject<T>(body)!;
        }

        /// <summary>
        /// Returns the response without disposing it; the caller owns it and disposes it through
        /// its own using.
        /// </summary>
        private async Task<HttpResponseMessage> SendRawAsync(HttpMethod method, string uri, object? data, string clientName, string? authToken, Dictionary<string, string>? headers)
        {
            var client = _httpClientFactory.CreateClient(clientName);
            using var request = new HttpRequestMessage(method, uri);

            // An empty or null token adds no header, and this is how ServiceManager sends calls
            // for access rows that need no internal token.
            if (!string.IsNullOrEmpty(authToken))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);

            // The bool result of TryAddWithoutValidation is ignored, so a header that the request
            // header collection refuses, such as a content header like Content-Type, is not sent.
            foreach (var header in headers ?? new Dictionary<string, string>())
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);

            // GET and DELETE always pass null here, so they carry no body.
            if (data is not null)
                request.Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

            return await client.SendAsync(request);
        }
    }
}
