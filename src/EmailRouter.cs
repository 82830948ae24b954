/*
 * Sends a job's documents by email, using the routing options configured for the job. The
 * constructor registers the Email routing type and its option attributes. Route reads each option
 * by element id and, when both a subject and a sender are present, builds and sends one message.
 * With an Mht Body Document option the message is built with Aspose.Email and is loaded from the
 * named .mht document when one is found; otherwise it is an HTML System.Net.Mail message. Build
 * and send failures are reported as warnings and give a Fail result.
 */
using System;
using System.Web.UI.WebControls;
using Cybevex.Controller;
using Cybevex.Model;
using Cybevex.QAWizard;
using Aspose.Email.Mail;
using Aspose.Email;
using System.Web.Hosting;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;

namespace Cybevex.Router
{
    public class EmailRouter : RouterProvider
    {
        /// <summary>
        /// Routing type id under which the router registers itself and which RoutingTypeID returns.
        /// The option ids below identify the routing options that Route reads.
        /// </summary>
        Guid m_RoutingType = new Guid("230DD56C-0018-4D49-945E-5B6E5B08EAF6");
        Guid m_RoutingOptionAddressTo = new Guid("1CFC7329-3410-4FFF-B979-7E8703403CE3");
        Guid m_RoutingOptionAddressFrom = new Guid("34BA9167-353E-4B91-8796-0167E15252D4");
        Guid m_RoutingOptionEmailBody = new Guid("92380C66-D038-44D7-A6DA-A52A2CD202A0");
        Guid m_RoutingOptionSubjectLine = new Guid("580C5529-5A20-4E2C-B80E-53563E62E1E5");
        Guid m_RoutingOptionAddressBcc = new Guid("345109CB-2216-4FEE-88B3-ABB78BBC3A73");
        /// <summary>
        /// This id is the same as m_RoutingType. The dispatch in Route compares against these
        /// values.
        /// </summary>
        Guid m_RoutingOptionMhtBodyDocument = new Guid("230DD56C-0018-4D49-945E-5B6E5B08EAF6");        
        Guid m_RoutingOptionReplyTo = new Guid("5D1E3A7B-9C42-4F6E-8B1A-2E7C4D9F0A63"); 

        public EmailRouter()
        {
            RegisterRoutingType(m_RoutingType, "Email", false);

            // Address To and Address From are registered as required. Address To and Address BCC
            // have an element limit of 0 and the rest have 1. Route keeps every value only for
            // those two options and keeps the last value for the others.
            RegisterRoutingTypeAttribute(m_RoutingType,
                                        m_RoutingOptionAddressTo,
                                        "Address To", 
                                        0,
                                        true);

            RegisterRoutingTypeAttribute(m_RoutingType,
                                        m_RoutingOptionAddressFrom,
                                        "Address From",
                                        1,
                                        true);

            RegisterRoutingTypeAttribute(m_RoutingType,
                                        m_RoutingOptionEmailBody,
                                        "Email Body",
                                        1,
                                        false);

            RegisterRoutingTypeAttribute(m_RoutingType,
                                        m_RoutingOptionSubjectLine,
                                        "Subject Line",
                                        1,
                                        false);

            RegisterRoutingTypeAttribute(m_RoutingType,
                                        m_RoutingOptionAddressBcc,
                                        "Address BCC",
                                        0,
                                        false);
            RegisterRoutingTypeAttribute(m_RoutingType,
                                        m_RoutingOptionMhtBodyDocument,
                                        "Mht Body Document", 1,
                                        false);
            RegisterRoutingTypeAttribute(m_RoutingType,
                                        m_RoutingOptionReplyTo,
                                        "Reply To",
                                        1,
                                        false);       
        }

        public override Guid RoutingTypeID()
        {
            return m_RoutingType;
        }

        /// <summary>
        /// This router has no per-job interface, so it returns an empty span that callers can still
        /// add to a page.
        /// </summary>
        public override System.Web.UI.WebControls.WebControl CustomUI(JobProperties properties)
        {
            return new WebControl(System.Web.UI.HtmlTextWriterTag.Span);
        }

