using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace TaldeTo
{
    /// <summary>
    /// Object containing the response from the HTTP POST replying with an image
    /// </summary>
    /// <remarks>
    /// This is used for HTTP POST operations that return an image response (e.g. a QR code)
    /// If any data is sent back from the server, this contains that data.
    /// post_failed will be False if the data returned is valid.
    /// post_failed is True if there was a protocol or other error.
    /// </remarks>
    public sealed class HttpPostReplyImage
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
        public Image datablock;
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

        public HttpPostReplyImage()
        {
            Clear();
        }

        internal HttpPostReplyImage(string url, string postBody, Http.IResponse httpResponse, int imageDepth)
        {
            // A failed status returns before the content type or the bytes are looked at.
            if (!httpResponse.IsSuccessStatusCode)
            {
                InitializeError(url, postBody, httpResponse);
                return;
            }
            
            // The desired bit depth may not be supported by the current windows
            // display mode, so we must get the image from the stream as a bitmap,
            // and then convert it to the desired depth if necessary.

            var contentType = httpResponse.ContentType?.MediaType;
            // A missing or blank media type is an error before any bytes are decoded; no HTTP
            // response is passed, so recvdata stays null.
            if (string.IsNullOrWhiteSpace(contentType))
            {
                InitializeError(url, postBody, null, "The response does not contain a valid content type");
                return;
            }
            // Any media type that holds "image" in any casing passes, for example "image/png" or
            // "IMAGE/BMP".
            if (contentType.IndexOf("image", StringComparison.OrdinalIgnoreCase) == -1)
            {
                InitializeError(url, postBody, null, "The response does not contain a valid image content type");
                return;
            }
            
            // Empty or null content bytes give a null datablock but still count as a success.
            InitializeSuccess(url, postBody, GetImageFromBytes(httpResponse.ContentBytes, imageDepth));
        }


        public void Clear()
        {
            response = "";
            responsecode = -1;
            description = "";
            responseurl = "";
            datablock = null;
            recvdata = "";
            senddata = "";
            postfailed = false;
            postexception = "";
        }

        /// <summary>
        /// Unlike InitializeSuccess, fields not set here (recvdata, postfailed, postexception) keep
        /// the values the parameterless constructor gave them through Clear().
        /// </summary>
        internal static HttpPostReplyImage Success(string url, string postBody, Image responseData)
            => new HttpPostReplyImage
            {
                response = "Success",
                responsecode = 0,
                description = "OK",
                responseurl = url,
                datablock = responseData,
                senddata = postBody
            };

        private void InitializeSuccess(string url, string postBody, Image responseData)
        {
            response        = "Success";
            responsecode    = 0;
            description     = "OK";
            responseurl     = url;
            datablock       = responseData;
            senddata        = postBody;
            postfailed      = false;
            postexception   = "";
        }

        private void InitializeError(string url, string postBody, Http.IResponse httpResponse = null,
            string errorMessage = null)
        {
            response = "Error";
            responsecode = 2;
            // The HTTP message takes precedence; errorMessage is used only when there is no
            // response or its message is null.
            description = httpResponse?.Message ?? errorMessage;
            responseurl = url;
            datablock = null;
            recvdata = httpResponse?.Content;
            senddata = postBody;
            postfailed = true;
            postexception = httpResponse?.Exception?.ToString();
        }

        private static Image GetImageFromBytes(byte[] imageBytes, int depth)
        {
            if (imageBytes == null || imageBytes.Length == 0)
                return null;

            // The stream is disposed only after the clone below is made, so the decoded bitmap is
            // used while its stream is still open, and the returned copy does not need it.
            using (var stream = new MemoryStream(imageBytes))
            {
                var result = (Bitmap)Image.FromStream(stream);
                var desiredDepth = GetPixelFormat(depth);
                // Any depth without a matching format keeps the decoded bitmap's own format.
                if (desiredDepth == PixelFormat.Undefined)
                    desiredDepth = result.PixelFormat;

                // The source bitmap is disposed once the copy is made, so only the converted image
                // is returned to the caller.
                using (var toConvert = result)
                    return toConvert.Clone(new Rectangle(0, 0, result.Width, result.Height), desiredDepth);
            }
        }

        private static PixelFormat GetPixelFormat(int depth)
        {
            // Only 1, 4 and 16 bits per pixel map to a format; 16 gives RGB 5-5-5, and any other
            // value such as 8, 24 or 0 gives Undefined.
            switch (depth)
            {
                case 1:  return PixelFormat.Format1bppIndexed;
                case 4:  return PixelFormat.Format4bppIndexed;
                case 16: return PixelFormat.Format16bppRgb555;
                default: return PixelFormat.Undefined;
            }
        }

    } // End of class HttpPostReplyImage

} // End of namespace
