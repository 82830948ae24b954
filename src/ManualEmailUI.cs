/*
 * Lets a user type one or more email addresses and send all of a job's documents as a single zip
 * attachment. The creator sets the job id, user id and sender through the property setters, which
 * only fill private fields. OnPreRender saves those fields to ViewState, OnLoad restores them on
 * postback, and the getters read ViewState directly. On a Send click the handler builds the
 * message, zips the documents into a temporary file, sends it using SMTP settings from
 * configuration and shows the outcome in a label.
 */
using System;
using System.Web.UI.WebControls;
using ICSharpCode.SharpZipLib.Zip;
using Cybevex.Controller;
using Cybevex.Model;
using Cybevex.QAWizard;
using System.Net.Mail;
using System.IO;
using System.Text;

namespace Cybevex.Router
{
    public class ManualEmailUI : CompositeControl
    {
        Button btnSend;
        TextBox txtSend;
        Label lblEmailSent;

        System.Guid m_JobId;
        string m_EmailFrom;
        System.Guid m_UserGuid;

        /// <summary>
        /// The getter reads only ViewState and the setter writes only the field. A value set in
        /// this request is therefore readable through the getter only after OnPreRender has saved
        /// it and a postback has brought it back.
        /// </summary>
        public Guid UserGuid
        {
            get
            {
                return new Guid(ViewState["UserGuid"].ToString());
            }
            set
            {
                m_UserGuid = value;
            }
        }

        public Guid JobId
        {
            get
            {
                return new Guid(ViewState["JobId"].ToString());
            }
            set
            {
                m_JobId = value;
            }
        }

        public string EmailFrom
        {
            get
            {
                return ViewState["EmailFrom"].ToString();
            }
            set
            {
                m_EmailFrom = value;
            }
        }

        #region Rendering
        /// <summary>
        /// Styling and button text are applied at render time, so they hold on every request. The
        /// output is bare table rows, meant for a table in the surrounding markup.
        /// </summary>
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            AddAttributesToRender(writer);

            txtSend.CssClass = "field";
            txtSend.Width = 300;
            btnSend.CssClass = "button";
            btnSend.Text = "Send";

            writer.Write("<tr><td class=\"cell-heading\">Email Documents</td></tr>");
            writer.Write("<tr><td class=\"cell-normal\">Email Address<br>");

            txtSend.RenderControl(writer);
            btnSend.RenderControl(writer);
            lblEmailSent.RenderControl(writer);

            writer.Write("</td></tr>");
        }
        #endregion