        public override RouterResult Route(JobProperties properties)
        {
            // The result starts as Complete, and only a caught exception turns it to Fail. When
            // the subject or sender is missing, nothing is sent and no message is added, yet the
            // result stays Complete.
            RouterResult result = new RouterResult() { Result = RouterResultType.Complete };
            
            List<string> toEmails = new List<string>();
            List<string> bccEmails = new List<string>();
            List<Document> attachmentDocuments = new List<Document>();
            string emailFrom = "";
            string emailBody = "";
            string subjectLine = "";
            string replyTo = "";
            string mhtBodyDoc = "";

            try
            {
                // Options are matched by ElementTypeId in a single pass. Single-valued fields take
                // the value of the last matching option. An option whose id matches none of these
                // ids is ignored.
                foreach (RoutingOption ro in properties.RoutingOptions)
                {
                    if (ro.ElementTypeId == m_RoutingOptionSubjectLine)
                    {
                        subjectLine = ro.OutputValue;
                    }
                    else if (ro.ElementTypeId == m_RoutingOptionAddressTo)
                    {
                        if (!toEmails.Contains(ro.OutputValue))
                        {
                            toEmails.Add(ro.OutputValue);
                        }
                    }
                    else if (ro.ElementTypeId == m_RoutingOptionAddressFrom)
                    {
                        emailFrom = ro.OutputValue;
                    }
                    else if (ro.ElementTypeId == m_RoutingOptionEmailBody)
                    {
                        emailBody = ro.OutputValue;
                    }
                    else if (ro.ElementTypeId == m_RoutingOptionAddressBcc)
                    {
                        bccEmails.Add(ro.OutputValue);
                    }
                    else if (ro.ElementTypeId == m_RoutingOptionMhtBodyDocument)
                    {
                        mhtBodyDoc = ro.OutputValue;
                    }
                    else if (ro.ElementTypeId == m_RoutingOptionReplyTo)
                    {
                        replyTo = ro.OutputValue;
                    }
                }

                // Both the subject and the sender must be non-empty. The To and BCC lists may
                // still be empty at this point.
                if (!string.IsNullOrEmpty(subjectLine) &&
                    !string.IsNullOrEmpty(emailFrom))
                {
                    if(!string.IsNullOrEmpty(mhtBodyDoc))
                    {
                        // The license is applied before any Aspose.Email message is created or
                        // loaded.
                        Aspose.Email.License license = new Aspose.Email.License();
                        license.SetLicense("Aspose.Email.lic");

                        MailMessage msg=null;
                        Document msgBody = null;
                        // Finds the first document whose DisplayName equals the option value,
                        // ignoring case. For example, the option "cover letter" matches a document
                        // named "Cover Letter".
                        foreach (Document d in properties.Documents)
                        {
                            if (string.Compare(d.DisplayName, mhtBodyDoc, true) == 0)
                            {
                                msgBody = d;
                                break;
                            }
                        }

                        // The document becomes the message body only when its Extension is exactly
                        // ".mht", compared case-sensitively. Otherwise, or when no name matched,
                        // an empty message is created instead.
                        if (msgBody != null && msgBody.Extension == ".mht")
                        { 
                            MemoryStream fileData = new MemoryStream(this.GetDocumentBinary(properties.UserGuid, msgBody.DocumentId, msgBody.Extension, properties.JobGuid));

                            msg = MailMessage.Load(fileData, MessageFormat.Mht); 
                        }

                        if (msg == null)
                        {
                            msg = new MailMessage();
                        }

                        // Subject and From are set after loading, so they replace any values
                        // carried by the .mht file.
                        msg.Subject = subjectLine;
                        msg.From = new MailAddress(emailFrom);
                        
                        if (toEmails.Count > 0)
                        {
                            msg.To.Add(string.Join(",", toEmails));
                        }

                        if (bccEmails.Count > 0)
                        {
                            msg.Bcc.Add(string.Join(",", bccEmails));
                        }

                        // The text body is set only when one was supplied, so an empty option
                        // leaves the loaded message's body untouched.
                        if (!string.IsNullOrEmpty(emailBody))
                        {
                            msg.TextBody = emailBody;
                        }

                        if (!string.IsNullOrEmpty(replyTo))
                        {
                            msg.ReplyToList.Add(new MailAddress(replyTo));
                        }

                        // Attaches the other documents. The chosen body document is skipped, and
                        // so is any document with an .mht extension, which is never attached on
                        // this path.
                        foreach (Document d in properties.Documents)
                        {
                            if (msgBody == null || msgBody != d)
                            {
                                if (d.Extension != ".mht")
                                {
                                    MemoryStream fileData = new MemoryStream(this.GetDocumentBinary(properties.UserGuid, d.DocumentId, d.Extension, properties.JobGuid));
                                    Aspose.Email.Mail.Attachment attach = new Aspose.Email.Mail.Attachment(fileData, @"application/octetstream");
                                    // Invalid file-name characters are stripped from the display
                                    // name before the extension is appended.
                                    attach.Name = GetCleanFilename(d.DisplayName) + d.Extension;
                                    msg.Attachments.Add(attach);
                                }
                            }
                        }

                        Aspose.Email.Mail.SmtpClient client = null;
                        // Inside a hosted web application the SMTP client is built from the site's
                        // root web configuration; otherwise it is built from the executable's
                        // configuration file.
                        if (HostingEnvironment.IsHosted)
                        {
                            client = new Aspose.Email.Mail.SmtpClient(System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~/"));
                        }
                        else
                        {
                            client = new Aspose.Email.Mail.SmtpClient(System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None));
                        }

                        // A send failure is reported as a warning and marks the result Fail
                        // without rethrowing. The finally block disposes the client and the
                        // message whether or not sending succeeded.
                        try
                        {
                            client.Send(msg);
                        }
                        catch (Exception ex)
                        {
                            properties.AddMessage(new Message("Email Routing Error: " + ex.Message, MessageLevel.Warning));
                            result.Result = RouterResultType.Fail;
                        }
                        finally
                        {
                            client.Dispose();
                            msg.Dispose();
                        }
                    }
                    else
                    {
                        // Without an MHT body, the message is built with System.Net.Mail. The
                        // Email Body option is sent as UTF-8 HTML, and the body is empty when no
                        // such option was given.
                        System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage();
                        msg.Subject = subjectLine;
                        msg.Body = emailBody.ToString();
                        msg.From = new System.Net.Mail.MailAddress(emailFrom);
                        msg.IsBodyHtml = true;
                        msg.BodyEncoding = Encoding.UTF8;
                        if (toEmails.Count > 0)
                        {
                            msg.To.Add(string.Join(",", toEmails));
                        }
                        if (bccEmails.Count > 0)
                        {
                            msg.Bcc.Add(string.Join(",", bccEmails));
                        }
                        if (!string.IsNullOrEmpty(replyTo))
                        {
                            msg.ReplyToList.Add(new System.Net.Mail.MailAddress(replyTo));
                        }
                        // Every job document is attached here, .mht files included. Each one is
                        // read from storage into memory and attached as an octet-stream
                        // attachment.
                        foreach (Document d in properties.Documents)
                        {
                            MemoryStream fileData = new MemoryStream(this.GetDocumentBinary(properties.UserGuid, d.DocumentId, d.Extension, properties.JobGuid));
                            System.Net.Mail.Attachment attach = new System.Net.Mail.Attachment(fileData, new System.Net.Mime.ContentType("application/octet-stream"));
                            attach.Name = GetCleanFilename(d.DisplayName) + d.Extension;
                            msg.Attachments.Add(attach);
                        }
                        // The parameterless SmtpClient takes its host and credentials from the
                        // application's mailSettings configuration.
                        System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient();
                        try
                        {
                            client.Send(msg);
                        }
                        catch (Exception ex)
                        {
                            properties.AddMessage(new Message("Email Routing Error: " + ex.Message, MessageLevel.Warning));
                            result.Result = RouterResultType.Fail;
                        }
                        finally
                        {
                            client.Dispose();
                            msg.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading options, loading documents or building the message
                // ends up here. It is reported as a warning rather than thrown to the caller.
                properties.AddMessage(new Message("Email Routing Error: " + ex.Message, MessageLevel.Warning));
                result.Result = RouterResultType.Fail;
            }

            return result;
        }

        private string GetCleanFilename(string name)
        {
            // Builds a character class from the platform's invalid file-name characters. They are
            // escaped so that characters with a meaning in Regex, such as a backslash, are taken
            // literally. On Windows, "Q1/Report:Final" becomes "Q1ReportFinal".
            string regex = Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars()));
            string replace = String.Format("[{0}]", regex);
            name = Regex.Replace(name, replace, "");
                
            return name;
        }
    }
}
