/*
 * Maps the providers element of the router configuration section, which RouterService reads to
 * instantiate each configured RouterProvider.
 */
using System.Configuration;

namespace Cybevex.Router
{
    class RouterSection : ConfigurationSection
    {
        /// <summary>
        /// Gets the Providers.
        /// </summary>
        /// <value>The Providers.</value>
        [ConfigurationProperty("providers")]
        public ProviderSettingsCollection Providers
        {
            get
            {
                return (ProviderSettingsCollection)base["providers"];
            }
        }
    }
}
