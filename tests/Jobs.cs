using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Cybevex.Controller;
using Cybevex.Model;
using Cybevex.QAWizard;

namespace Cybevex.Router.Tests
{
    /// <summary>
    /// Builds jobs as the host does: documents in the document store, options, an answer file.
    /// </summary>
    static class Jobs
    {
        public const string AnswerFile = "<answers><name>Ada</name></answers>";

        /// <summary>
        /// Each document is "display name.extension"; its content is "content of " and that text.
        /// </summary>
        public static JobProperties New(params string[] documents)
        {
            JobProperties job = new JobProperties { JobGuid = Guid.NewGuid(), UserGuid = Guid.NewGuid(), Wizard = new Wizard(AnswerFile) };
            foreach (string file in documents)
            {
                int dot = file.LastIndexOf('.');
                Document document = new Document { DocumentId = Guid.NewGuid(), DisplayName = file.Substring(0, dot), Extension = file.Substring(dot) };
                DocumentController.Add(job.UserGuid, job.JobGuid, document, Encoding.UTF8.GetBytes("content of " + file));
                job.Documents.Add(document);
            }
            return job;
        }

        public static JobProperties Option(this JobProperties job, string elementTypeId, string value)
        {
            job.RoutingOptions.Add(new RoutingOption { ElementTypeId = new Guid(elementTypeId), OutputValue = value });
            return job;
        }

        public static string Messages(this JobProperties job)
        {
            return string.Join("\n", job.Messages.Select(m => m.Level + ": " + m.Text));
        }

        /// <summary>
        /// The mail that the local SMTP server received with this text in it, or null.
        /// </summary>
        public static string Mail(string marker)
        {
            string folder = Path.Combine(ConfigurationManager.AppSettings["mailDir"], "new");
            for (int i = 0; i < 20; i++)
            {
                string mail = Directory.GetFiles(folder).Select(File.ReadAllText).FirstOrDefault(m => m.Contains(marker));
                if (mail != null)
                {
                    return mail;
                }
                Thread.Sleep(100);
            }
            return null;
        }
    }
}
