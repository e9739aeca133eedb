/*
 * Keeps uploaded check, receipt and signature images in a static dictionary keyed by kind plus
 * gate id, so they last only as long as the process. It draws receipts, signatures and a QR-like
 * picture with System.Drawing and returns them as image bytes or as base64 text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Gateway
{
    /// <summary>Uploaded check, receipt and signature images, receipts, receipt and QR images, sending receipts.</summary>
    public static partial class Handlers
    {
        /// <summary>Uploads by kind ("check", "receipt", "signature") and gate id: file type and base64 data.</summary>
        static readonly Dictionary<string, string[]> Uploads = new Dictionary<string, string[]>();

        static Func<Request, Reply> Upload(string kind) => r =>
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var t = OwnTransaction(u, r.Int("gateid"));
            if (t == null) return Reply.Error(r, "GATEID_NOT_FOUND", "1");
            byte[] bytes;
            try { bytes = Convert.FromBase64String(r["imagedata"]); } catch { return Reply.Error(r, "INVALID_IMAGEDATA", "1"); }
            if (bytes.Length == 0) return Reply.Error(r, "INVALID_IMAGEDATA", "1");
            Uploads[kind + t.GateId] = new[] { r["filetype"], r["imagedata"] };
            return Reply.Success(r, "Stored " + kind + " image of " + bytes.Length + " bytes for gateid " + t.GateId);
        };

        static Func<Request, Reply> Download(string kind) => r =>
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var t = OwnTransaction(u, r.Int("gateid"));
            string[] up;
            if (t == null || !Uploads.TryGetValue(kind + t.GateId, out up)) return Reply.Error(r, "NO_" + kind.ToUpperInvariant() + "_IMAGE", "1");
            return Reply.Success(r, Reply.X("filetype", up[0]) + Reply.X("fileformat", Format(Convert.FromBase64String(up[1]))) + Reply.X("imagedata", up[1]));
        };

        /// <summary>The image format the bytes start with.</summary>
        static string Format(byte[] b)
        {
            if (b.Length > 3 && b[0] == 0x89 && b[1] == 'P') return "PNG";
            if (b.Length > 2 && b[0] == 0xFF && b[1] == 0xD8) return "JPEG";
            if (b.Length > 2 && b[0] == 'G' && b[1] == 'I') return "GIF";
            if (b.Length > 2 && b[0] == 'B' && b[1] == 'M') return "BMP";
            if (b.Length > 2 && (b[0] == 'I' || b[0] == 'M') && b[1] == b[0]) return "TIFF";
            return "UNKNOWN";
        }

        static Reply Image(Bitmap bmp, string filetype)
        {
            var fmt = (filetype ?? "").ToUpperInvariant();
            var (format, type) = fmt.StartsWith("JP") ? (ImageFormat.Jpeg, "image/jpeg") : fmt == "GIF" ? (ImageFormat.Gif, "image/gif")
                : fmt == "BMP" ? (ImageFormat.Bmp, "image/bmp") : (ImageFormat.Png, "image/png");
            using (bmp)
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, format);
                return Reply.Binary(ms.ToArray(), type);
            }
        }

        /// <summary>Text lines drawn on a white (or transparent) page, sized to the text unless width/height are given.</summary>
        static Bitmap DrawLines(IList<string> lines, int width, int height, float fontSize, bool transparent, int edge, int border,
                                string back = null, string fore = null)
        {
            using (var font = new Font(FontFamily.GenericMonospace, fontSize > 0 ? fontSize : 10f))
            {
                int lineHeight = (int)Math.Ceiling(font.GetHeight()) + 1;
                float textWidth;
                using (var probe = new Bitmap(1, 1))
                using (var measure = Graphics.FromImage(probe))
                    textWidth = lines.Select(l => measure.MeasureString(l, font).Width).DefaultIfEmpty(0).Max();
                int w = width > 0 ? width : Math.Max(60, (int)Math.Ceiling(textWidth) + 2 * edge + 8);
                int h = height > 0 ? height : lines.Count * lineHeight + 2 * edge + 8;
                var bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb);
                using (var g = Graphics.FromImage(bmp))
                using (var brush = new SolidBrush(Colour(fore, Color.Black)))
                {
                    g.Clear(transparent ? Color.Transparent : Colour(back, Color.White));
                    for (int i = 0; i < lines.Count; i++)
                        g.DrawString(lines[i], font, brush, edge + 4, edge + 4 + i * lineHeight);
                    if (border > 0)
                        using (var pen = new Pen(brush.Color, border))
                            g.DrawRectangle(pen, border / 2f, border / 2f, w - border, h - border);
                }
                return bmp;
            }
        }

        static Color Colour(string name, Color dflt)
        {
            if (string.IsNullOrWhiteSpace(name)) return dflt;
            try { return name.StartsWith("#") ? ColorTranslator.FromHtml(name) : Color.FromName(name).A == 0 ? ColorTranslator.FromHtml("#" + name) : Color.FromName(name); }
            catch { return dflt; }
        }

        /// <summary>The receipt of a transaction, from the site and the transaction.</summary>
        static List<string> ReceiptLines(Transaction t)
        {
            var s = State.Sites[t.SiteId];
            var lines = new List<string> { s.Get("dba"), s.Get("address1"), s.Get("city") + ", " + s.Get("state") + " " + s.Get("zip"), "",
                Stamp(t.Time), t.TransType + "  " + t.CardType + " " + Masked(t), "Gate ID: " + t.GateId };
            if (t.ClientTransRef != "") lines.Add("Invoice: " + t.ClientTransRef);
            if (t.Clerk != "") lines.Add("Clerk: " + t.Clerk);
            lines.Add("Amount: " + State.Amt(t.Amount));
            lines.Add(t.Approved == "Y" ? "APPROVED  Auth: " + t.AuthCode : "DECLINED  " + t.Reason);
            if (t.Voided) lines.Add("VOIDED");
            return lines;
        }

        static Reply GetReceipt(Request r)
        {
            var u = User(r);
            if (u == null) return Deny("Invalid username or password.");
            var t = OwnTransaction(u, r.Int("gateid"));
            if (t == null) return new Reply { Status = 404, Reason = "GATEID_NOT_FOUND", ContentType = "text/plain" };
            return Reply.Text(string.Join("\r\n", ReceiptLines(t)));
        }

        /// <summary>EMV data recorded by ProcessTransactionCompletion, as XML (xml=yes) or as text lines.</summary>
        static Reply GetEMVReceiptData(Request r)
        {
            bool xml = Lower(r["xml"]) == "1" || Lower(r["xml"]) == "yes";
            var u = User(r);
            if (u == null) return xml ? BadLogin(r) : Deny("Invalid username or password.");
            var t = OwnTransaction(u, r.Int("gateid"));
            if (t == null) return xml ? Reply.Error(r, "GATEID_NOT_FOUND", "1") : new Reply { Status = 404, Reason = "GATEID_NOT_FOUND", ContentType = "text/plain" };
            var tags = t.EmvTags.Split(new[] { '|', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToList();
            if (!xml)
                return Reply.Text(string.Join("\r\n", new[] { "Gate ID: " + t.GateId, "Card: " + t.CardType + " " + Masked(t) }.Concat(tags.Select(p => p[0] + ": " + p[1]))));
            return Reply.Success(r, Reply.X("gateid", t.GateId) + Reply.X("cardtype", t.CardType) + Reply.X("last4", t.Last4) +
                Reply.X("emvtags", t.EmvTags) + string.Concat(tags.Select(p => Reply.X("tag" + new string(p[0].Where(char.IsLetterOrDigit).ToArray()), p[1]))));
        }

        /// <summary>The receipt drawn as an image; with asbase64=yes the image itself, otherwise its base64 text (as the client reads them).</summary>
        static Reply GetReceiptImage(Request r)
        {
            bool image = Lower(r["asbase64"]) == "1" || Lower(r["asbase64"]) == "yes";
            var u = User(r);
            if (u == null) return Deny("Invalid username or password.");
            var t = OwnTransaction(u, r.Int("gateid"));
            if (t == null) return new Reply { Status = 404, Reason = "GATEID_NOT_FOUND", ContentType = "text/plain" };
            float size;
            float.TryParse(r["fontsize"], System.Globalization.NumberStyles.Float, State.Inv, out size);
            var bmp = DrawLines(ReceiptLines(t), r.Int("width"), r.Int("height"), size, Lower(r["transparent"]) == "yes",
                                Math.Max(r.Int("topedge"), r.Int("sideedge")), r.Int("border"), r["backcolor"], r["fontcolor"]);
            var png = Image(bmp, r["filetype"]);
            return image ? png : Reply.Text(Convert.ToBase64String(png.Bytes));
        }

        /// <summary>The uploaded signature, scaled to width/height; 404 when none was uploaded.</summary>
        static Reply GetSignatureImage(Request r)
        {
            var u = User(r);
            if (u == null) return Deny("Invalid username or password.");
            var t = OwnTransaction(u, r.Int("gateid"));
            string[] up;
            if (t == null || !Uploads.TryGetValue("signature" + t.GateId, out up))
                return new Reply { Status = 404, Reason = "No signature on file", ContentType = "text/plain" };
            Bitmap src;
            try { src = new Bitmap(new MemoryStream(Convert.FromBase64String(up[1]))); }
            catch { return new Reply { Status = 422, Reason = "The stored signature is not an image", ContentType = "text/plain" }; }
            int w = r.Int("width") > 0 ? r.Int("width") : src.Width, h = r.Int("height") > 0 ? r.Int("height") : src.Height, edge = r.Int("edge");
            var bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            using (src)
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Lower(r["transparent"]) == "yes" ? Color.Transparent : Color.White);
                g.DrawImage(src, edge, edge, Math.Max(w - 2 * edge, 1), Math.Max(h - 2 * edge, 1));
                if (Lower(r["border"]) == "yes") g.DrawRectangle(Pens.Black, 0, 0, w - 1, h - 1);
            }
            return Image(bmp, r["filetype"]);
        }

        /// <summary>
        /// A QR-like picture of the data: three finder squares and modules set from the data's
        /// SHA-256, so the same data always gives the same image. It is not a scannable QR code.
        /// </summary>
        static Reply GetQRCode(Request r)
        {
            if (r["data"] == "") return new Reply { Status = 400, Reason = "data is required", ContentType = "text/plain" };
            // A side of 25 modules is the size of a version 2 QR symbol. A real symbol is
            // surrounded by a quiet zone four modules wide, but the (n + 2) * scale bitmap leaves
            // only one module of white margin on each side.
            const int n = 25, scale = 6;
            byte[] hash;
            using (var sha = SHA256.Create()) hash = sha.ComputeHash(Encoding.UTF8.GetBytes(r["data"]));
            var bmp = new Bitmap((n + 2) * scale, (n + 2) * scale, PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                bool Finder(int x, int y) => (x < 7 && y < 7) || (x >= n - 7 && y < 7) || (x < 7 && y >= n - 7);
                for (int y = 0; y < n; y++)
                    for (int x = 0; x < n; x++)
                    {
                        bool dark;
                        if (Finder(x, y))
                        {
                            int fx = x >= n - 7 ? x - (n - 7) : x, fy = y >= n - 7 ? y - (n - 7) : y;
                            dark = fx == 0 || fy == 0 || fx == 6 || fy == 6 || (fx >= 2 && fx <= 4 && fy >= 2 && fy <= 4);
                        }
                        else
                        {
                            // A QR encoder places the data's codewords together with error
                            // correction and format bits. Here each module just takes one bit of
                            // the 32-byte hash, stepping 7 bits per module and wrapping at 256
                            // bits. For example, x = 10, y = 0 gives bit (0 * 25 + 10) * 7 = 70,
                            // which is bit 6 of hash[8]. Nothing of the data can be read back from
                            // the image.
                            int bit = (y * n + x) * 7 % (hash.Length * 8);
                            dark = (hash[bit / 8] >> (bit % 8) & 1) == 1;
                        }
                        if (dark) g.FillRectangle(Brushes.Black, (x + 1) * scale, (y + 1) * scale, scale, scale);
                    }
            }
            return Image(bmp, "PNG");
        }

        /// <summary>"Sends" by printing what would go out; each channel reports SENT, or NOT_REQUESTED / NO_ADDRESS.</summary>
        static string Deliver(Request r, string what, string flagEmail, string flagSms, string flagCc, string email, string phone, string cc)
        {
            string One(string tag, string flag, string to)
            {
                // A channel is asked for by its flag, or, when the flag is not sent at all, by giving its address.
                bool asked = r[flag] == "" ? to != "" : Lower(r[flag]) == "yes" || Lower(r[flag]) == "true" || r[flag] == "1";
                string status = !asked ? "NOT_REQUESTED" : to == "" ? "NO_ADDRESS" : "SENT";
                if (status == "SENT") { Console.WriteLine(what + " sent to " + to); Console.Out.Flush(); }
                return "<" + tag + ">" + Reply.X("status", status) + Reply.X("info", status == "SENT" ? to : "") + "</" + tag + ">";
            }
            return One("email_result", flagEmail, email) + One("cc_result", flagCc, cc) + One("sms_result", flagSms, phone);
        }

        static Reply SendReceipt(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var t = OwnTransaction(u, r.Int("gateid"));
            if (t == null) return Reply.Error(r, "GATEID_NOT_FOUND", "1");
            return Reply.Success(r, Deliver(r, "Receipt for gateid " + t.GateId, "send_email", "send_sms", "send_cc",
                r["email"] != "" ? r["email"] : t.Email, r["phone"], r["cc_email"]));
        }
    }
}
