/*
 * Tests how the legacy router walks the configured delivery providers and then the submission
 * providers. A throwing provider is logged as an error message and the walk goes on. A webform
 * project skips the delivery providers and runs only the submission ones, for both DeliverDocument
 * and CustomUI.
 */
using System;
using System.Linq;
using System.Web.UI;
using Cybevex.Model;
using Xunit;

namespace Cybevex.Router.Tests
{
    /// <summary>
    /// The test config's legacy providers: FirstDelivery, FailingDelivery, LastDelivery, then
    /// FailingSubmission, LastSubmission.
    /// </summary>
    public class LegacyRouterTests
    {
        static readonly Guid Legacy = new Guid("7942312B-5F41-43B8-8680-7C6C51B73802");

        /// <summary>
        /// Clears the shared record first, since it is static and still holds names from earlier
        /// routes.
        /// </summary>
        static string[] Run(Action route)
        {
            TestDeliveryProvider.Ran.Clear();
            route();
            return TestDeliveryProvider.Ran.ToArray();
        }

        [Fact]
        public void RunsEveryDeliveryProviderThenEverySubmissionProvider()
        {
            var job = Jobs.New("Letter.pdf");
            // One failure is enough to make the whole result Fail, yet the providers after it
            // still run.
            Assert.Equal(new[] { "FirstDelivery", "FailingDelivery", "LastDelivery", "FailingSubmission", "LastSubmission" },
                Run(() => Assert.Equal(RouterResultType.Fail, RouterService.DeliverDocument(Legacy, job).Result)));
            Assert.Equal("Error: FailingDelivery Failure: broken\nError: FailingSubmission Failure: broken", job.Messages());

            var webform = Jobs.New("Letter.pdf");
            webform.ProjectTypeId = ProjectType.Webform;
            Assert.Equal(new[] { "FailingSubmission", "LastSubmission" }, Run(() => RouterService.DeliverDocument(Legacy, webform)));
        }

        [Fact]
        public void GathersTheProvidersControlsUnderTheSameRule()
        {
            var job = Jobs.New("Letter.pdf");
            // Failing providers add no control, so only the three that returned one appear, in
            // provider order.
            Assert.Equal(new[] { "FirstDelivery", "LastDelivery", "LastSubmission" },
                RouterService.CustomUI(Legacy, job).Controls.Cast<Control>().Select(c => c.ID));
            Assert.Equal("Error: FailingDelivery Failure: broken\nError: FailingSubmission Failure: broken", job.Messages());

            var webform = Jobs.New("Letter.pdf");
            webform.ProjectTypeId = ProjectType.Webform;
            Assert.Equal(new[] { "LastSubmission" }, RouterService.CustomUI(Legacy, webform).Controls.Cast<Control>().Select(c => c.ID));
        }
    }
}
