/*
 * Checks that the printer router resolves the output tray before the licence check stops it with
 * an InvalidOperationException.
 */
using System;
using Xunit;

namespace Cybevex.Router.Tests
{
    public class PrinterRouterTests
    {
        static readonly Guid Printer = new Guid("D3F8B0A0-754A-4CAF-B840-B75377577890");
        const string TrayName = "F1BBC234-17DF-4B39-83FA-B220A04F7183";

        [Fact]
        public void LooksUpTheTrayOnTheQueueThenStopsAtTheLicence()
        {
            // The provider config names the tray "Tray 9", which the Office queue lacks.
            var missingTray = Jobs.New("Letter.docx");
            var refusal = Assert.Throws<InvalidOperationException>(() => RouterService.DeliverDocument(Printer, missingTray));
            Assert.Equal("The licence 'Aspose.Words.lic' is not valid.", refusal.Message);
            Assert.Equal("Information: Printer Delivery: Tray (Tray 9) could not be found. Using default tray.", missingTray.Messages());

            // With the tray given by a routing option, the lookup succeeds and no information
            // message is logged before the same refusal.
            var knownTray = Jobs.New("Letter.docx").Option(TrayName, "manual feed");
            Assert.Throws<InvalidOperationException>(() => RouterService.DeliverDocument(Printer, knownTray));
            Assert.Empty(knownTray.Messages);
        }
    }
}
