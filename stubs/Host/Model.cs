// Stand-in for the host application's model types (Cybevex.Model), which are not here: only the
// members that the routers and the example use.
using System;
using System.Collections.Generic;

namespace Cybevex.Model
{
    public class Document
    {
        public Guid DocumentId { get; set; }
        public string DisplayName { get; set; }
        public string Extension { get; set; }
    }

    public class DocumentCollection : List<Document>
    {
    }

    public enum MessageLevel
    {
        Information,
        Warning,
        Error
    }

    public class Message
    {
        public Message(string text, MessageLevel level) : this(text, level, null)
        {
        }

        public Message(string text, MessageLevel level, string title)
        {
            Text = text;
            Level = level;
            Title = title;
        }

        public string Text { get; private set; }
        public MessageLevel Level { get; private set; }
        public string Title { get; private set; }
    }

    public class RoutingOption
    {
        public Guid ElementTypeId { get; set; }
        public string OutputValue { get; set; }
    }

    public class RouterOutput
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public enum RouterResultType
    {
        Success,
        Complete,
        NotProcessed,
        Failed,
        Fail
    }

    public enum ProjectType
    {
        Wizard,
        Webform
    }

    public enum ProviderType
    {
        Router
    }

    public class ProviderSettingsElementType
    {
        public Guid Id { get; set; }
        public Guid SettingsTypeId { get; set; }
        public string Description { get; set; }
        public bool Required { get; set; }
        public int SortOrder { get; set; }
        public string DefaultValue { get; set; }
        public string ElementValue { get; set; }
    }

    public class ProviderSettingsElementTypeCollection : Dictionary<Guid, ProviderSettingsElementType>
    {
    }
}
