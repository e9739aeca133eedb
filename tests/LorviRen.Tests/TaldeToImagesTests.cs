/*
 * Exercises the TaldeTo Images client against a gateway fixture that has posted one card sale and
 * its EMV completion before any test runs. Both tests use that sale's GateId. One uploads check,
 * receipt and signature PNGs made by Png and expects the same base64 text back. The other reads
 * receipts, receipt images in both shapes, sends the receipt and asks for QR code images.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using TaldeTo;
using Xunit;

namespace LorviRen.Tests
{
    // T4: Images and receipts against the stand-in, for a sale posted first.
    public class TaldeToImagesTests : IClassFixture<TaldeToImagesTests.Seeded>
    {
        public const string User = "plain", Password = "Plain#Pass2024";

        /// <summary>
        /// xunit builds it once for the class; the base constructor runs first, so BaseUrl is ready
        /// when the sale is posted.
        /// </summary>
        public class Seeded : GatewayFixture
        {
            public readonly int GateId;
            public Seeded()
            {
                // The expiry year is always next year, so the card is never out of date whatever
                // year the tests run in.
                var sale = new Transact(BaseUrl, BaseUrl).ProcessTransaction(new Transact.ProcessTransactionRequest(User, Password)
                {
                    siteid = 2001, transtype = "SALE", amount = "42.00", cardnumber = "4111111111111111", expmonth = "10",
                    expyear = (DateTime.Now.Year + 1).ToString(), email = "pat@example.com",
                });
                // The gate id comes back as text and is parsed once here for every request below.
                GateId = int.Parse(sale.gateid);
                // The EMV tags posted here are what the EMV receipt data later contains ("TVR").
                new Transact(BaseUrl, BaseUrl).ProcessTransactionCompletion(new Transact.ProcessTransactionCompletionRequest { username = User, password = Password, gateid = GateId, emvtags = "AID=A0000000031010|TVR=0000000000" });
            }
        }

        private readonly Seeded gw;
        public TaldeToImagesTests(Seeded gw) { this.gw = gw; }

        /// <summary>
        /// Gives a w by h solid navy image as PNG in base64; uploads and downloads are compared as
        /// these strings.
        /// </summary>
        private static string Png(int w, int h)
        {
            using (var bmp = new Bitmap(w, h))
            using (var ms = new MemoryStream())
            {
                // The Graphics is disposed before Save, so the fill is done before encoding.
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Navy);
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        [Fact]
        public void Uploaded_check_receipt_and_signature_images_come_back()
        {
            var images = new Images(gw.BaseUrl, gw.BaseUrl);
            // Two sizes, so the signature download can't be mistaken for the check.
            string check = Png(40, 20), signature = Png(30, 10);

            Assert.Equal("Success", images.UploadCheck(new Images.UploadCheckRequest { username = User, password = Password, siteid = 2001, gateid = gw.GateId, filetype = "PNG", imagedata = check }).response);
            Assert.Equal("Success", images.UploadReceipt(new Images.UploadReceiptRequest { username = User, password = Password, siteid = 2001, gateid = gw.GateId, filetype = "PNG", imagedata = check }).response);
            Assert.Equal("Success", images.UploadSignature(new Images.UploadSignatureRequest { username = User, password = Password, siteid = 2001, gateid = gw.GateId, filetype = "PNG", imagedata = signature }).response);
            // "%%" is not base64, so that upload is answered "Error".
            Assert.Equal("Error", images.UploadCheck(new Images.UploadCheckRequest { username = User, password = Password, siteid = 2001, gateid = gw.GateId, filetype = "PNG", imagedata = "%%" }).response);

            // The check comes back byte for byte as base64, with its format named PNG.
            var down = images.DownloadCheck(new Images.DownloadCheckRequest(User, Password, gw.GateId));
            Assert.Equal(check, down.imagedata);
            Assert.Equal("PNG", down.fileformat);
            Assert.Equal(check, images.DownloadReceipt(new Images.DownloadReceiptRequest(User, Password, gw.GateId)).imagedata);
            Assert.Equal(signature, images.DownloadSignature(new Images.DownloadSignatureRequest(User, Password, gw.GateId)).imagedata);

            // The signature is drawn anew at the asked 120 by 40, not returned at its uploaded 30
            // by 10.
            var drawn = images.GetSignatureImage(new Images.GetSignatureImageRequest { username = User, password = Password, gateid = gw.GateId, filetype = "PNG", width = 120, height = 40, depth = 32 });
            Assert.Equal(new Size(120, 40), drawn.image.Size);
        }

        [Fact]
        public async Task Receipts_receipt_images_QR_codes_and_sending_are_answered()
        {
            var images = new Images(gw.BaseUrl, gw.BaseUrl);
            // The plain receipt mentions the gate id; with xml "yes" the EMV receipt data includes
            // the posted TVR tag.
            Assert.Contains(gw.GateId.ToString(), (await images.GetReceiptAsync(new Images.GetReceiptRequest(User, Password, gw.GateId))).receipttext);
            Assert.Contains("TVR", (await images.GetEMVReceiptDataAsync(new Images.GetEMVReceiptDataRequest { username = User, password = Password, gateid = gw.GateId, xml = "yes" })).receipttext);

            // Without asbase64 the answer's base64 field decodes to an image 300 pixels wide.
            var asText = await images.GetReceiptImageAsync(new Images.GetReceiptImageRequest { username = User, password = Password, gateid = gw.GateId, filetype = "PNG", width = 300 });
            using (var decoded = Image.FromStream(new MemoryStream(Convert.FromBase64String(asText.base64))))
                Assert.Equal(300, decoded.Width);
            // With asbase64 "1" the answer's image is read directly, also 300 pixels wide.
            var asImage = await images.GetReceiptImageAsync(new Images.GetReceiptImageRequest { username = User, password = Password, gateid = gw.GateId, filetype = "PNG", width = 300, asbase64 = "1" });
            Assert.Equal(300, asImage.image.Width);

            // With these flags the email goes to the sale's address and SMS reports NOT_REQUESTED.
            var sent = await images.SendReceiptAsync(new Images.SendReceiptRequest(User, Password, gw.GateId, "no", "", "yes", "", "no", ""));
            Assert.Equal("SENT", sent.email_result.status);
            Assert.Equal("pat@example.com", sent.email_result.info);
            Assert.Equal("NOT_REQUESTED", sent.sms_result.status);

            using (var client = new HttpClient { BaseAddress = new Uri(gw.BaseUrl) })
            {
                // The overload with a client answers with a response and image; the one taking
                // only a string returns just the image, the same size for other data.
                var qr = await images.GetQRCodeImageAsync(client, new Images.GetQRCodeImageRequest("https://pay.example/s/1"));
                Assert.Equal("Success", qr.response);
                Assert.Equal(qr.image.Size, (await images.GetQRCodeImageAsync("other data")).Size);
                // Empty data is answered "Error".
                Assert.Equal("Error", (await images.GetQRCodeImageAsync(client, new Images.GetQRCodeImageRequest(""))).response);
            }
        }
    }
}
