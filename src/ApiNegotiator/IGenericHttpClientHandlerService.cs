/*
 * Contract for sending typed HTTP GET, POST, PUT and DELETE requests, each taking a target URI, an
 * optional auth token and optional extra headers.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Newtonsoft.Json;
using System.Buffers.Binary;
using System.Net.Http.Headers;

namespace RevenueDataExchange.WebApi.ApiNegotiator
{
    public interface IGenericHttpClientHandlerService
    {
        /// <summary>
        /// The only member whose auth token defaults to null rather than an empty string.
        /// </summary>
        Task<T> GetAsync<T>(string uri, string authToken = null, Dictionary<string, string> headers = null);
        Task<T> PostAsync<T>(string uri, T data, string authToken = "", Dictionary<string, string> headers = null);
        Task<TR> PostAsync<T, TR>(string uri, T data, string authToken = "", Dictionary<string, string> headers = null);
        /// <summary>
        /// Adds a named-client choice, defaulting to DefaultClient, ahead of the auth token.
        /// </summary>
        Task<T> PostAsync<T>(string uri, T data, string clientName = "DefaultClient", string authToken = "", Dictionary<string, string> headers = null);
        Task<T> PutAsync<T>(string uri, T data, string authToken = "", Dictionary<string, string> headers = null);
        Task DeleteAsync(string uri, string authToken = "", Dictionary<string, string> headers = null);
    }
}
