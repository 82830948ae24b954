// Stand-in for Aspose.Email, a paid library that NuGet doesn't serve. Its licence always refuses:
// no key exists here and none is made, so the members after the licence call are never reached;
// they take the plainest form that does the obvious, sending through System.Net.Mail.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Configuration;

namespace Aspose.Email
{
    public class License
    {
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("The licence '" + licenseName + "' is not valid.");
        }
    }
}

namespace Aspose.Email.Mail
{
    public enum MessageFormat
    {
        Mht
    }

    public class MailAddress
    {
        public MailAddress(string address)
        {
            Address = address;
        }

        public string Address { get; private set; }
    }

    public class MailAddressCollection : List<MailAddress>
    {
        /// <summary>
        /// Adds each address of a comma-separated list.
        /// </summary>
        public void Add(string addresses)
        {
            foreach (string address in addresses.Split(','))
            {
                Add(new MailAddress(address.Trim()));
            }
        }
    }

    public class Attachment
    {
        public Attachment(Stream contentStream, string mediaType)
        {
            ContentStream = contentStream;
            MediaType = mediaType;
        }

        public Stream ContentStream { get; private set; }
        public string MediaType { get; private set; }
        public string Name { get; set; }
    }

    public class MailMessage : IDisposable
    {
        public string Subject { get; set; }
        public MailAddress From { get; set; }
        public MailAddressCollection To { get; } = new MailAddressCollection();
        public MailAddressCollection Bcc { get; } = new MailAddressCollection();
        public MailAddressCollection ReplyToList { get; } = new MailAddressCollection();
        public string TextBody { get; set; }
        public List<Attachment> Attachments { get; } = new List<Attachment>();

        public static MailMessage Load(Stream stream, MessageFormat format)
        {
            // Reads the whole stream into TextBody and ignores the format, whereas Aspose.Email
            // parses the stored message into its headers, body and attachments.
            return new MailMessage { TextBody = new StreamReader(stream).ReadToEnd() };
        }

        public void Dispose()
        {
        }
    }

    public class SmtpClient : IDisposable
    {
        readonly SmtpSection m_Smtp;

        public SmtpClient(Configuration configuration)
        {
            m_Smtp = ((MailSettingsSectionGroup)configuration.GetSectionGroup("system.net/mailSettings")).Smtp;
        }

        public void Send(MailMessage message)
        {
            using (System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient(m_Smtp.Network.Host, m_Smtp.Network.Port))
            using (System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage())
            {
                mail.From = new System.Net.Mail.MailAddress(message.From.Address);
                mail.Subject = message.Subject;
                mail.Body = message.TextBody;
                message.To.ForEach(a => mail.To.Add(a.Address));
                message.Bcc.ForEach(a => mail.Bcc.Add(a.Address));
                message.ReplyToList.ForEach(a => mail.ReplyToList.Add(a.Address));
                message.Attachments.ForEach(a => mail.Attachments.Add(new System.Net.Mail.Attachment(a.ContentStream, a.Name, a.MediaType)));
                client.Send(mail);
            }
        }

        public void Dispose()
        {
        }
    }
}
