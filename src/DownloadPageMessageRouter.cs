/*
 * Turns a job's routing options into a styled heading and message for the download page. The
 * constructor registers the routing type and seven attributes, each keyed by a fixed Guid. Route
 * scans the job's options and matches each one by ElementTypeId against those same Guids. It then
 * validates them and stores a new DownloadPageMessageRouterUI in m_UI. CustomUI only hands back
 * that stored control, so it yields null until a Route call on this instance has succeeded, and
 * afterwards it reflects the most recent success.
 */
using System;
using Cybevex.QAWizard;
using Cybevex.Model;

namespace Cybevex.Router
{
    class DownloadPageMessageRouter : RouterProvider
    {
        /// <summary>
        /// Set only by a successful Route; a failed run leaves the control from any earlier run in
        /// place.
        /// </summary>
        DownloadPageMessageRouterUI m_UI;

        /// <summary>
        /// Each Guid identifies one attribute registered in the constructor, and Route compares
        /// option ElementTypeIds against the same fields, so changing a value here changes both
        /// sides together.
        /// </summary>
        Guid m_RoutingElementHeading = new Guid("D0873C6F-1FED-4CAD-8F36-46871B88E01A");
        Guid m_RoutingElementMessage = new Guid("B8BC1B2B-50C4-4DD4-B902-E6C18EB53318");
        Guid m_RoutingElementFontName = new Guid("C9DEB5A7-B4C6-452F-9A29-219726B59E32");
        Guid m_RoutingElementFontColour = new Guid("E3697D97-560F-4C7A-B9F9-C5574DD97131");
        Guid m_RoutingElementFontSize = new Guid("FEF0DC97-6284-4FDB-B207-7814B5794FAD");
        Guid m_RoutingElementFontBold = new Guid("1C110C99-ABEF-488A-9D60-F90FCD369B98");
        Guid m_RoutingElementFontItalic = new Guid("2EA53BDA-1695-40A3-88F6-7D5C3C4763C6");

        public DownloadPageMessageRouter()
        {
            RegisterRoutingType(RoutingTypeID(), "Download Page Message", false);
            RegisterRoutingTypeAttribute(RoutingTypeID(), m_RoutingElementHeading, "Heading", 1, false);
            // Message is the only attribute Route insists on: a missing or empty message fails the
            // route.
            RegisterRoutingTypeAttribute(RoutingTypeID(), m_RoutingElementMessage, "Message", 1, true);
            RegisterRoutingTypeAttribute(RoutingTypeID(), m_RoutingElementFontName, "Font Name", 1, false);
            RegisterRoutingTypeAttribute(RoutingTypeID(), m_RoutingElementFontColour, "Font Colour", 1, false);
            RegisterRoutingTypeAttribute(RoutingTypeID(), m_RoutingElementFontSize, "Font Size", 1, false);
            RegisterRoutingTypeAttribute(RoutingTypeID(), m_RoutingElementFontBold, "Font Bold", 1, false);
            RegisterRoutingTypeAttribute(RoutingTypeID(), m_RoutingElementFontItalic, "Font Italic", 1, false);
        }

        public override System.Web.UI.WebControls.WebControl CustomUI(JobProperties properties)
        {
            // Returns whatever the last successful Route built; no control is created here.
            return m_UI;
        }

        public override RouterResult Route(JobProperties properties)
        {
            RouterResult result = new RouterResult();

            // Defaults used when an option is absent: null strings, size 0 and both styles off. If
            // an element appears more than once, the later option wins.
            string heading = null;
            string message = null;
            string fontName = null;
            string colour = null;
            int fontSize = 0;
            bool bold = false;
            bool italic = false;

            try
            {
                // Read input options
                foreach (RoutingOption opt in properties.RoutingOptions)
                {
                    if (opt.ElementTypeId == m_RoutingElementHeading)
                    {
                        heading = opt.OutputValue;
                    }
                    else if (opt.ElementTypeId == m_RoutingElementMessage)
                    {
                        message = opt.OutputValue;
                    }
                    else if (opt.ElementTypeId == m_RoutingElementFontName)
                    {
                        fontName = opt.OutputValue;
                    }
                    else if (opt.ElementTypeId == m_RoutingElementFontColour)
                    {
                        colour = opt.OutputValue;
                    }
                    else if (opt.ElementTypeId == m_RoutingElementFontSize)
                    {
                        // Lower-cases the value, strips 'p' and 't' characters from both ends,
                        // then trims whitespace. Example: " 12 PT" becomes " 12 pt", then " 12 ",
                        // then "12", which parses as 12.
                        if (!int.TryParse(opt.OutputValue.ToLower().Trim("pt".ToCharArray()).Trim(), out fontSize))
                        {
                            throw new ApplicationException("Invalid font size. Check router properties in Design.");
                        }
                    }
                    else if (opt.ElementTypeId == m_RoutingElementFontBold)
                    {
                        // bool.TryParse accepts only true or false, ignoring case and surrounding
                        // whitespace, so values such as 1 or yes fail the route.
                        if (!bool.TryParse(opt.OutputValue, out bold))
                        {
                            throw new ApplicationException("Invalid bold value. Check router properties in Design.");
                        }
                    }
                    else if (opt.ElementTypeId == m_RoutingElementFontItalic)
                    {
                        if (!bool.TryParse(opt.OutputValue, out italic))
                        {
                            throw new ApplicationException("Invalid italic value. Check router properties in Design.");
                        }
                    }
                }

                // Validate options and set router result settings accordingly
                if (string.IsNullOrEmpty(message)) throw new ApplicationException("No Download Page message supplied. Check router properties in Design.");

                // Process complete - save output to UI
                m_UI = new DownloadPageMessageRouterUI(heading, message, fontName, colour, fontSize, bold, italic);
                result.Result = RouterResultType.Success;
            }
            catch (Exception ex)
            {
                // Any exception above, including the validation errors, is reported on the job as
                // an error message and turns the result into Failed instead of propagating.
                Message msg = new Message(ex.Message, MessageLevel.Error, "Download Page Message Router Error");
                properties.AddMessage(msg);
                result.Result = RouterResultType.Failed;
            }

            return result;
        }

        public override Guid RoutingTypeID()
        {
            // Fixed identity of this routing type; the constructor registers the type and all of
            // its attributes under this same value.
            return new Guid("AF6B7A2C-7DED-449B-B706-13B60DE5BE86");
        }
    }
}
