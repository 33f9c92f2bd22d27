/*
 * Base for analytics events: each instance keeps one parameter dictionary, seeded at construction
 * with the event name and creation time in Unix milliseconds, and subclasses add entries through
 * AppendParameter. The same dictionary is serialized as a URL query string, as JSON, or as a data
 * string whose hex flags label ExtractEventData later strips and parses. The flag properties read
 * m_Flags, which subclasses set.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Cloud.Analytics
{
    internal abstract class PlayRMEvent
    {
        #region Event fields

        private Dictionary<string, object> m_Parameters;

        /// <summary>
        /// Bit values that can be combined, so HighPriority plus CacheImmediately gives 3.
        /// </summary>
        public enum EventFlags : int
        {
            None             = 0,
            HighPriority     = 1 << 0,
            CacheImmediately = 1 << 1,
        }

        protected int m_Flags = (int)EventFlags.None;

        public abstract string GetEventName();
        public EpochTime EventTimeStamp { get; private set; }

        #endregion

        #region Construction and Initialization

        protected PlayRMEvent()
        {
            EventTimeStamp = EpochTime.CreateFromNow();
            m_Parameters = new Dictionary<string, object>();
            // GetEventName is called from the base constructor before any derived constructor body
            // runs, so an override must not rely on fields set there.
            m_Parameters[EventParameterKeys.EventType] = GetEventName();
            m_Parameters[EventParameterKeys.TimeStamp] = EventTimeStamp.UnixMilliseconds;
        }

        protected void AppendParameter(string key, object value)
        {
            // The indexer overwrites, so reusing a key, including the two seeded ones, replaces
            // its value.
            m_Parameters[key] = value;
        }

        #endregion

        #region Param Retrieval for External Event Handling

        /// <summary>
        /// Returns the live dictionary, so caller changes show up in later serialization.
        /// </summary>
        public IDictionary<string, object> GetParams()
        {
            return m_Parameters;
        }

        /// <summary>
        /// Get url request string form of event paramters. Includes key and values as key=value, beginning with ? or & and delimited by &.
        /// </summary>
        /// <param name="firstParam">If true, parameter are began with ?, & otherwise.</param>
        /// <returns>Parameters string.</returns>
        public string GetUrlParams(bool firstParam=true)
        {
            // The result starts with the event name, which is why the event type entry is skipped
            // below. Null values are skipped too, giving for example name?k1=v1&k2=v2.
            StringBuilder urlParams = new StringBuilder(GetEventName());
            if (null != m_Parameters && m_Parameters.Count > 0)
            {
                foreach (KeyValuePair<string, object> param in m_Parameters)
                {
                    if (null != param.Value && param.Key != EventParameterKeys.EventType)
                    {
                        urlParams.AppendFormat("{0}{1}={2}", ((firstParam) ? "?" : "&"), Uri.EscapeDataString(param.Key), Uri.EscapeDataString(param.Value.ToString()));
                        firstParam = false;
                    }
                }
            }

            return urlParams.ToString();
        }

        public string ToStringJSON()
        {
            return Json.Serialize(m_Parameters);
        }

        public string ToDataString()
        {
            string dataString = Json.Serialize(m_Parameters);
            if (m_Flags != (int)EventFlags.None)
            {
                StringBuilder builder = new StringBuilder();
                // With flags 3 the result is <0x3> followed by the JSON.
                builder.Append(string.Format("<0x{0:X}>", m_Flags));
                builder.Append(dataString);
                dataString = builder.ToString();
            }

            return dataString;
        }

        public static string ExtractEventData(string dataString, out int eventFlags)
        {
            eventFlags = (int)EventFlags.None;
            string eventData = dataString;
            if (null != dataString && dataString.StartsWith("<"))
            {
                int labelEnd = dataString.IndexOf(">");
                if (-1 != labelEnd)
                {
                    int dataStart = labelEnd + 1;
                    // For <0x3>{...} this takes 0x3, which base-16 conversion accepts with its
                    // prefix. A label that is not hex throws a FormatException.
                    string flagsLabel = dataString.Substring(1, labelEnd - 1);
                    eventFlags = Convert.ToInt32(flagsLabel, 16); // base16
                    if (dataStart < dataString.Length)
                    {
                        eventData = dataString.Substring(labelEnd + 1);
                    }

                    Logger.Log(LogType.Log, " >>>> eventFlags " + eventFlags + " <<<< " + eventData);
                }
            }

            return eventData;
        }

        public bool HighPriority
        {
            // True when the HighPriority bit is set, whatever other bits are set.
            get { return (0 != (m_Flags & (int)EventFlags.HighPriority)); }
        }

        public bool CacheImmediately
        {
            get { return (0 != (m_Flags & (int)EventFlags.CacheImmediately)); }
        }

        #endregion
    }
}
