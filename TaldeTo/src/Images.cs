#pragma warning disable CS1591 //Ignore  Missing XML Comment warnings
#pragma warning restore CS4014


using System;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using System.Drawing;

namespace TaldeTo
{
    /// <summary>
    /// Thin client for the image and receipt services. Every call posts a form-encoded body and
    /// wraps the result in a reply object. Missing configuration is reported as a "Fail" reply with
    /// responsecode "1" instead of an exception.
    /// </summary>
    public class Images
    {
        // Private Const attributes
        private const string DOWNLOAD_CHECK_BASE_URL = "/wswebservices/images.asmx/DownloadCheck";
        private const string DOWNLOAD_SIGNATURE_BASE_URL = "/wswebservices/images.asmx/DownloadSignature";
        private const string DOWNLOAD_RECEIPT_BASE_URL = "/wswebservices/images.asmx/DownloadReceipt";
        private const string UPLOAD_CHECK_BASE_URL = "/wswebservices/images.asmx/UploadCheck";
        private const string UPLOAD_SIGNATURE_BASE_URL = "/wswebservices/images.asmx/UploadSignature";
        private const string UPLOAD_RECEIPT_BASE_URL = "/wswebservices/images.asmx/UploadReceipt";
        private const string GET_SIGNATURE_IMAGE_BASE_URL = "/wswebservices/GetSignatureImage.ashx";
        private const string GET_RECEIPT_BASE_URL = "/wswebservices/getreceipt.asp";
        private const string GET_EMV_RECEIPT_DATA_BASE_URL = "/wswebservices/GetEMVReceiptData.asp";
        private const string GET_RECEIPT_IMAGE_BASE_URL = "/wswebservices/GetReceiptImage.ashx";
        private const string GET_SESSION_RECEIPT_BASE_URL = "/wswebservices/getsessionreceipt.asp";
        private const string SEND_RECEIPT_BASE_URL = "/wswebservices/sendreceipt.asp";
        private const string SEND_SESSION_RECEIPT_BASE_URL = "/wswebservices/sendsessionreceipt.asp";
        private const string GET_QR_CODE_BASE_URL = "/wswebservices/GetQRCode.ashx";
        /// <summary>
        /// Copied onto every Http helper this class creates, so changing it affects the next call
        /// only.
        /// </summary>
        public bool AddVersionHeader { get; set; } = true;


        // Public Class attributes
        public TaldeTo Parent;

        /// <summary>
        /// Every settings property here forwards to Parent. Even a getter creates a default TaldeTo
        /// when Parent is null, so reading a property can assign Parent.
        /// </summary>
        public string transURL
        {
            get
            {
                // Reading transURL on a parent-less instance assigns a new TaldeTo, and later
                // settings go to that object.
                if (Parent == null)
                    Parent = new TaldeTo();
                return Parent.transURL;
            }
            set
            {
                if (Parent == null)
                    Parent = new TaldeTo();
                Parent.transURL = value;
            }
        }
        /// <summary>
        /// All calls read statsURL as the base address for the default overloads. A null, empty or
        /// whitespace value makes them return a Fail reply without sending anything.
        /// </summary>
        public string statsURL
        {
            get
            {
                // The getter creates a parent as a side effect, like the other forwarding
                // properties.
                if (Parent == null)
                    Parent = new TaldeTo();
                return Parent.statsURL;
            }
            set
            {
                if (Parent == null)
                    Parent = new TaldeTo();
                Parent.statsURL = value;
            }
        }
        /// <summary>
        /// The proxy is only used by the overloads that build their own connection. The HttpClient
        /// overloads pass null.
        /// </summary>
        public System.Net.IWebProxy Proxy
        {
            get
            {
                if (Parent == null)
                    Parent = new TaldeTo();
                return Parent.Proxy;
            }
            set
            {
                if (Parent == null)
                    Parent = new TaldeTo();
                Parent.Proxy = value;
            }
        }
        /// <summary>
        /// The value is stored on the parent. Nothing in this class reads it.
        /// </summary>
        public bool UsePreconfigProxy
        {
            get
            {
                if (Parent == null)
                    Parent = new TaldeTo();
                return Parent.UsePreconfigProxy;
            }
            set
            {
                if (Parent == null)
                    Parent = new TaldeTo();
                Parent.UsePreconfigProxy = value;
            }
        }
        /// <summary>
        /// Controls whether replies keep the raw sent and received text. The value is read when
        /// each reply is built, not when the request is made.
        /// </summary>
        public bool debug
        {
            get
            {
                if (Parent == null)
                    Parent = new TaldeTo();
                return Parent.debug;
            }
            set
            {
                if (Parent == null)
                    Parent = new TaldeTo();
                Parent.debug = value;
            }
        }


        /// <summary>
        /// Default Images constructor.
        /// </summary>
        public Images() { }

        /// <summary>
        /// Images constructor.
        /// </summary>
        /// <param name="debug">Sets the debug flag to the boolean value passed.</param>
        public Images(bool debug)
        {
            // Goes through the debug property, which creates a default parent before storing the
            // flag.
            this.debug = debug;
        }

        /// <summary>
        /// Images constructor.
        /// </summary>
        /// <param name="transUrl">POS Software Transaction Gateway URL</param>
        /// <param name="statsUrl">POS Software Statistics Gateway URL</param>
        public Images(string transUrl, string statsUrl)
        {
            // Both assignments go through the forwarding properties, so this constructor always
            // leaves a new TaldeTo in Parent.
            transURL = transUrl;
            statsURL = statsUrl;
        }

        /// <summary>
        /// Images constructor.
        /// </summary>
        /// <param name="transUrl">POS Software Transaction Gateway URL.</param>
        /// <param name="statsUrl">POS Software Statistics Gateway URL.</param>
        /// <param name="Debug">Sets the debug flag to the boolean value passed.</param>
        public Images(string transUrl, string statsUrl, bool Debug)
        {
            // Same as the two-URL constructor. The debug flag is stored on the same newly created
            // parent.
            transURL = transUrl;
            statsURL = statsUrl;
            debug = Debug;
        }

        /// <summary>
        /// Internal TaldeTo constructor.
        /// </summary>
        /// <param name="parent"></param>
        /// <remarks></remarks>
        public Images(TaldeTo parent)
        {
            // Shares settings with the given parent. Changes made through this instance are
            // visible to every other user of that parent, and the reverse. A null parent is
            // replaced lazily on first property access.
            Parent = parent;
        }

        /// <summary>
        /// DownloadCheck
        /// </summary>
        public class DownloadCheckRequest
        {
            /// <summary>
            /// DownloadCheckRequest
            /// </summary>
            public DownloadCheckRequest() { Clear(); }
            /// <summary>
            /// DownloadCheckRequest
            /// </summary>
            /// <param name="username">Required</param>
            /// <param name="password">Required</param>
            /// <param name="gateId">Must be Double</param>
            public DownloadCheckRequest(string username, string password, int gateId)
            {
                // This constructor sets every field itself and does not call Clear.
                this.username = username;
                this.password = password;
                this.gateid = gateId;
            }
            
            /// <summary>
            /// Clear all the attributes for the DownloadCheckRequest.
            /// </summary>
            public void Clear()
            {
                // Resets the request to empty credentials and gateid 0 so the object can be
                // reused. The server receives exactly these values if nothing else is set.
                this.username = "";
                this.password = "";
                this.gateid = 0;
            }

            // Internal attributes
            /// <summary>
            /// Required
            /// </summary>
            public string username;
            /// <summary>
            /// Required
            /// </summary>
            public string password;
            /// <summary>
            /// Must be Double
            /// </summary>
            public int gateid;

            /// <summary>
            /// Serialize the DownloadCheckRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The DownloadCheckRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                // 128 is only a starting capacity; the builder grows if the credentials encode
                // longer.
                StringBuilder body = new StringBuilder(128);

                // Field order and key names form the wire format. Only the string fields are
                // URL-encoded, and the int is appended as decimal text.
                body
                .Append("username=").AppendUrlEnc(this.username)
                .Append("&password=").AppendUrlEnc(this.password)
                .Append("&gateid=").Append(gateid);

                return body.ToString();
            }
        }

        /// <summary>
        /// DownloadReceipt
        /// </summary>
        public class DownloadReceiptRequest
        {
            /// <summary>
            /// DownloadReceiptRequest
            /// </summary>
            public DownloadReceiptRequest() { Clear(); }
            /// <summary>
            /// DownloadReceiptRequest
            /// </summary>
            /// <param name="username">Required</param>
            /// <param name="password">Required</param>
            /// <param name="gateId">Must be Double</param>
            public DownloadReceiptRequest(string username, string password, int gateId)
            {
                // Sets every field directly, without Clear.
                this.username = username;
                this.password = password;
                this.gateid = gateId;
            }
            
            /// <summary>
            /// Clear all the attributes for the DownloadReceiptRequest.
            /// </summary>
            public void Clear()
            {
                // Same reset rule as the other request types: empty strings and zero ids.
                this.username = "";
                this.password = "";
                this.gateid = 0;
            }

            // Internal attributes
            /// <summary>
            /// Required
            /// </summary>
            public string username;
            /// <summary>
            /// Required
            /// </summary>
            public string password;
            /// <summary>
            /// Must be Double
            /// </summary>
            public int gateid;

            /// <summary>
            /// Serialize the DownloadReceiptRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The DownloadReceiptRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                StringBuilder body = new StringBuilder(128);

                // Same three-field form body as DownloadCheckRequest. Only the endpoint differs.
                body
                .Append("username=").AppendUrlEnc(this.username)
                .Append("&password=").AppendUrlEnc(this.password)
                .Append("&gateid=").Append(gateid);

