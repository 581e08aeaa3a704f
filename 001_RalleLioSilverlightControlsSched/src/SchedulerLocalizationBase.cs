using System.Collections.Generic;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents a base class for all scheduler localization providers
    /// </summary>
    public abstract class SchedulerLocalizationBase
    {
        /// <summary>
        /// Protected constructor for internal use only
        /// </summary>
        protected SchedulerLocalizationBase()
        {
            
        } // SchedulerLocalizationBase

        /// <summary>
        /// Keys are enum values, so a key is never null. The storage is shared with subclasses,
        /// which implement GetString.
        /// </summary>
        protected Dictionary<SchedulerLocalizationNames, string> stringsDictionary = new Dictionary<SchedulerLocalizationNames, string>();

        /// <summary>
        /// Gets a localized string
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public abstract string GetString(SchedulerLocalizationNames name);

        /// <summary>
        /// Sets a new value for a string
        /// </summary>
        /// <param name="localizationName"></param>
        /// <param name="value"></param>
        public virtual void SetString(SchedulerLocalizationNames localizationName, string value)
        {
            // Adds a new name or replaces an existing value, so each name holds at most one
            // string; null values are stored as well.
            if (!this.stringsDictionary.ContainsKey(localizationName))
            {
                this.stringsDictionary.Add(localizationName, value);
                return;
            }
            this.stringsDictionary.Remove(localizationName);
            this.stringsDictionary.Add(localizationName, value);
        } // SetString
    }
}
