/*
 * Holds the configured routers by name. Add rejects a null provider and any provider that is not a
 * RouterProvider, so every stored entry fits the typed indexer's cast.
 */
using System;
using Cybevex.Controller;
using Cybevex.Model;
using System.Configuration.Provider;
using Provider.InfinitiProviderBase;

namespace Cybevex.Router
{
    public class RouterCollection : ProviderCollection
    {
        public override void Add(ProviderBase provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            if (!(provider is RouterProvider))
            {
                throw new ArgumentException
                    ("Invalid provider type", "provider");
            }

            base.Add(provider);
        }
        /// <summary>
        /// Hides the base indexer so that callers get the provider already typed as RouterProvider.
        /// </summary>
        public new RouterProvider this[string name]
        {
            get { return (RouterProvider)base[name]; }
        }
    }
}
