// Stand-in for Enterprise Library's logging configuration (not served by NuGet): the section
// loggingConfiguration in the plainest XML form that carries the values fensarex.Backup.Helper reads:
// <loggingConfiguration defaultCategory="General" tracingEnabled="true" logWarningsWhenNoCategoriesMatch="true">
//   <listeners><add name="..." fileName="log/x.log" header="" footer="" rollSizeKB="1024"
//     timeStampPattern="yyyy-MM-dd" rollFileExistsBehavior="Increment" rollInterval="Day" /></listeners>
//   <formatters><add name="..." template="{timestamp} {category}: {message}" /></formatters>
//   <specialSources><allEvents name="All Events" switchValue="All" /></specialSources>
// </loggingConfiguration>
using System.Configuration;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    /// <summary>
    /// Only these attributes and child elements are declared, so a full Enterprise Library logging
    /// section holding categorySources or other elements fails to load here with an
    /// unrecognized-element error, while the real class reads it.
    /// </summary>
    public class LoggingSettings : ConfigurationSection
    {
        [ConfigurationProperty("defaultCategory")]
        public string DefaultCategory
        {
            get { return (string)this["defaultCategory"]; }
        }

        [ConfigurationProperty("tracingEnabled", DefaultValue = true)]
        public bool TracingEnabled
        {
            get { return (bool)this["tracingEnabled"]; }
        }

        [ConfigurationProperty("logWarningsWhenNoCategoriesMatch", DefaultValue = true)]
        public bool LogWarningWhenNoCategoriesMatch
        {
            get { return (bool)this["logWarningsWhenNoCategoriesMatch"]; }
        }

        [ConfigurationProperty("listeners")]
        public TraceListenerDataCollection TraceListeners
        {
            get { return (TraceListenerDataCollection)this["listeners"]; }
        }

        [ConfigurationProperty("formatters")]
        public NamedElementCollection<TextFormatterData> Formatters
        {
            get { return (NamedElementCollection<TextFormatterData>)this["formatters"]; }
        }

        [ConfigurationProperty("specialSources")]
        public SpecialTraceSourcesData SpecialTraceSources
        {
            get { return (SpecialTraceSourcesData)this["specialSources"]; }
        }
    }

    public class NamedElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
        }
    }

    public class NamedElementCollection<T> : ConfigurationElementCollection where T : NamedElement, new()
    {
        public T Get(int index)
        {
            return (T)BaseGet(index);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((T)element).Name;
        }
    }

    public class TraceListenerDataCollection : NamedElementCollection<RollingFlatFileTraceListenerData>
    {
    }

    public class TextFormatterData : NamedElement
    {
        [ConfigurationProperty("template")]
        public string Template
        {
            get { return (string)this["template"]; }
        }
    }

    /// <summary>
    /// Every listener is read as a rolling flat file listener, whereas Enterprise Library chooses
    /// each listener's data class from its type attributes.
    /// </summary>
    public class RollingFlatFileTraceListenerData : NamedElement
    {
        [ConfigurationProperty("fileName", DefaultValue = "rolling.log")]
        public string FileName
        {
            get { return (string)this["fileName"]; }
        }

        [ConfigurationProperty("header", DefaultValue = "")]
        public string Header
        {
            get { return (string)this["header"]; }
        }

        [ConfigurationProperty("footer", DefaultValue = "")]
        public string Footer
        {
            get { return (string)this["footer"]; }
        }

        [ConfigurationProperty("rollSizeKB")]
        public int RollSizeKB
        {
            get { return (int)this["rollSizeKB"]; }
        }

        [ConfigurationProperty("timeStampPattern", DefaultValue = "yyyy-MM-dd")]
        public string TimeStampPattern
        {
            get { return (string)this["timeStampPattern"]; }
        }

        [ConfigurationProperty("rollFileExistsBehavior", DefaultValue = RollFileExistsBehavior.Overwrite)]
        public RollFileExistsBehavior RollFileExistsBehavior
        {
            get { return (RollFileExistsBehavior)this["rollFileExistsBehavior"]; }
        }

        [ConfigurationProperty("rollInterval", DefaultValue = RollInterval.None)]
        public RollInterval RollInterval
        {
            get { return (RollInterval)this["rollInterval"]; }
        }
    }

    public class SpecialTraceSourcesData : ConfigurationElement
    {
        [ConfigurationProperty("allEvents")]
        public TraceSourceData AllEventsTraceSource
        {
            get { return (TraceSourceData)this["allEvents"]; }
        }
    }

    public class TraceSourceData : NamedElement
    {
        [ConfigurationProperty("switchValue", DefaultValue = SourceLevels.All)]
        public SourceLevels DefaultLevel
        {
            get { return (SourceLevels)this["switchValue"]; }
        }
    }
}