        #region Events
        private void btnSend_Click(object source, EventArgs e)
        {
            // An empty address box does nothing and shows no message.
            if (txtSend.Text.Length > 0)
            {
                string strFileName;

                //Create WebMail message object
                MailMessage msg = new MailMessage();
                try
                {
                    msg.Subject = "Word Attachments";
                    msg.To.Add(txtSend.Text.Replace(";", ","));
                    msg.From = new MailAddress(m_EmailFrom);
                    msg.BodyEncoding = System.Text.Encoding.UTF8;
                    // An empty body, as .NET's MailMessage has; Mono's is null, and its SmtpClient
                    // then fails to send the attachment.
                    msg.Body = string.Empty;
                }
                catch
                {
                    lblEmailSent.Text = "Invalid email address";
                    lblEmailSent.Visible = true;
                    return;
                }

                // JobId and UserGuid are read through their getters here, that is, from the
                // ViewState saved on the previous request.
                DocumentCollection documents = DocumentController.GetDocumentsByJobId(JobId, UserGuid);
                if (documents.Count == 0)
                {
                    lblEmailSent.Text = "No documents to send";
                    lblEmailSent.Visible = true;
                    return;
                }

                // The zip file takes its name from the first document's id.
                string tempAttachment = GeneralFunctions.GetTempFolder() + documents[0].DocumentId.ToString() + ".zip";
                FileStream newFile = File.Create(tempAttachment);
                ZipOutputStream zipStream = new ZipOutputStream(newFile);

                // The counter is 1-based and names the zip entries. For example, documents with
                // the extensions .xml and .pdf become "Document1.doc" and "Document2.pdf".
                int i = 0;
                foreach (Document document in documents)
                {
                    i++;

                    if (document.Extension == ".xml")
                    {
                        strFileName = "Document" + i + ".doc";
                    }
                    else
                    {
                        strFileName = "Document" + i + document.Extension;
                    }

                    ZipEntry entry = new ZipEntry(strFileName);
                    byte[] buffer = DocumentController.GetBinary(UserGuid, document.DocumentId, document.Extension, JobId);
                    zipStream.PutNextEntry(entry);
                    zipStream.Write(buffer, 0, buffer.Length);
                }
                // Finish writes the zip's central directory. The archive has to be complete and
                // closed before the file is opened as an attachment.
                zipStream.Finish();
                zipStream.Close();
                newFile.Close();

                Attachment attachFile = new Attachment(tempAttachment);
                // The recipient sees the file as Documents.zip, whatever the temporary file is
                // called.
                attachFile.ContentDisposition.FileName = "Documents.zip";
                // Mono's SmtpClient writes the attachment's Name as its file name.
                attachFile.Name = "Documents.zip";
                msg.Attachments.Add(attachFile);
                SmtpClient smtpMail = new SmtpClient();
                // A send failure shows a generic error. The client, the message and the attachment
                // are disposed in either case.
                try
                {
                    smtpMail.Send(msg);
                    lblEmailSent.Text = "Email has been sent with documents attached";
                    lblEmailSent.Visible = true;
                }
                catch
                {
                    lblEmailSent.Text = "Error sending email";
                    lblEmailSent.Visible = true;
                }
                finally
                {
                    smtpMail.Dispose();
                    msg.Dispose();
                    attachFile.Dispose();
                }

                // The file is deleted only after the attachment has been disposed, which releases
                // its handle on the file.
                System.IO.File.Delete(tempAttachment);
            }
        }
        #endregion

        #region Control Creation
        protected override void CreateChildControls()
        {
            this.Controls.Clear();

            btnSend = new Button();
            btnSend.ID = "btnSend";

            txtSend = new TextBox();
            txtSend.ID = "txtSend";

            lblEmailSent = new Label();
            lblEmailSent.ID = "lblEmailSent";
            // Hidden until the click handler sets a status message.
            lblEmailSent.Visible = false;

            // The controls get fixed IDs and the handler is attached when they are created, so the
            // posted click can be matched back to btnSend.
            btnSend.Click +=new EventHandler(btnSend_Click);

            this.Controls.Add(btnSend);
            this.Controls.Add(txtSend);
            this.Controls.Add(lblEmailSent);
        }

        protected override void RecreateChildControls()
        {
            this.EnsureChildControls();
        }
        #endregion

        #region State
        protected override void OnLoad(EventArgs e)
        {
            // Values set by the creator in this request are kept. Otherwise each value is read
            // back from ViewState, which must then hold it, or the ToString call throws.
            if (m_JobId == Guid.Empty)
            {
                m_JobId = new Guid(ViewState["JobId"].ToString());
            }

            if (m_UserGuid == Guid.Empty)
            {
                m_UserGuid = new Guid(ViewState["UserGuid"].ToString());
            }

            if (m_EmailFrom == null)
            {
                m_EmailFrom = ViewState["EmailFrom"].ToString();
            }

            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Saves the fields for the next postback, where OnLoad and the property getters read
            // them.
            ViewState["JobId"] = m_JobId.ToString();
            ViewState["UserGuid"] = m_UserGuid.ToString();
            ViewState["EmailFrom"] = m_EmailFrom;

            base.OnPreRender(e);
        }
        #endregion
    }
}
