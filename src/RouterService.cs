using System;
using System.Configuration.Provider;

using Cybevex.QAWizard;
using System.Web;
using System.Web.Configuration;

namespace Cybevex.Router
{
    /// <summary>
    /// Lazily loads the routers configured in the "router" section and dispatches to them by
    /// routing type id.
    /// </summary>
    public class RouterService
    {
        static private volatile RouterCollection m_Providers = null;
        static private object m_Lock = new object();

        private const string CONFIG_ROUTER_SECTION = "router";

        public static RouterCollection Providers
        {
            get
            {
                LoadProviders();
                return m_Providers;
            }
        }

        public static RouterResult DeliverDocument(Guid routerId, JobProperties properties)
        {
            LoadProviders();
            return FindProvider(routerId).Route(properties);
        }

        public static System.Web.UI.WebControls.WebControl CustomUI(Guid routerId, JobProperties properties)
        {
            LoadProviders();
            return FindProvider(routerId).CustomUI(properties);
        }

        static private void LoadProviders()
        {
            // Avoid claiming lock if providers are already loaded
            if (m_Providers == null)
            {
                lock (m_Lock)
                {
                    // Do this again to make sure m_Providers is still null
                    if (m_Providers == null)
                    {
                        // Get a reference to the <router> section
                        RouterSection section = (RouterSection)WebConfigurationManager.GetSection(CONFIG_ROUTER_SECTION);

                        // Load registered providers, and publish them only once they are all
                        // loaded, as other threads skip the lock when m_Providers is set.
                        RouterCollection providers = new RouterCollection();
                        // A missing section leaves an empty collection, and it is cached, so no
                        // router is ever found.
                        if (section != null)
                        {
                            ProvidersHelper.InstantiateProviders(section.Providers, providers, typeof(RouterProvider));
                        }
                        m_Providers = providers;
                    }
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first provider whose routing type id matches, and throws
        /// when none does.
        /// </summary>
        private static RouterProvider FindProvider(Guid routerId)
        {
            foreach (RouterProvider provider in m_Providers)
            {
                if (provider.RoutingTypeID() == routerId)
                {
                    return provider;
                }
            }

            throw new ProviderException(String.Format("No router is configured for the routing type {0}.", routerId));
        }
    }
}
