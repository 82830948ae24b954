// Stand-in for the host application's controllers (Cybevex.Controller), which are not here: an
// in-memory document store and in-memory records of what the routers register.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Web.Configuration;
using Cybevex.Model;

namespace Cybevex.Controller
{
    public static class DocumentController
    {
        static readonly ConcurrentDictionary<Tuple<Guid, Guid, string>, byte[]> s_Binaries = new ConcurrentDictionary<Tuple<Guid, Guid, string>, byte[]>();
        static readonly ConcurrentDictionary<Tuple<Guid, Guid>, DocumentCollection> s_Jobs = new ConcurrentDictionary<Tuple<Guid, Guid>, DocumentCollection>();

        /// <summary>
        /// The host's generation step: stores one generated document of a job.
        /// </summary>
        public static void Add(Guid userGuid, Guid jobId, Document document, byte[] binary)
        {
            s_Jobs.GetOrAdd(Tuple.Create(jobId, userGuid), key => new DocumentCollection()).Add(document);
            Update(document.DocumentId, document.Extension, userGuid, binary);
        }

        public static byte[] GetBinary(Guid userGuid, Guid documentId, string extension, Guid jobId)
        {
            return s_Binaries[Tuple.Create(userGuid, documentId, extension)];
        }

        public static DocumentCollection GetDocumentsByJobId(Guid jobId, Guid userGuid)
        {
            // A job with no documents has none stored: an empty collection, as a query would give.
            DocumentCollection documents;
            return s_Jobs.TryGetValue(Tuple.Create(jobId, userGuid), out documents) ? documents : new DocumentCollection();
        }

        public static void Update(Guid documentId, string extension, Guid userGuid, byte[] binary)
        {
            s_Binaries[Tuple.Create(userGuid, documentId, extension)] = binary;
        }
    }

    public static class RoutingTypeController
    {
        public static readonly ConcurrentDictionary<Guid, Tuple<string, ProviderType, bool>> Types = new ConcurrentDictionary<Guid, Tuple<string, ProviderType, bool>>();

        public static void RegisterType(Guid id, string description, ProviderType providerType, bool runForAllProjects)
        {
            Types[id] = Tuple.Create(description, providerType, runForAllProjects);
        }
    }

    public static class RoutingElementTypeController
    {
        public static readonly ConcurrentDictionary<Guid, Tuple<Guid, string, int, bool>> Attributes = new ConcurrentDictionary<Guid, Tuple<Guid, string, int, bool>>();

        public static void RegisterTypeAttribute(Guid routingId, Guid id, string description, int elementLimit, bool required)
        {
            Attributes[id] = Tuple.Create(routingId, description, elementLimit, required);
        }
    }

    public static class RoutingOutputController
    {
        public static readonly ConcurrentDictionary<Guid, Tuple<Guid, string>> Outputs = new ConcurrentDictionary<Guid, Tuple<Guid, string>>();

        public static void RegisterRouterOutput(Guid routingId, Guid id, string description)
        {
            Outputs[id] = Tuple.Create(routingId, description);
        }
    }

    public static class ProviderSettingsElementTypeController
    {
        internal static readonly ConcurrentDictionary<Guid, ProviderSettingsElementType> ElementTypes = new ConcurrentDictionary<Guid, ProviderSettingsElementType>();

        /// <summary>
        /// The element types registered for a settings type, each with the value saved in Manage:
        /// here the host's appSettings value keyed by the element type id.
        /// </summary>
        public static ProviderSettingsElementTypeCollection GetProviderSettingsElementTypes(Guid settingsTypeId)
        {
            ProviderSettingsElementTypeCollection types = new ProviderSettingsElementTypeCollection();
            foreach (ProviderSettingsElementType type in ElementTypes.Values)
            {
                if (type.SettingsTypeId == settingsTypeId)
                {
                    type.ElementValue = WebConfigurationManager.AppSettings[type.Id.ToString()];
                    types.Add(type.Id, type);
                }
            }
            return types;
        }
    }

    public static class GeneralFunctions
    {
        public static string GetTempFolder()
        {
            return Path.GetTempPath();
        }
    }
}
