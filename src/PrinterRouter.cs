/*
 * Prints a job's Word documents to a configured printer. Initialize sets per-instance defaults for
 * printer name, copies, tray and duplex from the provider configuration. Each Route call copies
 * those defaults into locals, lets the job's routing options override them, and builds one
 * PrinterSettings. It then prints every distinct .doc or .docx document through Aspose.Words with
 * those settings. A print failure on a single document is reported and marks the result Failed
 * without stopping the remaining documents.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Cybevex.QAWizard;
using Cybevex.Model;
using System.IO;
using System.Drawing.Printing;

namespace Cybevex.Router
{
    /// <summary>
    /// Represents a printer router
    /// </summary>
    public class PrinterRouter : RouterProvider
    {
        private Guid m_RoutingType = new Guid("D3F8B0A0-754A-4CAF-B840-B75377577890");
        private Guid m_RoutingOptionName = new Guid("2AB63291-6CBB-4EB6-A3A1-D5B9061EA791");
        private Guid m_RoutingOptionCopies = new Guid("ABD51937-86C8-4576-8B37-75C15F5C92E3");
        private Guid m_RoutingOptionTray = new Guid("F1BBC234-17DF-4B39-83FA-B220A04F7183");
        private Guid m_RoutingDuplex = new Guid("AB252F08-3FE7-4D3A-A447-0B4134A5622A");
        
        /// <summary>
        /// Defaults applied when a job has no matching routing option; Initialize may replace them,
        /// and Route never writes them back.
        /// </summary>
        private string m_PrinterName = "";
        private int m_Copies = 1;
        private string m_TrayName = "";
        private int m_Duplex;

        public PrinterRouter()
        {
            RegisterRoutingType(m_RoutingType, "Printer", false);
            RegisterRoutingTypeAttribute(m_RoutingType, m_RoutingOptionName, "Printer Name", 1, false);
            RegisterRoutingTypeAttribute(m_RoutingType, m_RoutingOptionCopies, "Copies", 1, false);
            RegisterRoutingTypeAttribute(m_RoutingType, m_RoutingOptionTray, "Tray Name", 1, false);
            RegisterRoutingTypeAttribute(m_RoutingType, m_RoutingDuplex, "Duplex", 1, false);
        }

        public override Guid RoutingTypeID()
        {
            return m_RoutingType;
        }

        public override RouterResult Route(JobProperties properties)
        {
            PrinterSettings printerSettings = new PrinterSettings();

            RouterResult result = new RouterResult();            
            result.Result = RouterResultType.Success;
            List<Guid> docIDs = new List<Guid>();            

            // Read printer settings
            string printerName = m_PrinterName;
            int copies = m_Copies;
            string trayName = m_TrayName;
            // Working copies, so options from one job never leak into the next job handled by this
            // instance.
            int duplex = m_Duplex;            

            foreach (RoutingOption opt in properties.RoutingOptions)
            {
                if (opt.ElementTypeId == m_RoutingOptionName)
                {
                    printerName = opt.OutputValue;
                }
                else if (opt.ElementTypeId == m_RoutingOptionCopies)
                {
                    // Convert.ToInt32 runs outside any try block, so a non-numeric copies or
                    // duplex value throws out of Route instead of becoming a job message; a null
                    // value converts to 0.
                    copies = System.Convert.ToInt32(opt.OutputValue);
                }
                else if (opt.ElementTypeId == m_RoutingOptionTray)
                {
                    trayName = opt.OutputValue;
                }
                else if (opt.ElementTypeId == m_RoutingDuplex)
                {
                    duplex = System.Convert.ToInt32(opt.OutputValue);
                }
            }
            
            printerSettings.PrinterName = printerName;
            // The cast to short requires the count to fit within short's range.
            printerSettings.Copies = (short)copies;
            bool foundTray = false;
            // Example: duplex 2 selects Duplex.Vertical, while 0, 4 or any other unlisted value
            // falls back to Duplex.Default.
            switch (duplex)
            {
                case 1:
                    printerSettings.Duplex = Duplex.Simplex;
                    break;
                case 2:
                    printerSettings.Duplex = Duplex.Vertical;
                    break;
                case 3:
                    printerSettings.Duplex = Duplex.Horizontal;
                    break;
                default:
                    printerSettings.Duplex = Duplex.Default;
                    break;
            }
            // An empty tray name keeps the printer's default paper source and raises no message.
            if (String.IsNullOrEmpty(trayName))
            {
                foundTray = true;
            }
            else
            {
                // PaperSources is read after PrinterName has been set, so it lists the trays of
                // the chosen printer. Names match ignoring case, and because the loop does not
                // stop early, the last matching source wins.
                foreach (PaperSource ps in printerSettings.PaperSources)
                {
                    if (ps.SourceName.ToLower() == trayName.ToLower())
                    {
                        printerSettings.DefaultPageSettings.PaperSource = ps;
                        foundTray = true;
                    }
                }
            }
            // An unknown tray does not fail the route; it only adds an information message.
            if (!foundTray)
            {
                Message privateMessage = new Message(String.Format("Printer Delivery: Tray ({0}) could not be found. Using default tray.", trayName), MessageLevel.Information);
                properties.AddMessage(privateMessage);
            }

            // The license is set before any Aspose.Words document is created.
            Cybevex.License.LicenseOptions.SetLicense();

            foreach (Document d in properties.Documents)
            {
                // Avoid multiple printing of same document
                if (!docIDs.Contains(d.DocumentId))
                {
                    // Only .doc and .docx documents are printed; other documents are skipped
                    // without a message and are not recorded in docIDs.
                    if (d.Extension == ".doc" || d.Extension == ".docx")
                    {
                        try
                        {
                            // The binary is loaded into memory and printed with the shared
                            // settings, so every document uses the same printer, copies, duplex
                            // and tray.
                            Aspose.Words.Document wordDocument = new Aspose.Words.Document(new MemoryStream(GetDocumentBinary(properties.UserGuid, d.DocumentId, d.Extension, properties.JobGuid)));
                            wordDocument.Print(printerSettings);
                        }
                        catch (Exception ex)
                        {
                            Message privateMessage = new Message("Printer Delivery: " + ex.Message + " (" + d.DisplayName + d.Extension + ")", MessageLevel.Warning);
                            properties.AddMessage(privateMessage);
                            // A document that can't be loaded or printed marks the result Failed
                            // but the loop continues, so the remaining documents are still printed.
                            result.Result = RouterResultType.Failed;
                        }

                        // Store documents printed to avoid duplicates
                        docIDs.Add(d.DocumentId);
                    }
                }
            }

            // Success unless at least one Word document failed to load or print.
            return result;
        }

        /// <summary>
        /// Reads the optional keys printerName, copies, trayName and duplex. A missing or empty key
        /// keeps the field's built-in default, while a non-numeric copies or duplex value throws
        /// from Convert.ToInt32.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            if (config == null)
                throw new ArgumentNullException("config");

            base.Initialize(name, config);

            if (!String.IsNullOrEmpty(config["printerName"]))
            {
                this.m_PrinterName = config["printerName"];
            }

            if (!String.IsNullOrEmpty(config["copies"]))
            {
                this.m_Copies = Convert.ToInt32(config["copies"]);
            }

            if (!String.IsNullOrEmpty(config["trayName"]))
            {
                this.m_TrayName = config["trayName"];
            }

            if (!String.IsNullOrEmpty(config["duplex"]))
            {
                this.m_Duplex = Convert.ToInt32(config["duplex"]);
            }
        }

        public override System.Web.UI.WebControls.WebControl CustomUI(JobProperties properties)
        {
            // No custom UI: an empty span is returned.
            return new System.Web.UI.WebControls.WebControl(System.Web.UI.HtmlTextWriterTag.Span);
        }
    }
}
