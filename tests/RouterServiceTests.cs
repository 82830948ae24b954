/*
 * Tests the router service's provider list and its dispatch by routing type id. Also covers the
 * manual email router's required setting and the round trip of document bytes through a router.
 */
using System;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Linq;
using Cybevex.Model;
using Xunit;

namespace Cybevex.Router.Tests
{
    public class RouterServiceTests
    {
        static readonly Guid ManualEmail = new Guid("6C7AC48C-3484-4894-B8B2-6A4DDD015979");

        [Fact]
        public void LoadsTheConfiguredRoutersAndDispatchesByRoutingTypeId()
        {
            // Providers come back in configuration order, so this list must change along with the
            // test config.
            Assert.Equal(new[] { "File", "Email", "DownloadPageMessage", "ManualEmail", "Printer", "SQLServer", "Legacy" },
                RouterService.Providers.Cast<ProviderBase>().Select(p => p.Name));

            var job = Jobs.New("Letter.pdf");
            // The manual email router does no delivery itself; it reports NotProcessed and
            // supplies its own UI instead.
            Assert.Equal(RouterResultType.NotProcessed, RouterService.DeliverDocument(ManualEmail, job).Result);
            Assert.IsType<ManualEmailUI>(RouterService.CustomUI(ManualEmail, job));
        }

        [Fact]
        public void LoadingManualEmailWithoutEmailFromFails()
        {
            // An empty config lacks the sender setting, so Initialize throws a ProviderException.
            Assert.Throws<ProviderException>(() => new ManualEmailRouter().Initialize("ManualEmail", new NameValueCollection()));
        }

        [Fact]
        public void UpdateDocumentBinaryChangesWhatGetDocumentBinaryReturns()
        {
            var job = Jobs.New("Letter.pdf");
            Document document = job.Documents[0];
            RouterProvider router = RouterService.Providers["File"];

            router.UpdateDocumentBinary(job.UserGuid, document.DocumentId, document.Extension, new byte[] { 1, 2, 3 });

            Assert.Equal(new byte[] { 1, 2, 3 }, router.GetDocumentBinary(job.UserGuid, document.DocumentId, document.Extension, job.JobGuid));
        }
    }
}
