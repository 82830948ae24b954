// Stand-in for the host application's legacy delivery and submission providers
// (Cybevex.Delivery, Cybevex.Submission), which are not here: they are loaded from the host's
// "delivery" and "submission" sections as RouterService loads "router", and called by name.
using System;
using System.Configuration;
using System.Configuration.Provider;
using System.Web.Configuration;
using WebControl = System.Web.UI.WebControls.WebControl;
using Cybevex.Model;
using Cybevex.QAWizard;

namespace Cybevex.Delivery
{
    public abstract class DeliveryProvider : ProviderBase
    {
        public abstract void DeliverDocument(Guid userGuid, Guid jobGuid, DocumentCollection documents, Wizard wizard);
        public abstract WebControl CustomUI(Guid userGuid, Guid jobGuid, DocumentCollection documents, Wizard wizard);
    }

    public static class DeliveryService
    {
        static readonly Lazy<ProviderCollection> s_Providers = new Lazy<ProviderCollection>(() => ProviderSection.Load("delivery", typeof(DeliveryProvider)));

        public static ProviderCollection Providers
        {
            get { return s_Providers.Value; }
        }

        public static void DeliverDocument(string name, Guid userGuid, Guid jobGuid, DocumentCollection documents, Wizard wizard)
        {
            ((DeliveryProvider)Providers[name]).DeliverDocument(userGuid, jobGuid, documents, wizard);
        }

        public static WebControl CustomUI(string name, Guid userGuid, Guid jobGuid, DocumentCollection documents, Wizard wizard)
        {
            return ((DeliveryProvider)Providers[name]).CustomUI(userGuid, jobGuid, documents, wizard);
        }
    }

    /// <summary>
    /// Maps the &lt;providers&gt; element of the "delivery" and "submission" sections.
    /// </summary>
    public class ProviderSection : ConfigurationSection
    {
        [ConfigurationProperty("providers")]
        public ProviderSettingsCollection Providers
        {
            get { return (ProviderSettingsCollection)base["providers"]; }
        }

        internal static ProviderCollection Load(string sectionName, Type providerType)
        {
            ProviderCollection providers = new ProviderCollection();
            ProviderSection section = (ProviderSection)WebConfigurationManager.GetSection(sectionName);
            if (section != null)
            {
                ProvidersHelper.InstantiateProviders(section.Providers, providers, providerType);
            }
            return providers;
        }
    }
}

namespace Cybevex.Submission
{
    using Cybevex.Delivery;

    public abstract class SubmissionProvider : ProviderBase
    {
        public abstract void Submit(Guid userGuid, Wizard wizard);
        public abstract WebControl CustomUI(Guid userGuid, Wizard wizard);
    }

    public static class SubmissionService
    {
        static readonly Lazy<ProviderCollection> s_Providers = new Lazy<ProviderCollection>(() => ProviderSection.Load("submission", typeof(SubmissionProvider)));

        public static ProviderCollection Providers
        {
            get { return s_Providers.Value; }
        }

        public static void Submit(string name, Guid userGuid, Wizard wizard)
        {
            ((SubmissionProvider)Providers[name]).Submit(userGuid, wizard);
        }

        public static WebControl CustomUI(string name, Guid userGuid, Wizard wizard)
        {
            return ((SubmissionProvider)Providers[name]).CustomUI(userGuid, wizard);
        }
    }
}
