/*
 * Offers a manual email option. Route does no sending and reports NotProcessed, while CustomUI
 * hands a ManualEmailUI the configured sender and the job and user ids so that the user sends the
 * documents from the page. Initialize must run first, because it reads the sender address from
 * configuration.
 */
using System;
using System.Web.UI.WebControls;
using Cybevex.Controller;
using Cybevex.Model;
using Cybevex.QAWizard;

namespace Cybevex.Router
{
    public class ManualEmailRouter : RouterProvider
    {
        string m_EmailFrom;

        public ManualEmailRouter()
        {
            // Registered with runForAllProjects set to true, whereas EmailRouter registers with
            // false.
            RegisterRoutingType(this.RoutingTypeID(), "Manual Email", true);
        }

        public override Guid RoutingTypeID()
        {
            return new Guid("6C7AC48C-3484-4894-B8B2-6A4DDD015979");
        }

        public override WebControl CustomUI(JobProperties properties)
        { 
            ManualEmailUI manualEmailUI = new ManualEmailUI();

            manualEmailUI.EmailFrom = m_EmailFrom;

            manualEmailUI.JobId = properties.JobGuid;
            manualEmailUI.UserGuid = properties.UserGuid;

            return manualEmailUI;
        }

        public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            base.Initialize(name, config);

            m_EmailFrom = config["emailFrom"];
            if (string.IsNullOrEmpty(m_EmailFrom))
            {
                throw new System.Configuration.Provider.ProviderException("Empty or missing emailFrom");
            }
        }

        public override RouterResult Route(JobProperties properties)
        { 
            // NotProcessed rather than Complete, since this call delivers nothing.
            RouterResult result = new RouterResult() { Result = RouterResultType.NotProcessed };

            return result;
        }
    }
}
