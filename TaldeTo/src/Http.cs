using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TaldeTo
{
    /// <summary>
    /// Posts one request body to the gateway and hands back what came of it. A refused connection
    /// or a timeout is not thrown: it comes back as a response that is not successful, with Code -1
    /// and its exception.
    /// </summary>
    internal class Http
    {
        /// <summary>
        /// The result of one post.
        /// </summary>
        internal interface IResponse
        {
            bool IsSuccessStatusCode { get; }
            int Code { get; }
            string Message { get; }
            string Content { get; }
            byte[] ContentBytes { get; }
            MediaTypeHeaderValue ContentType { get; }
            Exception Exception { get; }
        }

        private sealed class Response : IResponse
        {
            public bool IsSuccessStatusCode { get; set; }
            public int Code { get; set; } = -1;
            public string Message { get; set; }
            public string Content { get; set; }
            public byte[] ContentBytes { get; set; }
            public MediaTypeHeaderValue ContentType { get; set; }
            public Exception Exception { get; set; }
        }

        private readonly IWebProxy _proxy;
        private readonly Uri _uri;

        /// <summary>
        /// When set, each post carries the library's version in an X-TaldeTo-Version header.
        /// </summary>
        public bool AddVersionHeader { get; set; } = true;

        public Http(IWebProxy proxy, Uri uri)
        {
            _proxy = proxy;
            _uri = uri;
        }

        /// <summary>
        /// Posts to an absolute url through a client of its own, using the given proxy unless it is null.
        /// </summary>
        public async Task<IResponse> PostAsync(string url, string body, string contentType = "application/x-www-form-urlencoded",
            string accept = null, int timeout = 60, CancellationToken cancellationToken = default)
        {
            var handler = new HttpClientHandler();
            if (_proxy != null)
            {
                handler.Proxy = _proxy;
                handler.UseProxy = true;
            }
            using (var client = new HttpClient(handler))
                return await SendAsync(client, new Uri(url ?? _uri.ToString()), body, contentType, accept, timeout, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts through a caller's client; the path resolves against its BaseAddress.
        /// </summary>
        public Task<IResponse> PostAsync(HttpClient httpClient, string path, string body, string contentType = "application/x-www-form-urlencoded",
            string accept = null, int timeout = 60, CancellationToken cancellationToken = default)
            => SendAsync(httpClient, new Uri(httpClient.BaseAddress, path), body, contentType, accept, timeout, cancellationToken);

        private async Task<IResponse> SendAsync(HttpClient client, Uri uri, string body, string contentType, string accept,
            int timeout, CancellationToken cancellationToken)
        {
            var result = new Response();
            try
            {
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
                {
                    if (timeout > 0)
                        cts.CancelAfter(TimeSpan.FromSeconds(timeout));
                    request.Content = new StringContent(body ?? "", Encoding.UTF8, contentType ?? "application/x-www-form-urlencoded");
                    if (!string.IsNullOrEmpty(accept))
                        request.Headers.Accept.ParseAdd(accept);
                    if (AddVersionHeader)
                        request.Headers.TryAddWithoutValidation("X-TaldeTo-Version", typeof(Http).Assembly.GetName().Version.ToString());
                    using (var reply = await client.SendAsync(request, cts.Token).ConfigureAwait(false))
                    {
                        result.IsSuccessStatusCode = reply.IsSuccessStatusCode;
                        result.Code = (int)reply.StatusCode;
                        result.Message = reply.ReasonPhrase;
                        result.ContentType = reply.Content?.Headers.ContentType;
                        result.ContentBytes = reply.Content == null ? new byte[0] : await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        result.Content = Encoding.UTF8.GetString(result.ContentBytes);
                    }
                }
            }
            catch (Exception ex)
            {
                // A refused connection, a timeout or a cancelled post: no status code to give.
                result.IsSuccessStatusCode = false;
                result.Code = -1;
                result.Message = ex is OperationCanceledException ? "The request timed out" : (ex.InnerException ?? ex).Message;
                result.Content = "";
                result.Exception = ex;
            }
            return result;
        }
    }
}
