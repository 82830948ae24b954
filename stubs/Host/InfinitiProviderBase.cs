// Stand-in for the host application's provider base (Provider.InfinitiProviderBase), which is not
// here: it records the provider settings that a provider registers.
using System;
using System.Collections.Concurrent;
using System.Configuration.Provider;
using Cybevex.Controller;
using Cybevex.Model;

namespace Provider.InfinitiProviderBase
{
    public abstract class InfinitiProviderBase : ProviderBase
    {
        public static readonly ConcurrentDictionary<Guid, string> SettingsTypes = new ConcurrentDictionary<Guid, string>();

        public void RegisterProviderSettingsType(Guid id, string description)
        {
            SettingsTypes[id] = description;
        }

        public void RegisterProviderSettingsElementType(Guid id, Guid settingsTypeId, string description, bool required, int sortOrder, string defaultValue)
        {
            ProviderSettingsElementTypeController.ElementTypes[id] = new ProviderSettingsElementType
            {
                Id = id,
                SettingsTypeId = settingsTypeId,
                Description = description,
                Required = required,
                SortOrder = sortOrder,
                DefaultValue = defaultValue
            };
        }
    }
}
