/*
 * Wraps one HttpClient per instance around the base URL from WebUrl. It posts url-encoded or
 * multipart forms built from alternating name and value arguments, and blocks on each reply with
 * .Result. Static helpers read a reply's body or bytes. Another helper pulls the newest activation
 * link for an address out of the mail sink's log file.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace Insurance.Tests
{
    // A browser's session against the started program (test.sh): cookies kept, redirects not followed.
    public class WebSession
    {
        public static readonly string Url = ConfigurationManager.AppSettings["WebUrl"];
        /// <summary>
        /// The cookie container keeps the sign-in cookie across calls on one instance. Turning off
        /// auto-redirect lets tests assert the 302 and its Location.
        /// </summary>
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false });

        public HttpResponseMessage Get(string path)
        {
            return client.GetAsync(Url + path).Result;
        }

        public HttpResponseMessage Post(string path, params string[] fields)
        {
            var form = new List<KeyValuePair<string, string>>();
            // Fields alternate name and value, so ("mail", "a@b") gives one pair. An odd count
            // throws on the missing value.
            for (var i = 0; i < fields.Length; i += 2) form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            return client.PostAsync(Url + path, new FormUrlEncodedContent(form)).Result;
        }

        // A form with files, as a browser sends it: a file field left empty goes as an empty part
        public HttpResponseMessage PostMultipart(string path, string[] fields, params object[] files)
        {
            var form = new MultipartFormDataContent();
            for (var i = 0; i < fields.Length; i += 2) form.Add(new StringContent(fields[i + 1]), fields[i]);
            for (var i = 0; i < files.Length; i += 2)
            {
                // A null file is sent as zero bytes.
                var bytes = (byte[])files[i + 1] ?? new byte[0];
                var content = new ByteArrayContent(bytes);
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                // An empty part gets the quoted empty filename instead of file.bin.
                form.Add(content, (string)files[i], bytes.Length > 0 ? "file.bin" : "\"\"");
            }
            return client.PostAsync(Url + path, form).Result;
        }

        public HttpResponseMessage SignIn(string user, string password)
        {
            return Post("/", "nickNameOrEmail", user, "accessKey", password);
        }

        public static string Body(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        public static byte[] Bytes(HttpResponseMessage response)
        {
            return response.Content.ReadAsByteArrayAsync().Result;
        }

        // What the mail sink (start.sh) printed
        public static string MailLog()
        {
            // The log sits four levels up from the test output directory, under .run.
            return File.ReadAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", ".run", "smtp.log"));
        }

        // The last link to Asociados/Active that the mail sink printed for this address
        public static string LastActivationLink(string mail)
        {
            // The log is cut at each message marker. Last throws if no message was addressed to
            // this mail.
            var messages = MailLog().Split(new[] { "MESSAGE FOLLOWS" }, System.StringSplitOptions.None);
            var message = messages.Last(m => m.Contains("To: " + mail));
            // Only the path after the host is kept, and HTML-escaped ampersands are turned back
            // into query separators. When nothing matches, the result is an empty string.
            return Regex.Match(message, "href=\"http://[^/]+(/Asociados/Active[^\"]*)\"").Groups[1].Value.Replace("&amp;", "&");
        }
    }
}
