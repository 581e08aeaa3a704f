// Stand-in for Visual Studio's designer (Microsoft.Windows.Design.Model): only what the design folders call.

namespace Microsoft.Windows.Design.Model
{
    /// <summary>
    /// Sets the values a control gets when it is first dropped on the design surface. Attached to
    /// a control type through a FeatureAttribute; the host runs it on a new instance.
    /// </summary>
    public abstract class DefaultInitializer
    {
        /// <summary>
        /// The base sets nothing; the design folders' overrides call it first.
        /// </summary>
        public virtual void InitializeDefaults(ModelItem item)
        {
        }
    }
}
