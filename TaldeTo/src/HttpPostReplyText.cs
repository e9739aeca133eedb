namespace TaldeTo
{
    /// <summary>
    /// Object containing the response from the HTTP POST replying with plaintext
    /// </summary>
    /// <remarks>
    /// This is used for HTTP POST operations that return an textual response.
    /// If any data is sent back from the server, this contains that data.
    /// post_failed will be False if the data returned is valid.
    /// post_failed is True if there was a protocol or other error.
    /// </remarks>
    public sealed class HttpPostReplyText
    {
        /// <summary>
        /// 'response' from the HTTP POST reply.
        /// </summary>
        public string response;
        /// <summary>
        /// 'responsecode' from the HTTP POST reply.
        /// </summary>
        public int responsecode;
        /// <summary>
        /// 'description' from the HTTP POST reply.
        /// </summary>
        public string description;
        /// <summary>
        /// 'responseurl' from the HTTP POST reply.
        /// </summary>
        public string responseurl;
        /// <summary>
        /// The data block returned from HTTP POST (without tags).
        /// </summary>
        public string datablock;
        /// <summary>
        /// The data received in the clear (i.e. the reply) for a logging purpose
        /// </summary>
        public string recvdata;
        /// <summary>
        /// The data sent in the clear (i.e. the request post) for a logging purpose
        /// </summary>
        public string senddata;
        /// <summary>
        /// Whatever state (failed or ok) the HTTP transaction was in
        /// </summary>
        public bool postfailed;
        /// <summary>
        /// If a DotNET exception happened, it is stringified here
        /// </summary>
        public string postexception;

        /// <summary>
        /// Clear sets responsecode to -1, which differs from both 0 (success) and 2 (error), so an
        /// unset reply can be told apart.
        /// </summary>
        public HttpPostReplyText()
        {
            Clear();
        }

        internal HttpPostReplyText(string url, string postBody, Http.IResponse httpResponse)
        {
            if (httpResponse.IsSuccessStatusCode)
                InitializeSuccess(url, postBody, httpResponse.Content);
            else
                InitializeError(url, postBody, httpResponse);
        }

        /// <summary>
        /// A plain text reply has no tags to parse, so the same content goes into both datablock
        /// and recvdata, and the outcome fields are fixed values.
        /// </summary>
        private void InitializeSuccess(string url, string postBody, string responseContent)
        {
            response        = "Success";
            responsecode    = 0;
            description     = "OK";
            responseurl     = url;
            datablock       = responseContent;
            recvdata        = responseContent;
            senddata        = postBody;
            postfailed      = false;
            postexception   = "";
        }

        private void InitializeError(string url, string postBody, Http.IResponse postResponse)
        {
            response        = "Error";
            responsecode    = 2;
            // A Code of -1 leaves out the code prefix; any other code gives text such as "500:
            // Internal Server Error".
            description     = postResponse.Code != -1 ?
                string.Format("{0}: {1}", postResponse.Code, postResponse.Message) :
                postResponse.Message;
            responseurl     = url;
            datablock       = postResponse.Content;
            recvdata        = postResponse.Content;
            senddata        = postBody;
            postfailed      = true;
            postexception   = postResponse.Exception?.ToString();
        }

        public void Clear()
        {
            response = "";
            responsecode = -1;
            description = "";
            responseurl = "";
            datablock = "";
            recvdata = "";
            senddata = "";
            postfailed = false;
            postexception = "";
        }

    } // End of class HttpPostReplyText

} // End of namespace
