// Stand-in for the host application's job types (Cybevex.QAWizard), which are not here: the job
// that the host hands to each router, its answer file, and a router's result.
using System;
using System.Collections.Generic;
using Cybevex.Model;

namespace Cybevex.QAWizard
{
    public class JobProperties
    {
        public Guid JobGuid { get; set; }
        public Guid UserGuid { get; set; }
        public ProjectType ProjectTypeId { get; set; }
        public Wizard Wizard { get; set; }
        public List<RoutingOption> RoutingOptions { get; } = new List<RoutingOption>();
        public DocumentCollection Documents { get; } = new DocumentCollection();
        public List<Message> Messages { get; } = new List<Message>();

        public void AddMessage(Message message)
        {
            Messages.Add(message);
        }
    }

    public class RouterResult
    {
        public RouterResultType Result { get; set; }
        public List<RouterOutput> Outputs { get; set; }
    }

    public enum AnswerFileFormat
    {
        Xml
    }

    /// <summary>
    /// The job's answer file.
    /// </summary>
    public class Wizard
    {
        readonly string m_AnswerFileXml;

        public Wizard(string answerFileXml)
        {
            m_AnswerFileXml = answerFileXml;
        }

        public string WizardToString(AnswerFileFormat format)
        {
            return m_AnswerFileXml;
        }
    }
}
