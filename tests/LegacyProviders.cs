/*
 * Test doubles for the host's legacy delivery and submission providers. Each kind reads a fail
 * flag from its config at Initialize. Each routes every call through TestDeliveryProvider.Run, so
 * one shared list records, in call order, the name of every provider that ran, including ones that
 * then throw. Tests clear that list before routing and read it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using WebControl = System.Web.UI.WebControls.WebControl;
using Cybevex.Delivery;
using Cybevex.Model;
using Cybevex.QAWizard;
using Cybevex.Submission;

namespace Cybevex.Router.Tests
{
    /// <summary>
    /// The host's legacy providers in the test config: each records that it ran, then throws when
    /// its config says fail="true", else returns a control named after it.
    /// </summary>
    public class TestDeliveryProvider : DeliveryProvider
    {
        /// <summary>
        /// Static and shared by both provider types, so it keeps names across tests until cleared;
        /// Run adds the name before deciding whether to throw.
        /// </summary>
        public static readonly List<string> Ran = new List<string>();
        bool m_Fail;

        public override void Initialize(string name, NameValueCollection config)
        {
            // Any value other than exactly "true", including a missing key, leaves the provider
            // succeeding.
            m_Fail = config["fail"] == "true";
            base.Initialize(name, config);
        }

        internal static WebControl Run(string name, bool fail)
        {
            Ran.Add(name);
            if (fail)
            {
                throw new InvalidOperationException("broken");
            }
            return new WebControl(HtmlTextWriterTag.Span) { ID = name };
        }

        public override void DeliverDocument(Guid userGuid, Guid jobGuid, DocumentCollection documents, Wizard wizard)
        {
            Run(Name, m_Fail);
        }

        public override WebControl CustomUI(Guid userGuid, Guid jobGuid, DocumentCollection documents, Wizard wizard)
        {
            return Run(Name, m_Fail);
        }
    }

    public class TestSubmissionProvider : SubmissionProvider
    {
        bool m_Fail;

        public override void Initialize(string name, NameValueCollection config)
        {
            m_Fail = config["fail"] == "true";
            base.Initialize(name, config);
        }

        public override void Submit(Guid userGuid, Wizard wizard)
        {
            TestDeliveryProvider.Run(Name, m_Fail);
        }

        public override WebControl CustomUI(Guid userGuid, Wizard wizard)
        {
            return TestDeliveryProvider.Run(Name, m_Fail);
        }
    }
}
