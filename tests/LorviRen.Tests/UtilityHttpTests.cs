/*
 * Tests Utility's HTTP posting helpers against a real HttpListener on loopback, served from a
 * background task. One test returns tagged reply fields, one answers the text and image helpers
 * with status 500, and one posts to a port nothing listens on. Each test starts the listener
 * before posting, waits for the serving task, and then stops the listener before asserting.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TaldeTo;
using Xunit;

namespace LorviRen.Tests
{
    public class UtilityHttpTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS pick an unused port. The listener is stopped at once so
        /// HttpListener can bind it, though another process could take the port in between.
        /// </summary>
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static HttpListener Listen(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            return listener;
        }

        [Fact]
        public void HttpPost_reads_the_reply_fields_from_the_answer()
        {
            int port = FreePort();
            var listener = Listen(port);
            string received = null;
            // GetContext blocks, so serving runs on a task while the post runs on the test thread.
            var serve = Task.Run(() =>
            {
                var ctx = listener.GetContext();
                using (var r = new StreamReader(ctx.Request.InputStream)) received = r.ReadToEnd();
                // Each reply field sits in its own tag. The description field holds a newline, but
                // it is not asserted.
                var bytes = Encoding.UTF8.GetBytes("<response>Approved</response><responsecode>0</responsecode><description>OK\nline2</description><responseurl>u</responseurl>");
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            });

            HttpPostReply reply = Utility.HttpPost($"http://127.0.0.1:{port}/x", "a=1&b=2", 10);
            // The 5000 ms limit keeps a stuck listener from hanging the test, and the result of
            // Wait is not checked.
            serve.Wait(5000);
            listener.Stop();

            Assert.False(reply.postfailed);
            Assert.Equal("a=1&b=2", received);
            Assert.Equal("Approved", reply.response);
            Assert.Equal("0", reply.responsecode);
            Assert.Equal("u", reply.responseurl);
            Assert.Equal("a=1&b=2", reply.senddata);
        }

        [Fact]
        public void A_text_or_image_post_answered_with_an_error_status_is_a_failed_post()
        {
            int port = FreePort();
            var listener = Listen(port);
            var serve = Task.Run(() =>
            {
                // The loop serves two requests because the text post and the image post each make
                // one.
                for (int i = 0; i < 2; i++)
                {
                    var ctx = listener.GetContext();
                    ctx.Response.StatusCode = 500;
                    ctx.Response.Close();
                }
            });

            HttpPostReplyText text = Utility.HttpPostText($"http://127.0.0.1:{port}/x", "a=1", 10);
            HttpPostReplyImage image = Utility.HttpPostImage($"http://127.0.0.1:{port}/x", "a=1", 32, 10);
            serve.Wait(5000);
            listener.Stop();

            Assert.Equal(new[] { "Error", "Error" }, new[] { text.response, image.response });
            Assert.True(text.postfailed);
            Assert.True(image.postfailed);
        }

        [Fact]
        public void HttpPost_to_a_refused_port_gives_a_failed_reply()
        {
            // The port is already released, so the connection is expected to be refused.
            string url = $"http://127.0.0.1:{FreePort()}/x";
            HttpPostReply reply = Utility.HttpPost(url, "a=1", 5);

            Assert.True(reply.postfailed);
            Assert.Equal("Error", reply.response);
            // On failure the reply carries code "2" and echoes the posted URL as responseurl.
            Assert.Equal("2", reply.responsecode);
            Assert.Equal(url, reply.responseurl);
            Assert.False(string.IsNullOrEmpty(reply.postexception));
        }
    }
}
