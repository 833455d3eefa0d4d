/*
 * Carries a service result as Data, together with success flags, a message and an error list; each
 * constructor takes a single enums value and derives both flags from it.
 */
namespace RevenueDataExchange.WebApi.Helpers
{
    /// <summary>
    /// The envelope every service answers with. Errors is never null, so callers may add to it.
    /// </summary>
    public class Response<T>
    {
        public Response()
        {
        }

        public Response(T data, enums status)
        {
            // Succeeded and IsSuccessful always start equal; only enums.Successful sets them to
            // true, so NoError counts as not successful.
            Succeeded = IsSuccessful = status == enums.Successful;
            TransactionStatus = status;
            Data = data;
        }

        /// <summary>
        /// With T set to string, new Response&lt;string&gt;("x", enums.Successful) binds to the
        /// message constructor, because C# prefers the non-generic string parameter. This reversed
        /// order is the only way to put a string into Data, as PostPaymentProviderResponseAsync
        /// does.
        /// </summary>
        public Response(enums status, T data) : this(data, status)
        {
        }

        /// <summary>
        /// The status defaults to UnSuccessful, so a bare message means a failure.
        /// </summary>
        public Response(string message, enums status = enums.UnSuccessful)
        {
            Succeeded = IsSuccessful = status == enums.Successful;
            TransactionStatus = status;
            Message = message;
        }

        public bool Succeeded { get; set; }
        public bool IsSuccessful { get; set; }
        public string? StatusCode { get; set; }
        public string? Message { get; set; }
        public List<string> Errors { get; set; } = new();
        public T? Data { get; set; }
        public enums? TransactionStatus { get; set; }
        public enums? Error { get; set; }
    }
}
