/*
 * Drives the example download page over HTTP at the URL in the exampleUrl setting, then checks the
 * HTML it returns and the mail it sends. Each query key that is a GUID becomes a routing option of
 * the page's job, and the router value picks the router. The Email Documents test first loads the
 * page and then posts its form back, so the router's control handles the second request.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Cybevex.Router.Tests
{
    /// <summary>
    /// The download page jobs, through the example page as Apache serves it.
    /// </summary>
    public class ExamplePageTests
    {
        static readonly string Page = ConfigurationManager.AppSettings["exampleUrl"];
        const string DownloadPageMessage = "af6b7a2c-7ded-449b-b706-13b60de5be86";
        const string Heading = "D0873C6F-1FED-4CAD-8F36-46871B88E01A";
        const string Message = "B8BC1B2B-50C4-4DD4-B902-E6C18EB53318";
        const string FontName = "C9DEB5A7-B4C6-452F-9A29-219726B59E32";
        const string FontColour = "E3697D97-560F-4C7A-B9F9-C5574DD97131";
        const string FontSize = "FEF0DC97-6284-4FDB-B207-7814B5794FAD";
        const string FontBold = "1C110C99-ABEF-488A-9D60-F90FCD369B98";
        const string ManualEmail = "6c7ac48c-3484-4894-b8b2-6a4ddd015979";

        static string Get(string query)
        {
            return new WebClient().DownloadString(Page + "?" + query);
        }

        [Fact]
        public void ShowsTheStyledMessageOnTheDownloadPage()
        {
            // The message arrives as <b>Ready</b> and %23 decodes to #, so the page must show the
            // tags HTML-encoded and #ff0000 as the named colour Red.
            string page = Get("router=" + DownloadPageMessage + "&" + Heading + "=Welcome&" + Message + "=%3Cb%3EReady%3C/b%3E&"
                + FontName + "=Arial&" + FontColour + "=%23ff0000&" + FontSize + "=14pt&" + FontBold + "=true");

            Assert.Contains(DownloadPageMessage + ": Success", page);
            Assert.Contains("<tr><td class=\"cell-heading\">Welcome</td></tr>", page);
            Assert.Contains("style=\"color:Red;font-family:Arial;font-weight:bold;font-size:14pt;\">&lt;b&gt;Ready&lt;/b&gt;</span>", page);

            // A font size of "big" cannot be read, so the router fails and its error is listed
            // with level Error.
            string bad = Get("router=" + DownloadPageMessage + "&" + Message + "=Hello&" + FontSize + "=big");
            Assert.Contains(DownloadPageMessage + ": Failed", bad);
            Assert.Contains("Error: Download Page Message Router Error Invalid font size. Check router properties in Design.", bad);
        }

        /// <summary>
        /// Posts the Email Documents form back with this address, as its Send button does.
        /// </summary>
        static string Send(string address)
        {
            WebClient client = new WebClient();
            string url = Page + "?router=" + ManualEmail;
            string page = client.DownloadString(url);
            NameValueCollection form = new NameValueCollection();
            // Copies every hidden field, the page's view state among them, so the post is taken as
            // a postback of the same page.
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"(?<name>[^\"]+)\" id=\"[^\"]+\" value=\"(?<value>[^\"]*)\""))
            {
                form.Add(hidden.Groups["name"].Value, hidden.Groups["value"].Value);
            }
            // The text box and button names carry their naming containers' prefixes ending in $,
            // so only the final part is matched.
            form.Add(Regex.Match(page, "name=\"([^\"]+\\$txtSend)\"").Groups[1].Value, address);
            form.Add(Regex.Match(page, "name=\"([^\"]+\\$btnSend)\"").Groups[1].Value, "Send");
            // On this postback the page does not deliver again; only the router's control, rebuilt
            // under the same ID, answers the Send click.
            return Encoding.UTF8.GetString(client.UploadValues(url, form));
        }

        [Fact]
        public void ManualEmailMailsTheJobsDocumentsAsAZip()
        {
            string address = "reader-" + Guid.NewGuid().ToString("N") + "@example.test";

            Assert.Contains("Email has been sent with documents attached", Send(address));

            // The random address finds this test's mail through its envelope recipient header.
            string mail = Jobs.Mail("X-RcptTo: " + address);
            Assert.Contains("From: documents@example.test", mail);
            Assert.Contains("To: " + address, mail);
            // Takes the base64 body of the Documents.zip part, up to the next boundary line, and
            // decodes it as a ZIP archive.
            string zip = Regex.Match(mail, "filename=Documents.zip\\s+([A-Za-z0-9+/=\\s]+?)\\s*--").Groups[1].Value;
            using (ZipArchive archive = new ZipArchive(new MemoryStream(Convert.FromBase64String(zip))))
            {
                Assert.Equal(new[] { "Document1.pdf", "Document2.doc" }, archive.Entries.Select(e => e.FullName));
            }

            string marker = Guid.NewGuid().ToString("N");
            // A bad address must give the page's error and send no mail containing the marker.
            Assert.Contains("Invalid email address", Send("not an address " + marker));
            Assert.Null(Jobs.Mail(marker));
        }
    }
}