                return body.ToString();
            }
        }

        /// <summary>
        /// DownloadSignature
        /// </summary>
        public class DownloadSignatureRequest
        {
            /// <summary>
            /// DownloadSignatureRequest
            /// </summary>
            public DownloadSignatureRequest() { Clear(); }
            /// <summary>
            /// DownloadSignatureRequest
            /// </summary>
            /// <param name="username">Required</param>
            /// <param name="password">Required</param>
            /// <param name="gateId">Must be Double</param>
            public DownloadSignatureRequest(string username, string password, int gateId)
            {
                // Sets every field directly, without Clear.
                this.username = username;
                this.password = password;
                this.gateid = gateId;
            }
            
            /// <summary>
            /// Clear all the attributes for the DownloadSignatureRequest.
            /// </summary>
            public void Clear()
            {
                // Reset to empty strings and a zero gateid.
                this.username = "";
                this.password = "";
                this.gateid = 0;
            }

            // Internal attributes
            /// <summary>
            /// Required
            /// </summary>
            public string username;
            /// <summary>
            /// Required
            /// </summary>
            public string password;
            /// <summary>
            /// Must be Double
            /// </summary>
            public int gateid;

            /// <summary>
            /// Serialize the DownloadSignatureRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The DownloadSignatureRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                StringBuilder body = new StringBuilder(128);

                // Same three-field body as the other download requests.
                body
                .Append("username=").AppendUrlEnc(this.username)
                .Append("&password=").AppendUrlEnc(this.password)
                .Append("&gateid=").Append(gateid);

                return body.ToString();
            }
        }

        /// <summary>
        /// UploadCheck
        /// </summary>
        public class UploadCheckRequest
        {
            /// <summary>
            /// UploadCheckRequest
            /// </summary>
            public UploadCheckRequest() { Clear(); }
            /// <summary>
            /// UploadCheckRequest
            /// </summary>
            /// <param name="username">Required</param>
            /// <param name="password">Required</param>
            /// <param name="siteId">Must be Double</param>
            /// <param name="gateId">Must be Double</param>
            /// <param name="fileType">Image File formats","supported are 'JPEG, GIF, BMP, TIFF'</param>
            /// <param name="imageData">Caution, on Windows XP and earlier OS's the limit seems to be around 1,000,000 bytes on the base64 imagedata string. On Windows 7 and later the limit isn't until the 4,xxx,xxx byte amount</param>
            public UploadCheckRequest(string username, string password, int siteId, int gateId, string fileType, string imageData)
            {
                // imagedata is expected to be base64 text already. Serialize URL-encodes it but
                // does not convert it.
                this.username = username;
                this.password = password;
                this.siteid = siteId;
                this.gateid = gateId;
                this.filetype = fileType;
                this.imagedata = imageData;
            }
            
            /// <summary>
            /// Clear all the attributes for the UploadCheckRequest.
            /// </summary>
            public void Clear()
            {
                // After Clear, filetype and imagedata are empty strings, not null. The builder
                // sizing below also tolerates null.
                this.username = "";
                this.password = "";
                this.filetype = "";
                this.imagedata = "";
                this.siteid = 0;
                this.gateid = 0;
            }

            // Internal attributes
            /// <summary>
            /// Required
            /// </summary>
            public string username;
            /// <summary>
            /// Required
            /// </summary>
            public string password;
            /// <summary>
            /// Must be Double
            /// </summary>
            public int siteid;
            /// <summary>
            /// Must be Double
            /// </summary>
            public int gateid;
            /// <summary>
            /// Image File formats","supported are 'JPEG, GIF, BMP, TIFF'
            /// </summary>
            public string filetype;
            /// <summary>
            /// Caution, on Windows XP and earlier OS's the limit seems to be around 1,000,000 bytes on the base64 imagedata string. On Windows 7 and later the limit isn't until the 4,xxx,xxx byte amount
            /// </summary>
            public string imagedata;

            /// <summary>
            /// Serialize the UploadCheckRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The UploadCheckRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                // Sizes the builder from the raw field lengths plus a fixed margin, so a large
                // image avoids repeated regrowth. Example: a 1,000,000-char imagedata with 10-char
                // credentials and a 4-char filetype starts at 1,000,228. URL-encoding base64 '+',
                // '/' and '=' lengthens the text, and the builder grows past this when needed.
                StringBuilder body = new StringBuilder((username?.Length??0) + (password?.Length??0) + (filetype?.Length??0) + (imagedata?.Length??0) + 76 + 128);

                // imagedata goes last. Any change to the key names must match the service's
                // expected form fields.
                body
                .Append("username=").AppendUrlEnc(this.username)
                .Append("&password=").AppendUrlEnc(this.password)
                .Append("&siteid=").Append(siteid)
                .Append("&gateid=").Append(gateid)
                .Append("&filetype=").AppendUrlEnc(this.filetype)
                .Append("&imagedata=").AppendUrlEnc(this.imagedata);

                return body.ToString();
            }
        }

        /// <summary>
        /// UploadReceipt
        /// </summary>
        public class UploadReceiptRequest
        {
            /// <summary>
            /// UploadReceiptRequest
            /// </summary>
            public UploadReceiptRequest() { Clear(); }
            /// <summary>
            /// UploadReceiptRequest
            /// </summary>
            /// <param name="username">Required</param>
            /// <param name="password">Required</param>
            /// <param name="siteId">Must be Double</param>
            /// <param name="gateId">Must be Double</param>
            /// <param name="fileType">Image File formats","supported are 'JPEG, GIF, BMP, TIFF'</param>
            /// <param name="imageData">Caution, on Windows XP and earlier OS's the limit seems to be around 1,000,000 bytes on the base64 imagedata string. On Windows 7 and later the limit isn't until the 4,xxx,xxx byte amount</param>
            public UploadReceiptRequest(string username, string password, int siteId, int gateId, string fileType, string imageData)
            {
                // Same field set as UploadCheckRequest.
                this.username = username;
                this.password = password;
                this.siteid = siteId;
                this.gateid = gateId;
                this.filetype = fileType;
                this.imagedata = imageData;
            }
            
            /// <summary>
            /// Clear all the attributes for the UploadReceiptRequest.
            /// </summary>
            public void Clear()
            {
                // Reset to empty strings and zero ids.
                this.username = "";
                this.password = "";
                this.filetype = "";
                this.imagedata = "";
                this.siteid = 0;
                this.gateid = 0;
            }

            // Internal attributes
            /// <summary>
            /// Required
            /// </summary>
            public string username;
            /// <summary>
            /// Required
            /// </summary>
            public string password;
            /// <summary>
            /// Must be Double
            /// </summary>
            public int siteid;
            /// <summary>
            /// Must be Double
            /// </summary>
            public int gateid;
            /// <summary>
            /// Image File formats","supported are 'JPEG, GIF, BMP, TIFF'
            /// </summary>
            public string filetype;
            /// <summary>
            /// Caution, on Windows XP and earlier OS's the limit seems to be around 1,000,000 bytes on the base64 imagedata string. On Windows 7 and later the limit isn't until the 4,xxx,xxx byte amount
            /// </summary>
            public string imagedata;

            /// <summary>
            /// Serialize the UploadReceiptRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The UploadReceiptRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                // Same size estimate as UploadCheckRequest: the sum of string lengths plus a fixed
                // margin. Null fields count as 0.
                StringBuilder body = new StringBuilder((username?.Length??0) + (password?.Length??0) + (filetype?.Length??0) + (imagedata?.Length??0) + 76 + 128);

                // Same wire layout as the check upload. Only the endpoint differs.
                body
                .Append("username=").AppendUrlEnc(this.username)
                .Append("&password=").AppendUrlEnc(this.password)
                .Append("&siteid=").Append(siteid)
                .Append("&gateid=").Append(gateid)
                .Append("&filetype=").AppendUrlEnc(this.filetype)
                .Append("&imagedata=").AppendUrlEnc(this.imagedata);

                return body.ToString();
            }
        }

        /// <summary>
        /// UploadSignature
        /// </summary>
        public class UploadSignatureRequest
        {
            /// <summary>
            /// UploadSignatureRequest
            /// </summary>
            public UploadSignatureRequest() { Clear(); }
            /// <summary>
            /// UploadSignatureRequest
            /// </summary>
            /// <param name="username">Required</param>
            /// <param name="password">Required</param>
            /// <param name="siteId">Must be Double</param>
            /// <param name="gateId">Must be Double</param>
            /// <param name="fileType">Image File formats","supported are 'JPEG, GIF, BMP, TIFF'</param>
            /// <param name="imageData">Caution, on Windows XP and earlier OS's the limit seems to be around 1,000,000 bytes on the base64 imagedata string. On Windows 7 and later the limit isn't until the 4,xxx,xxx byte amount</param>
            public UploadSignatureRequest(string username, string password, int siteId, int gateId, string fileType, string imageData)
            {
                // Same field set as the other upload requests.
                this.username = username;
                this.password = password;
                this.siteid = siteId;
                this.gateid = gateId;
                this.filetype = fileType;
                this.imagedata = imageData;
            }
            
            /// <summary>
            /// Clear all the attributes for the UploadSignatureRequest.
            /// </summary>
            public void Clear()
            {
                // Reset to empty strings and zero ids.
                this.username = "";
                this.password = "";
                this.filetype = "";
                this.imagedata = "";
                this.siteid = 0;
                this.gateid = 0;
            }

            // Internal attributes
            /// <summary>
            /// Required
            /// </summary>
            public string username;
            /// <summary>
            /// Required
            /// </summary>
            public string password;
            /// <summary>
            /// Must be Double
            /// </summary>
            public int siteid;
            /// <summary>
            /// Must be Double
            /// </summary>
            public int gateid;
            /// <summary>
            /// Image File formats","supported are 'JPEG, GIF, BMP, TIFF'
            /// </summary>
            public string filetype;
            /// <summary>
            /// Caution, on Windows XP and earlier OS's the limit seems to be around 1,000,000 bytes on the base64 imagedata string. On Windows 7 and later the limit isn't until the 4,xxx,xxx byte amount
            /// </summary>
            public string imagedata;

            /// <summary>
            /// Serialize the UploadSignatureRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The UploadSignatureRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                // Same size estimate as the other uploads. The null checks keep it from throwing
                // when a field was set to null.
                StringBuilder body = new StringBuilder((username?.Length??0) + (password?.Length??0) + (filetype?.Length??0) + (imagedata?.Length??0) + 76 + 128);

                // Same wire layout as the other uploads.
                body
                .Append("username=").AppendUrlEnc(this.username)
                .Append("&password=").AppendUrlEnc(this.password)
                .Append("&siteid=").Append(siteid)
                .Append("&gateid=").Append(gateid)
                .Append("&filetype=").AppendUrlEnc(this.filetype)
                .Append("&imagedata=").AppendUrlEnc(this.imagedata);

                return body.ToString();
            }
        }

        /// <summary>
        /// GetSignatureImage
        /// </summary>
        public class GetSignatureImageRequest
        {
            /// <summary>
            /// GetSignatureImageRequest
            /// </summary>
            public GetSignatureImageRequest() { Clear(); }
            /// <summary>
            /// GetSignatureImageRequest
            /// </summary>
            /// <param name="username">Required</param>
            /// <param name="password">Required</param>
            /// <param name="gateId">Must be Double</param>
            /// <param name="fileType">Defaults to 'JPG'. Supported formats are 'JPG, GIF, BMP')</param>
            /// <param name="width">Scalable if equal or less than 113 pixels, choose a desired width</param>
            /// <param name="height">Scalable if equal or less than 49 pixels, choose a desired height</param>
            /// <param name="penWidth">Defaults to 1, increase to make signature line stronger</param>
            /// <param name="transparent">True/False to make signature line transparent or not</param>
            /// <param name="edge">Value to increase the image by, e.g. 5 pixels</param>
            /// <param name="border">True/false to enhance edge with black border</param>
            /// <param name="testMode">True/false to include the 'demo' background</param>
            /// <param name="depth">Bits-Per-Pixel color depth</param>
            public GetSignatureImageRequest(string username, string password, int gateId, string fileType, int width, int height, int penWidth, bool transparent, int edge, bool border, bool testMode, int depth = 32)
            {
                // Every field is set from the arguments. depth defaults to 32 when omitted,
                // matching Clear.
                this.username = username;
                this.password = password;
                this.gateid = gateId;
                this.filetype = fileType;
                this.width = width;
                this.height = height;
                this.penwidth = penWidth;
                this.transparent = transparent;
                this.edge = edge;
                this.border = border;
                this.testmode = testMode;
                this.depth = depth;
            }
            
            /// <summary>
            /// Clear all the attributes for the GetSignatureImageRequest.
            /// </summary>
            public void Clear()
            {
                // Defaults the server gets when only credentials and gateid are filled in: JPG,
                // size 0, pen 1, no edge, border or test background, and 32-bit depth.
                this.username = "";
                this.password = "";
                this.gateid = 0;
                this.filetype = "JPG";
                this.width = 0;
                this.height = 0;
                this.penwidth = 1;
                this.transparent = false;
                this.edge = 0;
                this.border = false;
                this.testmode = false;
                // Depth is also passed to the reply decoder, so this value affects how the
                // returned image is read, not only the request.
                this.depth = 32;
            }

            // Internal attributes
            /// <summary>
            /// Required
            /// </summary>
            public string username;
            /// <summary>
            /// Required
            /// </summary>
            public string password;
            /// <summary>
            /// Must be Double
            /// </summary>
            public int gateid;
            /// <summary>
            /// Defaults to 'JPG'. Supported formats are 'JPG, GIF, BMP'
            /// </summary>
            public string filetype;
            /// <summary>
            /// Scalable if equal or less than 113 pixels, choose a desired width
            /// </summary>
            public int width;
            /// <summary>
            /// Scalable if equal or less than 49 pixels, choose a desired height
            /// </summary>
            public int height;
            /// <summary>
            /// Defaults to 1, increase to make signature line stronger
            /// </summary>
            public int penwidth;
            /// <summary>
            /// True/False to make signature line transparent or not
            /// </summary>
            public bool transparent;
            /// <summary>
            /// Value to increase the image by, e.g. 5 pixels
            /// </summary>
            public int edge;
            /// <summary>
            /// True/false to enhance edge with black border
            /// </summary>
            public bool border;
            /// <summary>
            /// True/false to include the 'demo' background
            /// </summary>
            public bool testmode;
            /// <summary>
            /// Bits-Per-Pixel color depth
            /// </summary>
            public int depth;

            /// <summary>
            /// Serialize the GetSignatureImageRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The GetSignatureImageRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                // Booleans go through Utility.ToYesNo and numbers as plain decimal. Only the
                // string fields are URL-encoded.
                StringBuilder body = new StringBuilder(256);

                body
                .Append("username=").AppendUrlEnc(this.username)
                .Append("&password=").AppendUrlEnc(this.password)
                .Append("&gateid=").Append(gateid)
                .Append("&filetype=").AppendUrlEnc(this.filetype)
                .Append("&width=").Append(width)
                .Append("&height=").Append(height)
                .Append("&penwidth=").Append(penwidth)
                .Append("&transparent=").Append(Utility.ToYesNo(this.transparent))
                .Append("&edge=").Append(edge)
                .Append("&border=").Append(Utility.ToYesNo(this.border))
                .Append("&testmode=").Append(Utility.ToYesNo(this.testmode))
                .Append("&depth=").Append(depth);

                return body.ToString();
            }
        }

        /// <summary>
        /// GetReceipt
        /// </summary>
        public class GetReceiptRequest
        {
            /// <summary>
            /// GetReceiptRequest
            /// </summary>
            public GetReceiptRequest() { Clear(); }
            /// <summary>
            /// GetReceiptRequest
            /// </summary>
            /// <param name="username">Required</param>
            /// <param name="password">Required</param>
            /// <param name="gateId">Must be Double</param>
            public GetReceiptRequest(string username, string password, int gateId)
            {
                // Sets every field directly, without Clear.
                this.username = username;
                this.password = password;
                this.gateid = gateId;
            }
            
            /// <summary>
            /// Clear all the attributes for the GetReceiptRequest.
            /// </summary>
            public void Clear()
            {
                // Reset to empty credentials and a zero gateid.
                this.username = "";
                this.password = "";
                this.gateid = 0;
            }

            // Internal attributes
            /// <summary>
            /// Required
            /// </summary>
            public string username;
            /// <summary>
            /// Required
            /// </summary>
            public string password;
            /// <summary>
            /// Must be Double
            /// </summary>
            public int gateid;

            /// <summary>
            /// Serialize the GetReceiptRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The GetReceiptRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                StringBuilder body = new StringBuilder(128);

                // Same three-field body as the download requests. The reply is parsed as text, not
                // as XML fields.
                body
                .Append("username=").AppendUrlEnc(this.username)
                .Append("&password=").AppendUrlEnc(this.password)
                .Append("&gateid=").Append(gateid);

                return body.ToString();
            }
        }

        /// <summary>
        /// GetEMVReceiptData
        /// </summary>
        public class GetEMVReceiptDataRequest
        {
            /// <summary>
            /// GetEMVReceiptDataRequest
            /// </summary>
            public GetEMVReceiptDataRequest() { Clear(); }
            /// <summary>
            /// GetEMVReceiptDataRequest
            /// </summary>
            /// <param name="username">Required.</param>
            /// <param name="clientId">Required.</param>
            /// <param name="password">Required.</param>
            /// <param name="gateId">Must be Double.</param>
            /// <param name="xml">Return results as XML data. Default is 1. Values accepted are 0=no, 1=yes.</param>
            public GetEMVReceiptDataRequest(string username, string clientId, string password, int gateId, string xml)
            {
                // The xml value also selects the reply parser in GetEMVReceiptDataAsync.
                this.username = username;
                this.clientid = clientId;
                this.password = password;
                this.gateid = gateId;
                this.xml = xml;
            }
            
            /// <summary>
            /// Clear all the attributes for the GetEMVReceiptDataRequest.
            /// </summary>
            public void Clear()
            {
                // After Clear, xml is "", which sends an empty xml field and makes the async call
                // take the plain-text reply path.
                this.username = "";
                this.clientid = "";
                this.password = "";
                this.xml = "";
                this.gateid = 0;
            }

            // Internal attributes
            /// <summary>
            /// Required.
            /// </summary>
            public string username;
            /// <summary>
            /// Required.
            /// </summary>
            public string clientid;
            /// <summary>
            /// Required.
            /// </summary>
            public string password;
            /// <summary>
            /// Must be Double.
            /// </summary>
            public int gateid;
            /// <summary>
            /// Return results as XML data. Default is 1. Values accepted are 0=no, 1=yes.
            /// </summary>
            public string xml;

            /// <summary>
            /// Serialize the GetEMVReceiptDataRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The GetEMVReceiptDataRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                StringBuilder body = new StringBuilder(128);

                // Field order here differs from the constructor's parameter order. password comes
                // before clientid on the wire.
                body
                .Append("username=").AppendUrlEnc(this.username)
                .Append("&password=").AppendUrlEnc(this.password)
                .Append("&clientid=").AppendUrlEnc(this.clientid)
                .Append("&gateid=").Append(gateid)
                .Append("&xml=").AppendUrlEnc(this.xml);

                return body.ToString();
            }
        }

        /// <summary>
        /// GetReceiptImage
        /// </summary>
        public class GetReceiptImageRequest
        {
            /// <summary>
            /// GetReceiptImageRequest
            /// </summary>
            public GetReceiptImageRequest() { Clear(); }
            /// <summary>
            /// GetReceiptImageRequest
            /// </summary>
            /// <param name="username">Required</param>
            /// <param name="password">Required</param>
            /// <param name="gateId">Must be Double</param>
            /// <param name="fileType">Defaults to 'JPG'. Supported formats are 'JPG, GIF, BMP'</param>
            /// <param name="width">Scalable if equal or less than 350 pixels, choose a desired width</param>
            /// <param name="height">No values needed here</param>
            /// <param name="penWidth">Defaults to 1</param>
            /// <param name="transparent">required</param>
            /// <param name="topEdge">Defaults to 2, only increase if edge needed between images</param>
            /// <param name="sideEdge">Defaults to 5 pixels, must go from 3-19</param>
            /// <param name="border">Defaults to 1, must go from 0-1000</param>
            /// <param name="backColor">Defaults to 'ffffff', (RGB values here)</param>
            /// <param name="fontColor">Defaults to '000000', (RGB values here)</param>
            /// <param name="fontSize">Defaults to '12','10','6', etc</param>
            /// <param name="fontStyle">Not implemented</param>
            /// <param name="fontFace">Defaults to DejaVu Sans Mono</param>
            /// <param name="asBase64">0 or 1, choose to return text reply with base64 data instead of image</param>
            /// <param name="depth">Bits-Per-Pixel color depth</param>
            public GetReceiptImageRequest(string username, string password, int gateId, string fileType, int width, int height, int penWidth, bool transparent, int topEdge, int sideEdge, int border, string backColor, string fontColor, string fontSize, int fontStyle, string fontFace, string asBase64, int depth = 32)
            {
                // Every field is set from the arguments. depth defaults to 32.
                this.username = username;
                this.password = password;
                this.gateid = gateId;
                this.filetype = fileType;
                this.width = width;
                this.height = height;
                this.penwidth = penWidth;
                this.transparent = transparent;
                this.topedge = topEdge;
                this.sideedge = sideEdge;
                this.border = border;
                this.backcolor = backColor;
                this.fontcolor = fontColor;
                this.fontsize = fontSize;
                this.fontstyle = fontStyle;
                this.fontface = fontFace;
                this.asbase64 = asBase64;
                this.depth = depth;
            }
            
            /// <summary>
            /// Clear all the attributes for the GetReceiptImageRequest.
            /// </summary>
            public void Clear()
            {
                // Defaults: JPG, topedge 2, sideedge 5, border 0 and 32-bit depth. Colours, font
                // size and font face are empty strings and are still sent as empty fields.
                this.username = "";
                this.password = "";
                this.gateid = 0;
                this.filetype = "JPG";
                this.width = 0;
                this.height = 0;
                this.penwidth = 1;
                this.transparent = false;
                this.topedge = 2;
                this.sideedge = 5;
                this.border = 0;
                this.backcolor = "";
                this.fontcolor = "";
                this.fontsize = "";
                this.fontstyle = 0;
                this.fontface = "";
                // "0" makes GetReceiptImageAsync use the text reply path. Only "1" or "yes" (any
                // case) selects the image path.
                this.asbase64 = "0";
                this.depth = 32;
            }

            // Internal attributes
            /// <summary>
            /// Required
            /// </summary>
            public string username;
            /// <summary>
            /// Required
            /// </summary>
            public string password;
            /// <summary>
            /// Must be Double
            /// </summary>
            public int gateid;
            /// <summary>
            /// Defaults to 'JPG'. Supported formats are 'JPG, GIF, BMP'
            /// </summary>
            public string filetype;
            /// <summary>
            /// Scalable if equal or less than 350 pixels, choose a desired width
            /// </summary>
            public int width;
            /// <summary>
            /// No values needed here
            /// </summary>
            public int height;
            /// <summary>
            /// Defaults to 1
            /// </summary>
            public int penwidth;
            /// <summary>
            /// required
            /// </summary>
            public bool transparent;
            /// <summary>
            /// Defaults to 2, only increase if edge needed between images
            /// </summary>
            public int topedge;
            /// <summary>
            /// Defaults to 5 pixels, must go from 3-19
            /// </summary>
            public int sideedge;
            /// <summary>
            /// Defaults to 1, must go from 0-1000
            /// </summary>
            public int border;
            /// <summary>
            /// Defaults to 'ffffff', (RGB values here)
            /// </summary>
            public string backcolor;
            /// <summary>
            /// Defaults to '000000', (RGB values here)
            /// </summary>
            public string fontcolor;
            /// <summary>
            /// Defaults to '12','10','6', etc
            /// </summary>
            public string fontsize;
            /// <summary>
            /// Not implemented
            /// </summary>
            public int fontstyle;
            /// <summary>
            /// Defaults to DejaVu Sans Mono
            /// </summary>
            public string fontface;
            /// <summary>
            /// 0 or 1, choose to return text reply with base64 data instead of image
            /// </summary>
            public string asbase64;
            /// <summary>
            /// Bits-Per-Pixel color depth
            /// </summary>
            public int depth;

            /// <summary>
            /// Serialize the GetReceiptImageRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The GetReceiptImageRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                // Eighteen fields in a fixed order. transparent is sent through ToYesNo, while
                // border is sent as a number, unlike in the signature request.
                StringBuilder body = new StringBuilder(256);

                body
                .Append("username=").AppendUrlEnc(this.username)
                .Append("&password=").AppendUrlEnc(this.password)
                .Append("&gateid=").Append(gateid)
                .Append("&filetype=").AppendUrlEnc(this.filetype)
                .Append("&width=").Append(width)
                .Append("&height=").Append(height)
                .Append("&penwidth=").Append(penwidth)
                .Append("&transparent=").Append(Utility.ToYesNo(this.transparent))
                .Append("&topedge=").Append(topedge)
                .Append("&sideedge=").Append(sideedge)
                .Append("&border=").Append(border)
                .Append("&backcolor=").AppendUrlEnc(this.backcolor)
                .Append("&fontcolor=").AppendUrlEnc(this.fontcolor)
                .Append("&fontsize=").AppendUrlEnc(this.fontsize)
                .Append("&fontstyle=").Append(fontstyle)
                .Append("&fontface=").AppendUrlEnc(this.fontface)
                .Append("&asbase64=").AppendUrlEnc(this.asbase64)
                .Append("&depth=").Append(depth);

                return body.ToString();
            }
        }

        /// <summary>
        /// GetQRCodeImage
        /// </summary>
        public class GetQRCodeImageRequest
        {
            /// <summary>
            /// GetQRCodeImageRequest
            /// </summary>
            public GetQRCodeImageRequest() { Clear(); }
            /// <summary>
            /// GetQRCodeImageRequest
            /// </summary>
            /// <param name="data">Required.</param>
            public GetQRCodeImageRequest(string data)
            {
                // data is the only field. The QR endpoint takes no credentials.
                this.data = data;
            }
            
            /// <summary>
            /// Clear all the attributes for the GetQRCodeImageRequest.
            /// </summary>
            public void Clear()
            {
                // An empty data value serializes to "data=" with nothing after it.
                this.data = "";
            }

            // Internal attributes
            /// <summary>
            /// Required.
            /// </summary>
            public string data;

            /// <summary>
            /// Serialize the GetQRCodeImageRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The GetQRCodeImageRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                // Null and empty data both produce "data=" without calling UrlEncode.
                StringBuilder body = new StringBuilder(128);

                body
                .Append("data=").Append(!string.IsNullOrEmpty(this.data) ? Utility.UrlEncode(data) : "");

                return body.ToString();
            }
        }

        /// <summary>
        /// GetSessionReceipt
        /// </summary>
        public class GetSessionReceiptRequest
        {
            /// <summary>
            /// GetSessionReceiptRequest
            /// </summary>
            public GetSessionReceiptRequest() { Clear(); }
            /// <summary>
            /// GetSessionReceiptRequest
            /// </summary>
            /// <param name="username">Required</param>
            /// <param name="password">Required</param>
            /// <param name="sessionId">Required.</param>
            public GetSessionReceiptRequest(string username, string password, string sessionId)
            {
                // sessionid is a string, unlike the int gateid of GetReceiptRequest, and is
                // URL-encoded.
                this.username = username;
                this.password = password;
                this.sessionid = sessionId;
            }
            
            /// <summary>
            /// Clear all the attributes for the GetSessionReceiptRequest.
            /// </summary>
            public void Clear()
            {
                // Reset to three empty strings.
                this.username = "";
                this.password = "";
                this.sessionid = "";
            }

            // Internal attributes
            /// <summary>
            /// Required
            /// </summary>
            public string username;
            /// <summary>
            /// Required
            /// </summary>
            public string password;
            /// <summary>
            /// Required.
            /// </summary>
            public string sessionid;

            /// <summary>
            /// Serialize the GetSessionReceiptRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The GetSessionReceiptRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                StringBuilder body = new StringBuilder(128);

                // Same shape as GetReceiptRequest, but keyed by sessionid. The reply is parsed as
                // text.
                body
                .Append("username=").AppendUrlEnc(this.username)
                .Append("&password=").AppendUrlEnc(this.password)
                .Append("&sessionid=").AppendUrlEnc(this.sessionid);

                return body.ToString();
            }
        }

        /// <summary>
        /// SendReceipt
        /// </summary>
        public class SendReceiptRequest
        {
            /// <summary>
            /// SendReceiptRequest
            /// </summary>
            public SendReceiptRequest() { Clear(); }
            /// <summary>
            /// SendReceiptRequest
            /// </summary>
            /// <param name="username">Required</param>
            /// <param name="password">Required</param>
            /// <param name="gateId">Must be Double</param>
            /// <param name="sendSms">Required</param>
            /// <param name="phone">Required</param>
            /// <param name="sendEmail">Required</param>
            /// <param name="email">Required</param>
            /// <param name="sendCc">Required</param>
            /// <param name="ccEmail">Required</param>
            public SendReceiptRequest(string username, string password, int gateId, string sendSms, string phone, string sendEmail, string email, string sendCc, string ccEmail)
            {
                // The send_* flags are strings. They are passed through Utility.yesno when
                // serialized, not sent verbatim.
                this.username = username;
                this.password = password;
                this.gateid = gateId;
                this.send_sms = sendSms;
                this.phone = phone;
                this.send_email = sendEmail;
                this.email = email;
                this.send_cc = sendCc;
                this.ccemail = ccEmail;
            }
            
            /// <summary>
            /// Clear all the attributes for the SendReceiptRequest.
            /// </summary>
            public void Clear()
            {
                // After Clear, all flags are empty strings, and the gateid is 0.
                this.username = "";
                this.password = "";
                this.send_sms = "";
                this.phone = "";
                this.send_email = "";
                this.email = "";
                this.send_cc = "";
                this.ccemail = "";
                this.gateid = 0;
            }

            // Internal attributes
            /// <summary>
            /// Required
            /// </summary>
            public string username;
            /// <summary>
            /// Required
            /// </summary>
            public string password;
            /// <summary>
            /// Must be Double
            /// </summary>
            public int gateid;
            /// <summary>
            /// Required
            /// </summary>
            public string send_sms;
            /// <summary>
            /// Required
            /// </summary>
            public string phone;
            /// <summary>
            /// Required
            /// </summary>
            public string send_email;
            /// <summary>
            /// Required
            /// </summary>
            public string email;
            /// <summary>
            /// Required
            /// </summary>
            public string send_cc;
            /// <summary>
            /// Required
            /// </summary>
            public string ccemail;

            /// <summary>
            /// Serialize the SendReceiptRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The SendReceiptRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                StringBuilder body = new StringBuilder(256);

                // The field is ccemail but the wire key is cc_email. The flags are normalised by
                // Utility.yesno, and every other string is URL-encoded.
                body
                .Append("username=").AppendUrlEnc(this.username)
                .Append("&password=").AppendUrlEnc(this.password)
                .Append("&gateid=").Append(gateid)
                .Append("&send_sms=").Append(Utility.yesno(this.send_sms))
                .Append("&phone=").AppendUrlEnc(this.phone)
                .Append("&send_email=").Append(Utility.yesno(this.send_email))
                .Append("&email=").AppendUrlEnc(this.email)
                .Append("&send_cc=").Append(Utility.yesno(this.send_cc))
                .Append("&cc_email=").AppendUrlEnc(this.ccemail);

                return body.ToString();
            }
        }

        /// <summary>
        /// SendSessionReceipt
        /// </summary>
        public class SendSessionReceiptRequest
        {
            /// <summary>
            /// SendSessionReceiptRequest
            /// </summary>
            public SendSessionReceiptRequest() { Clear(); }
            /// <summary>
            /// SendSessionReceiptRequest
            /// </summary>
            /// <param name="username">Required</param>
            /// <param name="password">Required</param>
            /// <param name="sessionId">Required</param>
            /// <param name="sendSms">Required</param>
            /// <param name="phone">Required</param>
            /// <param name="sendEmail">Required</param>
            /// <param name="email">Required</param>
            /// <param name="sendCc">Required</param>
            /// <param name="ccEmail">Required</param>
            public SendSessionReceiptRequest(string username, string password, string sessionId, string sendSms, string phone, string sendEmail, string email, string sendCc, string ccEmail)
            {
                // Same fields as SendReceiptRequest, with a string sessionid in place of gateid.
                this.username = username;
                this.password = password;
                this.sessionid = sessionId;
                this.send_sms = sendSms;
                this.phone = phone;
                this.send_email = sendEmail;
                this.email = email;
                this.send_cc = sendCc;
                this.ccemail = ccEmail;
            }
            
            /// <summary>
            /// Clear all the attributes for the SendSessionReceiptRequest.
            /// </summary>
            public void Clear()
            {
                // Reset to empty strings.
                this.username = "";
                this.password = "";
                this.sessionid = "";
                this.send_sms = "";
                this.phone = "";
                this.send_email = "";
                this.email = "";
                this.send_cc = "";
                this.ccemail = "";
            }

            // Internal attributes
            /// <summary>
            /// Required
            /// </summary>
            public string username;
            /// <summary>
            /// Required
            /// </summary>
            public string password;
            /// <summary>
            /// Required
            /// </summary>
            public string sessionid;
            /// <summary>
            /// Required
            /// </summary>
            public string send_sms;
            /// <summary>
            /// Required
            /// </summary>
            public string phone;
            /// <summary>
            /// Required
            /// </summary>
            public string send_email;
            /// <summary>
            /// Required
            /// </summary>
            public string email;
            /// <summary>
            /// Required
            /// </summary>
            public string send_cc;
            /// <summary>
            /// Required
            /// </summary>
            public string ccemail;

            /// <summary>
            /// Serialize the SendSessionReceiptRequest to a string as http form post elements.
            /// </summary>
            /// <returns>The SendSessionReceiptRequest object as string with http form post elements.</returns>
            /// <remarks></remarks>
            internal string Serialize()
            {
                StringBuilder body = new StringBuilder(256);

                // Same layout as SendReceiptRequest except for sessionid. cc_email is again the
                // wire key.
                body
                .Append("username=").AppendUrlEnc(this.username)
                .Append("&password=").AppendUrlEnc(this.password)
                .Append("&sessionid=").AppendUrlEnc(this.sessionid)
                .Append("&send_sms=").Append(Utility.yesno(this.send_sms))
                .Append("&phone=").AppendUrlEnc(this.phone)
                .Append("&send_email=").Append(Utility.yesno(this.send_email))
                .Append("&email=").AppendUrlEnc(this.email)
                .Append("&send_cc=").Append(Utility.yesno(this.send_cc))
                .Append("&cc_email=").AppendUrlEnc(this.ccemail);

                return body.ToString();
            }
        }


        /// <summary>
        /// DownloadCheckReply
        /// </summary>
        public class DownloadCheckReply
        {
            /// <summary>
            /// DownloadCheckReply
            /// </summary>
            public DownloadCheckReply() { Clear(); }

            /// <summary>
            /// Clear all the attributes for the DownloadCheckReply.
            /// </summary>
            public void Clear()
            {
                // The parameterless constructor is also used for the locally built Fail replies,
                // which then overwrite response, responsecode and description.
                this.response = "";
                this.responsecode = "";
                this.description = "";
                this.responseurl = "";
                this.filetype = "";
                this.fileformat = "";
                this.imagedata = "";
                this.senddata = "";
                this.recvdata = "";
            }

            // Reply message fields
            /// <summary>
            /// Should be Success or Fail
            /// </summary>
            public string response;
            /// <summary>
            /// 0=Success, 1=Failure
            /// </summary>
            public string responsecode;
            /// <summary>
            /// Description of the transaction result
            /// </summary>
            public string description;
            /// <summary>
            /// The URL Address that generated the reply
            /// </summary>
            public string responseurl;
            /// <summary>
            /// The file type of the attached image
            /// </summary>
            public string filetype;
            /// <summary>
            /// The data-uri format of the attached image
            /// </summary>
            public string fileformat;
            /// <summary>
            /// The base64 representation of the attached image
            /// </summary>
            public string imagedata;
            /// <summary>
            /// The raw http send data string sent to the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string senddata;
            /// <summary>
            /// The raw http reply string received from the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string recvdata;

            /// <summary>
            /// SetFields(HTTPPostReply httpReply)
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            internal DownloadCheckReply(HttpPostReply httpReply, bool isDebug)
            {
                // Built from the generic reply. The image fields are pulled out of the raw reply
                // XML only on success.
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode;
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                // Outside debug mode, the raw texts are blanked in the reply, but the raw text is
                // still used below for extraction.
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
                // Success is a case-insensitive substring test on response. A null response counts
                // as failure, and then the image fields are "" instead of being extracted.
                if (httpReply.response == null || httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) == -1)
                {
                    this.filetype = "";
                    this.fileformat = "";
                    this.imagedata = "";
                }
                else
                {
                    // Reads from httpReply.recvdata, not this.recvdata, so extraction still works
                    // when debug is off.
                    this.filetype = Utility.XMLExtract(httpReply.recvdata, "filetype", false, false);
                    this.fileformat = Utility.XMLExtract(httpReply.recvdata, "fileformat", false, false);
                    this.imagedata = Utility.XMLExtract(httpReply.recvdata, "imagedata", false, false);
                }
            }
        }

        /// <summary>
        /// DownloadReceiptReply
        /// </summary>
        public class DownloadReceiptReply
        {
            /// <summary>
            /// DownloadReceiptReply
            /// </summary>
            public DownloadReceiptReply() { Clear(); }

            /// <summary>
            /// Clear all the attributes for the DownloadReceiptReply.
            /// </summary>
            public void Clear()
            {
                this.response = "";
                this.responsecode = "";
                this.description = "";
                this.responseurl = "";
                this.filetype = "";
                this.fileformat = "";
                this.imagedata = "";
                this.senddata = "";
                this.recvdata = "";
            }

            // Reply message fields
            /// <summary>
            /// Should be Success or Fail
            /// </summary>
            public string response;
            /// <summary>
            /// 0=Success, 1=Failure
            /// </summary>
            public string responsecode;
            /// <summary>
            /// Description of the transaction result
            /// </summary>
            public string description;
            /// <summary>
            /// The URL Address that generated the reply
            /// </summary>
            public string responseurl;
            /// <summary>
            /// The file type of the attached image
            /// </summary>
            public string filetype;
            /// <summary>
            /// The data-uri format of the attached image
            /// </summary>
            public string fileformat;
            /// <summary>
            /// The base64 representation of the attached image
            /// </summary>
            public string imagedata;
            /// <summary>
            /// The raw http send data string sent to the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string senddata;
            /// <summary>
            /// The raw http reply string received from the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string recvdata;

            /// <summary>
            /// SetFields(HTTPPostReply httpReply)
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            internal DownloadReceiptReply(HttpPostReply httpReply, bool isDebug)
            {
                // Same mapping as DownloadCheckReply.
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode;
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                // Raw texts are kept only when debug is on.
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
                // Same rule: a null response or no "Success" text leaves all three image fields
                // empty.
                if (httpReply.response == null || httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) == -1)
                {
                    this.filetype = "";
                    this.fileformat = "";
                    this.imagedata = "";
                }
                else
                {
                    // Extraction uses the raw reply, whatever the debug setting.
                    this.filetype = Utility.XMLExtract(httpReply.recvdata, "filetype", false, false);
                    this.fileformat = Utility.XMLExtract(httpReply.recvdata, "fileformat", false, false);
                    this.imagedata = Utility.XMLExtract(httpReply.recvdata, "imagedata", false, false);
                }
            }
        }

        /// <summary>
        /// DownloadSignatureReply
        /// </summary>
        public class DownloadSignatureReply
        {
            /// <summary>
            /// DownloadSignatureReply
            /// </summary>
            public DownloadSignatureReply() { Clear(); }

            /// <summary>
            /// Clear all the attributes for the DownloadSignatureReply.
            /// </summary>
            public void Clear()
            {
                this.response = "";
                this.responsecode = "";
                this.description = "";
                this.responseurl = "";
                this.filetype = "";
                this.fileformat = "";
                this.imagedata = "";
                this.senddata = "";
                this.recvdata = "";
            }

            // Reply message fields
            /// <summary>
            /// Should be Success or Fail
            /// </summary>
            public string response;
            /// <summary>
            /// 0=Success, 1=Failure
            /// </summary>
            public string responsecode;
            /// <summary>
            /// Description of the transaction result
            /// </summary>
            public string description;
            /// <summary>
            /// The URL Address that generated the reply
            /// </summary>
            public string responseurl;
            /// <summary>
            /// The file type of the attached image
            /// </summary>
            public string filetype;
            /// <summary>
            /// The data-uri format of the attached image
            /// </summary>
            public string fileformat;
            /// <summary>
            /// The base64 representation of the attached image
            /// </summary>
            public string imagedata;
            /// <summary>
            /// The raw http send data string sent to the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string senddata;
            /// <summary>
            /// The raw http reply string received from the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string recvdata;

            /// <summary>
            /// SetFields(HTTPPostReply httpReply)
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            internal DownloadSignatureReply(HttpPostReply httpReply, bool isDebug)
            {
                // Same mapping as the other download replies.
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode;
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                // Raw texts are kept only when debug is on.
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
                // Same success test as the other download replies.
                if (httpReply.response == null || httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) == -1)
                {
                    this.filetype = "";
                    this.fileformat = "";
                    this.imagedata = "";
                }
                else
                {
                    // Extraction uses the raw reply, so it does not depend on debug.
                    this.filetype = Utility.XMLExtract(httpReply.recvdata, "filetype", false, false);
                    this.fileformat = Utility.XMLExtract(httpReply.recvdata, "fileformat", false, false);
                    this.imagedata = Utility.XMLExtract(httpReply.recvdata, "imagedata", false, false);
                }
            }
        }

        /// <summary>
        /// UploadCheckReply
        /// </summary>
        public class UploadCheckReply
        {
            /// <summary>
            /// UploadCheckReply
            /// </summary>
            public UploadCheckReply() { Clear(); }

            /// <summary>
            /// Clear all the attributes for the UploadCheckReply.
            /// </summary>
            public void Clear()
            {
                // Reset to empty strings, including datablock.
                this.response = "";
                this.responsecode = "";
                this.description = "";
                this.responseurl = "";
                this.datablock = "";
                this.senddata = "";
                this.recvdata = "";
            }

            // Reply message fields
            /// <summary>
            /// Should be Success or Fail
            /// </summary>
            public string response;
            /// <summary>
            /// 0=Success, 1=Failure
            /// </summary>
            public string responsecode;
            /// <summary>
            /// Description of the transaction result
            /// </summary>
            public string description;
            /// <summary>
            /// The URL Address that generated the reply
            /// </summary>
            public string responseurl;
            /// <summary>
            /// Holds the reply's datablock element on success. It is "" otherwise.
            /// </summary>
            public string datablock;
            /// <summary>
            /// The raw http send data string sent to the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string senddata;
            /// <summary>
            /// The raw http reply string received from the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string recvdata;

            /// <summary>
            /// SetFields(HTTPPostReply httpReply)
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            internal UploadCheckReply(HttpPostReply httpReply, bool isDebug)
            {
                // Same base mapping as the download replies.
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode;
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                // Raw texts are kept only when debug is on.
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
                // datablock is extracted only when response contains "Success" (any case). It is
                // read from the raw reply even when debug is off.
                this.datablock = (httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1) ? Utility.XMLExtract(httpReply.recvdata, "datablock", false, false) : "";
            }
        }

        /// <summary>
        /// UploadReceiptReply
        /// </summary>
        public class UploadReceiptReply
        {
            /// <summary>
            /// UploadReceiptReply
            /// </summary>
            public UploadReceiptReply() { Clear(); }

            /// <summary>
            /// Clear all the attributes for the UploadReceiptReply.
            /// </summary>
            public void Clear()
            {
                // Reset to empty strings.
                this.response = "";
                this.responsecode = "";
                this.description = "";
                this.responseurl = "";
                this.datablock = "";
                this.senddata = "";
                this.recvdata = "";
            }

            // Reply message fields
            /// <summary>
            /// Should be Success or Fail
            /// </summary>
            public string response;
            /// <summary>
            /// 0=Success, 1=Failure
            /// </summary>
            public string responsecode;
            /// <summary>
            /// Description of the transaction result
            /// </summary>
            public string description;
            /// <summary>
            /// The URL Address that generated the reply
            /// </summary>
            public string responseurl;
            /// <summary>
            /// The datablock element on success, "" otherwise.
            /// </summary>
            public string datablock;
            /// <summary>
            /// The raw http send data string sent to the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string senddata;
            /// <summary>
            /// The raw http reply string received from the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string recvdata;

            /// <summary>
            /// SetFields(HTTPPostReply httpReply)
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            internal UploadReceiptReply(HttpPostReply httpReply, bool isDebug)
            {
                // Same mapping as UploadCheckReply.
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode;
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                // Raw texts are kept only when debug is on.
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
                // Same success test and datablock extraction as UploadCheckReply.
                this.datablock = (httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1) ? Utility.XMLExtract(httpReply.recvdata, "datablock", false, false) : "";
            }
        }

        /// <summary>
        /// UploadSignatureReply
        /// </summary>
        public class UploadSignatureReply
        {
            /// <summary>
            /// UploadSignatureReply
            /// </summary>
            public UploadSignatureReply() { Clear(); }

            /// <summary>
            /// Clear all the attributes for the UploadSignatureReply.
            /// </summary>
            public void Clear()
            {
                // Reset to empty strings.
                this.response = "";
                this.responsecode = "";
                this.description = "";
                this.responseurl = "";
                this.datablock = "";
                this.senddata = "";
                this.recvdata = "";
            }

            // Reply message fields
            /// <summary>
            /// Should be Success or Fail
            /// </summary>
            public string response;
            /// <summary>
            /// 0=Success, 1=Failure
            /// </summary>
            public string responsecode;
            /// <summary>
            /// Description of the transaction result
            /// </summary>
            public string description;
            /// <summary>
            /// The URL Address that generated the reply
            /// </summary>
            public string responseurl;
            /// <summary>
            /// The datablock element on success, "" otherwise.
            /// </summary>
            public string datablock;
            /// <summary>
            /// The raw http send data string sent to the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string senddata;
            /// <summary>
            /// The raw http reply string received from the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string recvdata;

            /// <summary>
            /// SetFields(HTTPPostReply httpReply)
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            internal UploadSignatureReply(HttpPostReply httpReply, bool isDebug)
            {
                // Same mapping as UploadCheckReply.
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode;
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                // Raw texts are kept only when debug is on.
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
                // Same success test and datablock extraction as the other uploads.
                this.datablock = (httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1) ? Utility.XMLExtract(httpReply.recvdata, "datablock", false, false) : "";
            }
        }

        /// <summary>
        /// GetSignatureImageReply
        /// </summary>
        public class GetSignatureImageReply
        {
            /// <summary>
            /// GetSignatureImageReply
            /// </summary>
            public GetSignatureImageReply() { Clear(); }

            /// <summary>
            /// GetSignatureImageReply
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            public GetSignatureImageReply(HttpPostReplyImage httpReply, bool isDebug)
            {
                // The numeric responsecode of the image reply is turned into a string, so every
                // reply type exposes the same string field.
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode.ToString();
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                // Copied with no success check, so image is whatever the image reply decoded,
                // including on failure.
                this.image = httpReply.datablock;
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
            }


            /// <summary>
            /// Clear all the attributes for the GetSignatureImageReply.
            /// </summary>
            public void Clear()
            {
                // image is null after Clear, and therefore in the Fail replies built for missing
                // configuration.
                this.response = "";
                this.responsecode = "";
                this.description = "";
                this.responseurl = "";
                this.image = null;
                this.senddata = "";
                this.recvdata = "";
            }

            // Reply message fields
            /// <summary>
            /// Should be Success or Fail
            /// </summary>
            public string response;
            /// <summary>
            /// 0=Success, 1=Failure
            /// </summary>
            public string responsecode;
            /// <summary>
            /// Description of the transaction result
            /// </summary>
            public string description;
            /// <summary>
            /// The URL Address that generated the reply
            /// </summary>
            public string responseurl;
            /// <summary>
            /// System.Drawing.Image
            /// </summary>
            public System.Drawing.Image image;
            /// <summary>
            /// The raw http send data string sent to the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string senddata;
            /// <summary>
            /// The raw http reply string received from the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string recvdata;
        }

        /// <summary>
        /// GetReceiptReply
        /// </summary>
        public class GetReceiptReply
        {
            /// <summary>
            /// GetReceiptReply
            /// </summary>
            public GetReceiptReply() { Clear(); }

            /// <summary>
            /// GetReceiptReply
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            internal GetReceiptReply(HttpPostReplyText httpReply, bool isDebug)
            {
                // Text replies carry an int responsecode, stringified here.
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode.ToString();
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                // The whole text datablock becomes the receipt text with no success check.
                this.receipttext = httpReply.datablock;
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
            }


            /// <summary>
            /// Clear all the attributes for the GetReceiptReply.
            /// </summary>
            public void Clear()
            {
                // Reset to empty strings.
                this.response = "";
                this.responsecode = "";
                this.responseurl = "";
                this.description = "";
                this.receipttext = "";
                this.senddata = "";
                this.recvdata = "";
            }

            // Reply message fields
            /// <summary>
            /// Should be Success or Fail
            /// </summary>
            public string response;
            /// <summary>
            /// 0=Success, 1=Failure
            /// </summary>
            public string responsecode;
            /// <summary>
            /// The URL Address that generated the reply
            /// </summary>
            public string responseurl;
            /// <summary>
            /// Description of the transaction result
            /// </summary>
            public string description;
            /// <summary>
            /// The receipt as text. It is "" after Clear.
            /// </summary>
            public string receipttext;
            /// <summary>
            /// The raw http send data string sent to the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string senddata;
            /// <summary>
            /// The raw http reply string received from the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string recvdata;
        }

        /// <summary>
        /// GetEMVReceiptDataReply
        /// </summary>
        public class GetEMVReceiptDataReply
        {
            /// <summary>
            /// GetEMVReceiptDataReply
            /// </summary>
            public GetEMVReceiptDataReply() { Clear(); }

            /// <summary>
            /// GetEMVReceiptDataReply
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            internal GetEMVReceiptDataReply(HttpPostReplyText httpReply, bool isDebug)
            {
                // Used when xml is not "1" or "yes". The text datablock is stored as-is.
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode.ToString();
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                this.receipttext = httpReply.datablock;
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
            }
            /// <summary>
            /// GetEMVReceiptDataReply
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            internal GetEMVReceiptDataReply(HttpPostReply httpReply, bool isDebug)
            {
                // Used when xml is "1" or "yes". Fields come from the XML reply.
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode;
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                // Raw texts are kept only when debug is on.
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
                // On success, the extracted contents are wrapped back in datablock tags so
                // receipttext stays one XML element. On failure it is "".
                this.receipttext = (httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1) ? "<datablock>" + Utility.XMLExtract(httpReply.recvdata, "datablock", false, false) + "</datablock>" : "";
            }


            /// <summary>
            /// Clear all the attributes for the GetEMVReceiptDataReply.
            /// </summary>
            public void Clear()
            {
                // Reset to empty strings.
                this.response = "";
                this.responsecode = "";
                this.responseurl = "";
                this.description = "";
                this.receipttext = "";
                this.senddata = "";
                this.recvdata = "";
            }

            // Reply message fields
            /// <summary>
            /// Should be Success or Fail
            /// </summary>
            public string response;
            /// <summary>
            /// 0=Success, 1=Failure
            /// </summary>
            public string responsecode;
            /// <summary>
            /// The URL Address that generated the reply
            /// </summary>
            public string responseurl;
            /// <summary>
            /// Description of the transaction result
            /// </summary>
            public string description;
            /// <summary>
            /// The EMV Receipt Data XML result tree
            /// </summary>
            public string receipttext;
            /// <summary>
            /// The raw http send data string sent to the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string senddata;
            /// <summary>
            /// The raw http reply string received from the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string recvdata;
        }

        /// <summary>
        /// GetReceiptImageReply
        /// </summary>
        public class GetReceiptImageReply
        {
            /// <summary>
            /// GetReceiptImageReply
            /// </summary>
            public GetReceiptImageReply() { Clear(); }

            /// <summary>
            /// GetReceiptImageReply
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            internal GetReceiptImageReply(HttpPostReplyText httpReply, bool isDebug)
            {
                // Text path, used when asbase64 is not "1" or "yes". The datablock goes to base64
                // and image stays null.
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode.ToString();
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                // No success check. Whatever text came back is stored.
                this.base64 = httpReply.datablock;
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
            }
            /// <summary>
            /// GetReceiptImageReply
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            internal GetReceiptImageReply(HttpPostReplyImage httpReply, bool isDebug)
            {
                // Image path. base64 is not assigned here, so it keeps its field default of null,
                // not "".
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode.ToString();
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                // Raw texts are kept only when debug is on.
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
                // image is set only when response contains "Success" (any case). Otherwise it
                // stays null.
                if (httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    this.image = httpReply.datablock;
                }
            }


            /// <summary>
            /// Clear all the attributes for the GetReceiptImageReply.
            /// </summary>
            public void Clear()
            {
                // Clear sets both image and base64 to empty values. Only one of them is filled by
                // each non-Clear constructor.
                this.response = "";
                this.responsecode = "";
                this.description = "";
                this.responseurl = "";
                this.image = null;
                this.base64 = "";
                this.senddata = "";
                this.recvdata = "";
            }

            // Reply message fields
            /// <summary>
            /// Should be Success or Fail
            /// </summary>
            public string response;
            /// <summary>
            /// 0=Success, 1=Failure
            /// </summary>
            public string responsecode;
            /// <summary>
            /// Description of the transaction result
            /// </summary>
            public string description;
            /// <summary>
            /// The URL Address that generated the reply
            /// </summary>
            public string responseurl;
            /// <summary>
            /// System.Drawing.Image
            /// </summary>
            public System.Drawing.Image image;
            /// <summary>
            /// Filled only on the text reply path.
            /// </summary>
            public string base64;
            /// <summary>
            /// The raw http send data string sent to the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string senddata;
            /// <summary>
            /// The raw http reply string received from the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string recvdata;
        }

        /// <summary>
        /// SendReceiptReplyResult
        /// </summary>
        public class SendReceiptResult
        {
            /// <summary>
            /// SendReceiptReplyResult
            /// </summary>
            public SendReceiptResult() { Clear(); }

            /// <summary>
            /// SendReceiptReplyResult
            /// </summary>
            /// <param name="xml">XML string to parse.</param>
            internal SendReceiptResult(string xml)
            {
                // Parses the inner XML of one result element. An empty input gives whatever
                // XMLExtract returns for a missing tag.
                this.status = Utility.XMLExtract(xml, "status", false, false);
                this.info = Utility.XMLExtract(xml, "info", false, false);
            }

            /// <summary>
            /// Clear all the attributes for the SendReceiptReplyResult.
            /// </summary>
            public void Clear()
            {
                // Reset both fields to "".
                this.status = "";
                this.info = "";
            }

            // SendReceiptReplyResult reply message fields
            public string status = "";
            /// <summary>
            /// The field initializers and Clear both give "".
            /// </summary>
            public string info = "";
        }

        /// <summary>
        /// SendReceiptReply reply to "sendreceipt.asp" and "sendsessionreceipt.asp"
        /// </summary>
        public class SendReceiptReply
        {
            /// <summary>
            /// SendReceiptReply
            /// </summary>
            public SendReceiptReply() { Clear(); }

            /// <summary>
            /// SetFields(HTTPPostReply httpReply)
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            internal SendReceiptReply(HttpPostReply httpReply, bool isDebug)
            {
                // Shared by sendreceipt and sendsessionreceipt.
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode;
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                // Raw texts are kept only when debug is on.
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
                // The three results are built only on success. On failure they stay null, so
                // callers must null-check them.
                if ((httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1))
                {
                    // Each result is cut from the raw reply, then its status and info are parsed
                    // from that fragment.
                    this.email_result = new SendReceiptResult(Utility.XMLExtract(httpReply.recvdata, "email_result", false, false));
                    this.cc_result = new SendReceiptResult(Utility.XMLExtract(httpReply.recvdata, "cc_result", false, false));
                    this.sms_result = new SendReceiptResult(Utility.XMLExtract(httpReply.recvdata, "sms_result", false, false));
                }
            }

            /// <summary>
            /// Clear
            /// </summary>
            /// <remarks></remarks>
            public void Clear()
            {
                // All results are null after Clear, as in the Fail replies.
                this.response = "";
                this.responsecode = "";
                this.responseurl = "";
                this.description = "";
                this.email_result = null;
                this.cc_result = null;
                this.sms_result = null;
                this.senddata = "";
                this.recvdata = "";
            }

            // SendReceiptReply reply message fields
            /// <summary>
            /// Should be Success or Fail
            /// </summary>
            public string response;
            /// <summary>
            /// 0=Success, 1=Failure
            /// </summary>
            public string responsecode;
            /// <summary>
            /// The URL Address that generated the reply
            /// </summary>
            public string responseurl;
            /// <summary>
            /// Description of the transaction result
            /// </summary>
            public string description;
            /// <summary>
            /// Null unless the call succeeded.
            /// </summary>
            public SendReceiptResult email_result;
            public SendReceiptResult cc_result;
            public SendReceiptResult sms_result;
            /// <summary>
            /// The raw http send data string sent to the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string senddata;
            /// <summary>
            /// The raw http reply string received from the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string recvdata;
        }

        /// <summary>
        /// GetQRCodeImageReply
        /// </summary>
        public class GetQRCodeImageReply
        {
            /// <summary>
            /// GetQRCodeImageReply
            /// </summary>
            public GetQRCodeImageReply() { Clear(); }

            /// <summary>
            /// GetQRCodeImageReply
            /// </summary>
            /// <param name="httpReply">HTTP Post Reply Object.</param>
            public GetQRCodeImageReply(HttpPostReplyImage httpReply, bool isDebug)
            {
                // The numeric responsecode is stringified.
                this.response = httpReply.response;
                this.responsecode = httpReply.responsecode.ToString();
                this.description = httpReply.description;
                this.responseurl = httpReply.responseurl;
                // Stored with no success check, so it can be whatever the image reply decoded on
                // failure.
                this.image = httpReply.datablock;
                this.senddata = isDebug ? httpReply.senddata : "";
                this.recvdata = isDebug ? httpReply.recvdata : "";
            }


            /// <summary>
            /// Clear all the attributes for the GetQRCodeImageReply.
            /// </summary>
            public void Clear()
            {
                // image is null after Clear, so the missing-configuration reply has no image.
                this.response = "";
                this.responsecode = "";
                this.description = "";
                this.responseurl = "";
                this.image = null;
                this.senddata = "";
                this.recvdata = "";
            }

            // Reply message fields
            /// <summary>
            /// Should be Success or Fail
            /// </summary>
            public string response;
            /// <summary>
            /// 0=Success, 1=Failure
            /// </summary>
            public string responsecode;
            /// <summary>
            /// Description of the transaction result
            /// </summary>
            public string description;
            /// <summary>
            /// The URL Address that generated the reply
            /// </summary>
            public string responseurl;
            /// <summary>
            /// System.Drawing.Image
            /// </summary>
            public System.Drawing.Image image;
            /// <summary>
            /// The raw http send data string sent to the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string senddata;
            /// <summary>
            /// The raw http reply string received from the private host
            /// </summary>
            /// <remarks>Only available if the asp.net debug parameter is true</remarks>
            public string recvdata;
        }


        /// <summary>
        /// Download Check image synchronously with default 60 second timeout
        /// </summary>
        public Images.DownloadCheckReply DownloadCheck(Images.DownloadCheckRequest request, int timeout = 60) => AsyncTask.RunSync(() => DownloadCheckAsync(request, timeout));

        /// <summary>
        /// Download Signature image synchronously with default 60 second timeout
        /// </summary>
        public Images.DownloadSignatureReply DownloadSignature(Images.DownloadSignatureRequest request, int timeout = 60) => AsyncTask.RunSync(() => DownloadSignatureAsync(request, timeout));

        /// <summary>
        /// Download Receipt image synchronously with default 60 second timeout
        /// </summary>
        public Images.DownloadReceiptReply DownloadReceipt(Images.DownloadReceiptRequest request, int timeout = 60) => AsyncTask.RunSync(() => DownloadReceiptAsync(request, timeout));

        /// <summary>
        /// Upload Check image for storage synchronously with default 60 second timeout
        /// </summary>
        public Images.UploadCheckReply UploadCheck(Images.UploadCheckRequest request, int timeout = 60) => AsyncTask.RunSync(() => UploadCheckAsync(request, timeout));

        /// <summary>
        /// Upload Signature image for storage synchronously with default 60 second timeout
        /// </summary>
        public Images.UploadSignatureReply UploadSignature(Images.UploadSignatureRequest request, int timeout = 60) => AsyncTask.RunSync(() => UploadSignatureAsync(request, timeout));

        /// <summary>
        /// Get Signature Image synchronously with default 60 second timeout
        /// </summary>
        public Images.GetSignatureImageReply GetSignatureImage(Images.GetSignatureImageRequest request, int timeout = 60) => AsyncTask.RunSync(() => GetSignatureImageAsync(request, timeout));

        /// <summary>
        /// Upload Receipt data for storage synchronously with default 60 second timeout
        /// </summary>
        public Images.UploadReceiptReply UploadReceipt(Images.UploadReceiptRequest request, int timeout = 60) => AsyncTask.RunSync(() => UploadReceiptAsync(request, timeout));

        /// <summary>
        /// Retrieve the stored Receipt Data transaction synchronously with default 60 second timeout
        /// </summary>
        public Images.GetReceiptReply GetReceipt(Images.GetReceiptRequest request, int timeout = 60) => AsyncTask.RunSync(() => GetReceiptAsync(request, timeout));

        /// <summary>
        /// Retrieve the EMV receipt data of the transaction synchronously with default 60 second timeout
        /// </summary>
        public Images.GetEMVReceiptDataReply GetEMVReceiptData(Images.GetEMVReceiptDataRequest request, int timeout = 60) => AsyncTask.RunSync(() => GetEMVReceiptDataAsync(request, timeout));

        /// <summary>
        /// Get Receipt Image synchronously with default 60 second timeout
        /// </summary>
        public Images.GetReceiptImageReply GetReceiptImage(Images.GetReceiptImageRequest request, int timeout = 60) => AsyncTask.RunSync(() => GetReceiptImageAsync(request, timeout));

        /// <summary>
        /// Get Session Receipt response synchronously with default 60 second timeout
        /// </summary>
        public Images.GetReceiptReply GetSessionReceipt(Images.GetSessionReceiptRequest request, int timeout = 60) => AsyncTask.RunSync(() => GetSessionReceiptAsync(request, timeout));

        /// <summary>
        /// Send Receipt response synchronously with default 60 second timeout
        /// </summary>
        public Images.SendReceiptReply SendReceipt(Images.SendReceiptRequest request, int timeout = 60) => AsyncTask.RunSync(() => SendReceiptAsync(request, timeout));

        /// <summary>
        /// Send Session Receipt response synchronously with default 60 second timeout
        /// </summary>
        public Images.SendReceiptReply SendSessionReceipt(Images.SendSessionReceiptRequest request, int timeout = 60) => AsyncTask.RunSync(() => SendSessionReceiptAsync(request, timeout));

        /// <summary>
        /// Returns QR Code Image synchronously with default 60 second timeout
        /// </summary>
        public System.Drawing.Image GetQRCodeImage(string data, int timeout = 60) => AsyncTask.RunSync(() => GetQRCodeImageAsync(data, timeout));

        /// <summary>
        /// Get QR Code Image synchronously with default 60 second timeout
        /// </summary>
        public Images.GetQRCodeImageReply GetQRCodeImage(Images.GetQRCodeImageRequest request, int timeout = 60) => AsyncTask.RunSync(() => GetQRCodeImageAsync(request, timeout));
        #region Async DownloadCheck

        /// <summary>
        /// DownloadCheckAsync with optional timeout        
        /// </summary>        
        public async Task<Images.DownloadCheckReply> DownloadCheckAsync(Images.DownloadCheckRequest request, int timeout = 60)
        {
            // Checked first, so a missing statsURL never reaches the Uri constructor, which would
            // throw.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                // The parameterless constructor runs Clear first. Only these three fields are then
                // overwritten.
                return new Images.DownloadCheckReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            // Plain concatenation. A statsURL ending in '/' gives a double slash before the path.
            var url = statsURL + DOWNLOAD_CHECK_BASE_URL;
            // A new Http helper for every call, carrying the current proxy and this instance's
            // AddVersionHeader.
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            var httpPostBody = request.Serialize();
            // A timeout of 0 is replaced by 60. Negative values are passed through unchanged.
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // debug is read after the await, so a change made while the request is in flight takes
            // effect.
            return new Images.DownloadCheckReply(new HttpPostReply(url, httpPostBody, httpReply, false), debug);

        }

        /// <summary>
        /// DownloadCheckAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.DownloadCheckReply> DownloadCheckAsync(HttpClient httpClient, Images.DownloadCheckRequest request, int timeout = 60)
        {
            // httpClient itself must not be null, or this check throws. A missing BaseAddress is
            // reported as a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.DownloadCheckReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            // No proxy or base Uri. The caller's HttpClient supplies both.
            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            // The path begins with '/', so it replaces any path in BaseAddress rather than being
            // appended to it.
            var httpReply = await http.PostAsync(httpClient, DOWNLOAD_CHECK_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.DownloadCheckReply(new HttpPostReply(new Uri(httpClient.BaseAddress, DOWNLOAD_CHECK_BASE_URL).ToString(), httpPostBody, httpReply, false), debug);

        }

        #endregion

        #region Async DownloadSignature

        /// <summary>
        /// DownloadSignatureAsync with optional timeout        
        /// </summary>        
        public async Task<Images.DownloadSignatureReply> DownloadSignatureAsync(Images.DownloadSignatureRequest request, int timeout = 60)
        {
            // A missing statsURL gives a Fail reply without a request.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new Images.DownloadSignatureReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            // Plain concatenation of statsURL and the path.
            var url = statsURL + DOWNLOAD_SIGNATURE_BASE_URL;
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            var httpPostBody = request.Serialize();
            // A timeout of 0 is replaced by 60.
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.DownloadSignatureReply(new HttpPostReply(url, httpPostBody, httpReply, false), debug);

        }

        /// <summary>
        /// DownloadSignatureAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.DownloadSignatureReply> DownloadSignatureAsync(HttpClient httpClient, Images.DownloadSignatureRequest request, int timeout = 60)
        {
            // httpClient must be non-null. A missing BaseAddress gives a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.DownloadSignatureReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            // The leading '/' replaces any path in BaseAddress.
            var httpReply = await http.PostAsync(httpClient, DOWNLOAD_SIGNATURE_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.DownloadSignatureReply(new HttpPostReply(new Uri(httpClient.BaseAddress, DOWNLOAD_SIGNATURE_BASE_URL).ToString(), httpPostBody, httpReply, false), debug);

        }

        #endregion

        #region Async DownloadReceipt

        /// <summary>
        /// DownloadReceiptAsync with optional timeout        
        /// </summary>        
        public async Task<Images.DownloadReceiptReply> DownloadReceiptAsync(Images.DownloadReceiptRequest request, int timeout = 60)
        {
            // A missing statsURL gives a Fail reply without a request.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new Images.DownloadReceiptReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            var url = statsURL + DOWNLOAD_RECEIPT_BASE_URL;
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            var httpPostBody = request.Serialize();
            // A timeout of 0 is replaced by 60.
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.DownloadReceiptReply(new HttpPostReply(url, httpPostBody, httpReply, false), debug);

        }

        /// <summary>
        /// DownloadReceiptAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.DownloadReceiptReply> DownloadReceiptAsync(HttpClient httpClient, Images.DownloadReceiptRequest request, int timeout = 60)
        {
            // httpClient must be non-null. A missing BaseAddress gives a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.DownloadReceiptReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            // The leading '/' replaces any path in BaseAddress.
            var httpReply = await http.PostAsync(httpClient, DOWNLOAD_RECEIPT_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.DownloadReceiptReply(new HttpPostReply(new Uri(httpClient.BaseAddress, DOWNLOAD_RECEIPT_BASE_URL).ToString(), httpPostBody, httpReply, false), debug);

        }

        #endregion

        #region Async UploadCheck

        /// <summary>
        /// UploadCheckAsync with optional timeout        
        /// </summary>        
        public async Task<Images.UploadCheckReply> UploadCheckAsync(Images.UploadCheckRequest request, int timeout = 60)
        {
            // A missing statsURL gives a Fail reply without a request.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new Images.UploadCheckReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            var url = statsURL + UPLOAD_CHECK_BASE_URL;
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            // For large images, this string holds the whole encoded image in memory before
            // sending.
            var httpPostBody = request.Serialize();
            // A timeout of 0 is replaced by 60. Large uploads may need more than the default.
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.UploadCheckReply(new HttpPostReply(url, httpPostBody, httpReply, false), debug);

        }

        /// <summary>
        /// UploadCheckAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.UploadCheckReply> UploadCheckAsync(HttpClient httpClient, Images.UploadCheckRequest request, int timeout = 60)
        {
            // httpClient must be non-null. A missing BaseAddress gives a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.UploadCheckReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            // The leading '/' replaces any path in BaseAddress.
            var httpReply = await http.PostAsync(httpClient, UPLOAD_CHECK_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.UploadCheckReply(new HttpPostReply(new Uri(httpClient.BaseAddress, UPLOAD_CHECK_BASE_URL).ToString(), httpPostBody, httpReply, false), debug);

        }

        #endregion

        #region Async UploadSignature

        /// <summary>
        /// UploadSignatureAsync with optional timeout        
        /// </summary>        
        public async Task<Images.UploadSignatureReply> UploadSignatureAsync(Images.UploadSignatureRequest request, int timeout = 60)
        {
            // A missing statsURL gives a Fail reply without a request.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new Images.UploadSignatureReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            var url = statsURL + UPLOAD_SIGNATURE_BASE_URL;
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            var httpPostBody = request.Serialize();
            // A timeout of 0 is replaced by 60.
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.UploadSignatureReply(new HttpPostReply(url, httpPostBody, httpReply, false), debug);

        }

        /// <summary>
        /// UploadSignatureAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.UploadSignatureReply> UploadSignatureAsync(HttpClient httpClient, Images.UploadSignatureRequest request, int timeout = 60)
        {
            // httpClient must be non-null. A missing BaseAddress gives a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.UploadSignatureReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            // The leading '/' replaces any path in BaseAddress.
            var httpReply = await http.PostAsync(httpClient, UPLOAD_SIGNATURE_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.UploadSignatureReply(new HttpPostReply(new Uri(httpClient.BaseAddress, UPLOAD_SIGNATURE_BASE_URL).ToString(), httpPostBody, httpReply, false), debug);

        }

        #endregion

        #region Async UploadReceipt

        /// <summary>
        /// UploadReceiptAsync with optional timeout        
        /// </summary>        
        public async Task<Images.UploadReceiptReply> UploadReceiptAsync(Images.UploadReceiptRequest request, int timeout = 60)
        {
            // A missing statsURL gives a Fail reply without a request.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new Images.UploadReceiptReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            var url = statsURL + UPLOAD_RECEIPT_BASE_URL;
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            var httpPostBody = request.Serialize();
            // A timeout of 0 is replaced by 60.
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.UploadReceiptReply(new HttpPostReply(url, httpPostBody, httpReply, false), debug);

        }

        /// <summary>
        /// UploadReceiptAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.UploadReceiptReply> UploadReceiptAsync(HttpClient httpClient, Images.UploadReceiptRequest request, int timeout = 60)
        {
            // httpClient must be non-null. A missing BaseAddress gives a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.UploadReceiptReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            // The leading '/' replaces any path in BaseAddress.
            var httpReply = await http.PostAsync(httpClient, UPLOAD_RECEIPT_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.UploadReceiptReply(new HttpPostReply(new Uri(httpClient.BaseAddress, UPLOAD_RECEIPT_BASE_URL).ToString(), httpPostBody, httpReply, false), debug);

        }

        #endregion

        #region Async GetSignatureImage

        /// <summary>
        /// GetSignatureImageAsync with optional timeout        
        /// </summary>        
        public async Task<Images.GetSignatureImageReply> GetSignatureImageAsync(Images.GetSignatureImageRequest request, int timeout = 60)
        {
            // A missing statsURL gives a Fail reply without a request.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new Images.GetSignatureImageReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            var url = statsURL + GET_SIGNATURE_IMAGE_BASE_URL;
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // The requested depth is passed to the image decoder, so it must match what the server
            // was asked to render.
            return new Images.GetSignatureImageReply(new HttpPostReplyImage(url, httpPostBody, httpReply, request.depth), debug);

        }

        /// <summary>
        /// GetSignatureImageAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.GetSignatureImageReply> GetSignatureImageAsync(HttpClient httpClient, Images.GetSignatureImageRequest request, int timeout = 60)
        {
            // httpClient must be non-null. A missing BaseAddress gives a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.GetSignatureImageReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(httpClient, GET_SIGNATURE_IMAGE_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // The decoder uses request.depth here too.
            return new Images.GetSignatureImageReply(new HttpPostReplyImage(new Uri(httpClient.BaseAddress, GET_SIGNATURE_IMAGE_BASE_URL).ToString(), httpPostBody, httpReply, request.depth), debug);

        }

        #endregion

        #region Async GetReceipt

        /// <summary>
        /// GetReceiptAsync with optional timeout        
        /// </summary>        
        public async Task<Images.GetReceiptReply> GetReceiptAsync(Images.GetReceiptRequest request, int timeout = 60)
        {
            // A missing statsURL gives a Fail reply without a request.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new Images.GetReceiptReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            var url = statsURL + GET_RECEIPT_BASE_URL;
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // The receipt is read as plain text, not XML.
            return new Images.GetReceiptReply(new HttpPostReplyText(url, httpPostBody, httpReply), debug);

        }

        /// <summary>
        /// GetReceiptAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.GetReceiptReply> GetReceiptAsync(HttpClient httpClient, Images.GetReceiptRequest request, int timeout = 60)
        {
            // httpClient must be non-null. A missing BaseAddress gives a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.GetReceiptReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(httpClient, GET_RECEIPT_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // Text parsing, as in the statsURL overload.
            return new Images.GetReceiptReply(new HttpPostReplyText(new Uri(httpClient.BaseAddress, GET_RECEIPT_BASE_URL).ToString(), httpPostBody, httpReply), debug);

        }

        #endregion

        #region Async GetEMVReceiptData

        /// <summary>
        /// GetEMVReceiptDataAsync with optional timeout        
        /// </summary>        
        public async Task<Images.GetEMVReceiptDataReply> GetEMVReceiptDataAsync(Images.GetEMVReceiptDataRequest request, int timeout = 60)
        {
            // A missing statsURL gives a Fail reply without a request.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new Images.GetEMVReceiptDataReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            var url = statsURL + GET_EMV_RECEIPT_DATA_BASE_URL;
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // The parser must match what was requested. "1" or "yes" (any case) uses XML parsing,
            // anything else uses text. xml must be non-null unless it equals "1", because Equals
            // is called on it.
            if (request.xml == "1" || request.xml.Equals("yes", StringComparison.OrdinalIgnoreCase))
            {
                // The XML path wraps the extracted datablock in tags.
                return new Images.GetEMVReceiptDataReply(new HttpPostReply(url, httpPostBody, httpReply, false), debug);
            }
            else
            {
                // The text path stores the reply datablock unchanged.
                return new Images.GetEMVReceiptDataReply(new HttpPostReplyText(url, httpPostBody, httpReply), debug);
            }
        }

        /// <summary>
        /// GetEMVReceiptDataAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.GetEMVReceiptDataReply> GetEMVReceiptDataAsync(HttpClient httpClient, Images.GetEMVReceiptDataRequest request, int timeout = 60)
        {
            // httpClient must be non-null. A missing BaseAddress gives a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.GetEMVReceiptDataReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(httpClient, GET_EMV_RECEIPT_DATA_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // Same parser choice and the same non-null requirement on xml.
            if (request.xml == "1" || request.xml.Equals("yes", StringComparison.OrdinalIgnoreCase))
            {
                return new Images.GetEMVReceiptDataReply(new HttpPostReply(new Uri(httpClient.BaseAddress, GET_EMV_RECEIPT_DATA_BASE_URL).ToString(), httpPostBody, httpReply, false), debug);
            }
            else
            {
                return new Images.GetEMVReceiptDataReply(new HttpPostReplyText(new Uri(httpClient.BaseAddress, GET_EMV_RECEIPT_DATA_BASE_URL).ToString(), httpPostBody, httpReply), debug);
            }
        }

        #endregion

        #region Async GetReceiptImage

        /// <summary>
        /// GetReceiptImageAsync with optional timeout        
        /// </summary>        
        public async Task<Images.GetReceiptImageReply> GetReceiptImageAsync(Images.GetReceiptImageRequest request, int timeout = 60)
        {
            // A missing statsURL gives a Fail reply without a request.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new Images.GetReceiptImageReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            var url = statsURL + GET_RECEIPT_IMAGE_BASE_URL;
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // "1" or "yes" (any case) decodes an Image into the image field. Any other value,
            // including the Clear default "0", fills base64 from the text reply. asbase64 must be
            // non-null unless it equals "1".
            if (request.asbase64 == "1" || request.asbase64.Equals("yes", StringComparison.OrdinalIgnoreCase))
            {
                // request.depth controls how the image is decoded.
                return new Images.GetReceiptImageReply(new HttpPostReplyImage(url, httpPostBody, httpReply, request.depth), debug);
            }
            else
            {
                return new Images.GetReceiptImageReply(new HttpPostReplyText(url, httpPostBody, httpReply), debug);
            }
        }

        /// <summary>
        /// GetReceiptImageAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.GetReceiptImageReply> GetReceiptImageAsync(HttpClient httpClient, Images.GetReceiptImageRequest request, int timeout = 60)
        {
            // httpClient must be non-null. A missing BaseAddress gives a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.GetReceiptImageReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(httpClient, GET_RECEIPT_IMAGE_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // Same parser choice as the statsURL overload.
            if (request.asbase64 == "1" || request.asbase64.Equals("yes", StringComparison.OrdinalIgnoreCase))
            {
                return new Images.GetReceiptImageReply(new HttpPostReplyImage(new Uri(httpClient.BaseAddress, GET_RECEIPT_IMAGE_BASE_URL).ToString(), httpPostBody, httpReply, request.depth), debug);
            }
            else
            {
                return new Images.GetReceiptImageReply(new HttpPostReplyText(new Uri(httpClient.BaseAddress, GET_RECEIPT_IMAGE_BASE_URL).ToString(), httpPostBody, httpReply), debug);
            }
        }

        #endregion

        #region Async GetSessionReceipt

        /// <summary>
        /// GetSessionReceiptAsync with optional timeout        
        /// </summary>        
        public async Task<Images.GetReceiptReply> GetSessionReceiptAsync(Images.GetSessionReceiptRequest request, int timeout = 60)
        {
            // A missing statsURL gives a Fail reply without a request.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new Images.GetReceiptReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            var url = statsURL + GET_SESSION_RECEIPT_BASE_URL;
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // Returns the same reply type as GetReceipt, parsed as text.
            return new Images.GetReceiptReply(new HttpPostReplyText(url, httpPostBody, httpReply), debug);

        }

        /// <summary>
        /// GetSessionReceiptAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.GetReceiptReply> GetSessionReceiptAsync(HttpClient httpClient, Images.GetSessionReceiptRequest request, int timeout = 60)
        {
            // httpClient must be non-null. A missing BaseAddress gives a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.GetReceiptReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(httpClient, GET_SESSION_RECEIPT_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.GetReceiptReply(new HttpPostReplyText(new Uri(httpClient.BaseAddress, GET_SESSION_RECEIPT_BASE_URL).ToString(), httpPostBody, httpReply), debug);

        }

        #endregion

        #region Async SendReceipt

        /// <summary>
        /// SendReceiptAsync with optional timeout        
        /// </summary>        
        public async Task<Images.SendReceiptReply> SendReceiptAsync(Images.SendReceiptRequest request, int timeout = 60)
        {
            // A missing statsURL gives a Fail reply without a request.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new Images.SendReceiptReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            var url = statsURL + SEND_RECEIPT_BASE_URL;
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // Per-channel results are present only if the response contains "Success".
            return new Images.SendReceiptReply(new HttpPostReply(url, httpPostBody, httpReply, false), debug);

        }

        /// <summary>
        /// SendReceiptAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.SendReceiptReply> SendReceiptAsync(HttpClient httpClient, Images.SendReceiptRequest request, int timeout = 60)
        {
            // httpClient must be non-null. A missing BaseAddress gives a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.SendReceiptReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(httpClient, SEND_RECEIPT_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.SendReceiptReply(new HttpPostReply(new Uri(httpClient.BaseAddress, SEND_RECEIPT_BASE_URL).ToString(), httpPostBody, httpReply, false), debug);

        }

        #endregion

        #region Async SendSessionReceipt

        /// <summary>
        /// SendSessionReceiptAsync with optional timeout        
        /// </summary>        
        public async Task<Images.SendReceiptReply> SendSessionReceiptAsync(Images.SendSessionReceiptRequest request, int timeout = 60)
        {
            // A missing statsURL gives a Fail reply without a request.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new Images.SendReceiptReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            var url = statsURL + SEND_SESSION_RECEIPT_BASE_URL;
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // Uses the same reply type and parsing as SendReceipt.
            return new Images.SendReceiptReply(new HttpPostReply(url, httpPostBody, httpReply, false), debug);

        }

        /// <summary>
        /// SendSessionReceiptAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.SendReceiptReply> SendSessionReceiptAsync(HttpClient httpClient, Images.SendSessionReceiptRequest request, int timeout = 60)
        {
            // httpClient must be non-null. A missing BaseAddress gives a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.SendReceiptReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(httpClient, SEND_SESSION_RECEIPT_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            return new Images.SendReceiptReply(new HttpPostReply(new Uri(httpClient.BaseAddress, SEND_SESSION_RECEIPT_BASE_URL).ToString(), httpPostBody, httpReply, false), debug);

        }

        #endregion

        #region Async GetQRCodeImage

        /// <summary>
        /// GetQRCodeImageAsync with optional timeout        
        /// </summary>        
        public async Task<System.Drawing.Image> GetQRCodeImageAsync(string data, int timeout = 60)
        {
            // Only the image is returned. Any failure, including a missing statsURL, shows up as a
            // null image with no description.
            return (await GetQRCodeImageAsync(new Images.GetQRCodeImageRequest(data), timeout).ConfigureAwait(false)).image;
        }

        /// <summary>
        /// GetQRCodeImageAsync with optional timeout        
        /// </summary>        
        public async Task<Images.GetQRCodeImageReply> GetQRCodeImageAsync(Images.GetQRCodeImageRequest request, int timeout = 60)
        {
            // A missing statsURL gives a Fail reply without a request.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new Images.GetQRCodeImageReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "statsURL is not set."
                };
            }

            var url = statsURL + GET_QR_CODE_BASE_URL;
            var http = new Http(Proxy, new Uri(url)) { AddVersionHeader = AddVersionHeader };
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // The QR image is always decoded at depth 32, because the request has no depth field.
            return new Images.GetQRCodeImageReply(new HttpPostReplyImage(url, httpPostBody, httpReply, 32), debug);
        }

        /// <summary>
        /// GetQRCodeImageAsync with own HttpClient and optional timeout        
        /// </summary>        
        public async Task<Images.GetQRCodeImageReply> GetQRCodeImageAsync(HttpClient httpClient, Images.GetQRCodeImageRequest request, int timeout = 60)
        {
            // httpClient must be non-null. A missing BaseAddress gives a Fail reply.
            if (httpClient.BaseAddress is null)
            {
                return new Images.GetQRCodeImageReply
                {
                    response = "Fail",
                    responsecode = "1",
                    description = "HttpClient BaseAddress is not set."
                };
            }

            var http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            var httpPostBody = request.Serialize();
            var httpReply = await http.PostAsync(httpClient, GET_QR_CODE_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", timeout: timeout != default ? timeout : 60).ConfigureAwait(false);

            // Fixed depth of 32, as in the statsURL overload.
            return new Images.GetQRCodeImageReply(new HttpPostReplyImage(new Uri(httpClient.BaseAddress, GET_QR_CODE_BASE_URL).ToString(), httpPostBody, httpReply, 32), debug);
        }

        #endregion

    }
}
