using System;

namespace TaldeTo
{
    /// <summary>
    /// Object containing the response from the HTTP POST.
    /// </summary>
    /// <remarks>
    /// This is used for HTTP POST operations that return an XML (document) response.
    /// If any data is sent back from the server, this contains that data.
    /// post_failed will be False if the data returned is valid.
    /// post_failed is True if there was a protocol or other error.
    /// </remarks>
    public sealed class HttpPostReply
    {
        /// <summary>
        /// 'response' from the HTTP POST reply.
        /// </summary>
        public string response;
        /// <summary>
        /// 'responsecode' from the HTTP POST reply.
        /// </summary>
        public string responsecode;
        /// <summary>
        /// 'description' from the HTTP POST reply.
        /// </summary>
        public string description;
        /// <summary>
        /// 'responseurl' from the HTTP POST reply.
        /// </summary>
        public string responseurl;
        /// <summary>
        /// The data block returned from HTTP POST (without tags)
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
        /// Starts every field at an empty string and postfailed at false, so a reply built here
        /// never holds a null field until a caller sets one.
        /// </summary>
        public HttpPostReply()
        {
            Clear();
        }

        /// <summary>
        /// Builds a success reply straight from an XML body without looking at any status code;
        /// each tag value is pulled out of the same raw content.
        /// </summary>
        internal HttpPostReply(string postBody, string responseContent, bool keepLineFeeds)
        {
            response        = Utility.XMLExtract(responseContent, "response", false, false);
            responsecode    = Utility.XMLExtract(responseContent, "responsecode", false, false);
            // Only the description may keep its line feeds, and only when keepLineFeeds is set;
            // the other tags are always extracted with both flags false.
            description     = Utility.XMLExtract(responseContent, "description", keepLineFeeds, false);
            responseurl     = Utility.XMLExtract(responseContent, "responseurl", false, false);
            recvdata        = responseContent;
            senddata        = postBody;
            postfailed      = false;
            postexception   = "";
        }

        internal HttpPostReply(string url, string postBody, Http.IResponse httpResponse, bool keepLineFeeds = false)
        {
            // A non-success status takes the error path, so the XML is never parsed from an error
            // body.
            if (httpResponse.IsSuccessStatusCode)
                Initialize(postBody, httpResponse.Content, keepLineFeeds);
            else
                InitializeError(url, postBody, httpResponse);
        }
        
        private void Initialize(string postBody, string responseContent, bool keepLineFeeds)
        {
            response        = Utility.XMLExtract(responseContent, "response", false, false);
            responsecode    = Utility.XMLExtract(responseContent, "responsecode", false, false);
            description     = Utility.XMLExtract(responseContent, "description", keepLineFeeds, false);
            responseurl     = Utility.XMLExtract(responseContent, "responseurl", false, false);
            recvdata        = responseContent;
            senddata        = postBody;
            postfailed      = false;
            postexception   = "";
        }

         /// <summary>
         /// The responsecode stays a string here, so "2" marks the error where the text and image
         /// replies use the integer 2.
         /// </summary>
         private void InitializeError(string url, string postBody, Http.IResponse httpResponse)
        {
            response        = "Error";
            responsecode    = "2";
            // A Code of -1 means there is no status code to show, so only the message is used;
            // otherwise it reads as "404: Not Found".
            description     = httpResponse.Code != -1 ?
                string.Format("{0}: {1}", httpResponse.Code, httpResponse.Message) :
                httpResponse.Message;
            senddata        = postBody;
            recvdata        = httpResponse.Content;
            postfailed      = true;
            // Holds only the exception message, or null when there was no exception, unlike the
            // text and image replies which keep the full ToString().
            postexception   = httpResponse.Exception?.Message;
            // On failure responseurl is the URL that was posted to, not a value taken from the
            // reply.
            responseurl     = url;
        }

        /// <summary>
        /// Clear the object.
        /// </summary>
        public void Clear()
        {
            response        = "";
            responsecode    = "";
            description     = "";
            responseurl     = "";
            recvdata        = "";
            senddata        = "";
            postfailed      = false;
            postexception   = "";
        }

    } // End of class HttpPostReply

} // End of namespace
