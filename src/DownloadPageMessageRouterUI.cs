/*
 * Renders an optional heading row and a message row whose text is shown in a Label styled from the
 * font settings given to the constructor. The constructor only stores the values in public fields.
 * CreateChildControls builds the Label, and Render applies the styling and writes the rows, so the
 * fields can still be changed up until rendering.
 */
using System.Drawing;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Cybevex.Router
{
    class DownloadPageMessageRouterUI : CompositeControl
    {
        Label lblMessage;
        public string Heading;
        public string Message;
        public string FontName;
        public string FontColour;
        public int FontSize;
        public bool FontBold;
        public bool FontItalic;

        public DownloadPageMessageRouterUI(string heading, string message, string fontName,
            string fontColour, int fontSize, bool fontBold, bool fontItalic)
        {
            this.Heading = heading;
            this.Message = message;

            this.FontName = fontName;
            this.FontColour = fontColour;
            this.FontSize = fontSize;
            this.FontBold = fontBold;
            this.FontItalic = fontItalic;
        }
        
        protected override void Render(HtmlTextWriter writer)
        {
            AddAttributesToRender(writer);

            // The heading row is written only for a non-null, non-empty heading, and its text is
            // HTML-encoded on output.
            if (!string.IsNullOrEmpty(Heading))
            {
                writer.Write("<tr><td class=\"cell-heading\">");
                writer.WriteEncodedText(Heading);
                writer.Write("</td></tr>");
            }

            // Both rows are bare tr elements, so the control has to be rendered inside a table
            // that the surrounding markup supplies.
            writer.Write("<tr><td class=\"cell-normal\">");

            // Label writes its Text as raw HTML, so the message is encoded here to make it appear
            // as literal text.
            lblMessage.Text = HttpUtility.HtmlEncode(Message);

            if (!string.IsNullOrEmpty(FontName))
            {
                lblMessage.Font.Name = FontName;
            }

            if (!string.IsNullOrEmpty(FontColour))
            {
                Color c;
                // Matches # followed by three or six hex digits, such as "#F0A" or "#FF00AA". Any
                // other value, such as "Red", is looked up as a colour name instead.
                Regex r = new Regex("^#(([a-fA-F0-9]){3}){1,2}$");
                
                if (r.IsMatch(FontColour))
                {
                    c = ColorTranslator.FromHtml(FontColour);
                }
                else
                {
                    c = Color.FromName(FontColour);
                }

                lblMessage.ForeColor = c;
            }

            // Zero leaves the label's default font size unchanged.
            if (FontSize != 0)
            {
                FontUnit fu = new FontUnit(FontSize);
                lblMessage.Font.Size = fu;
            }

            if (FontBold)
            {
                lblMessage.Font.Bold = true;
            }

            if (FontItalic)
            {
                lblMessage.Font.Italic = true;
            }

            lblMessage.RenderControl(writer);

            writer.Write("</td></tr>");
        }

        #region Control Creation
        protected override void CreateChildControls()
        {
            this.Controls.Clear();

            lblMessage = new Label();
            lblMessage.ID = "lblMessage";

            Controls.Add(lblMessage);
        }

        protected override void RecreateChildControls()
        {
            this.EnsureChildControls();
        }
        #endregion
    }
}
