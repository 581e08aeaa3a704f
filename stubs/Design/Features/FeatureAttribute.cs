// Stand-in for Visual Studio's designer (Microsoft.Windows.Design.Features): only what the design folders call.
using System;

namespace Microsoft.Windows.Design.Features
{
    /// <summary>
    /// Attaches a feature provider (in this project always a DefaultInitializer) to a control type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class FeatureAttribute : Attribute
    {
        private readonly Type _featureProviderType;

        public FeatureAttribute(Type featureProviderType)
        {
            if (featureProviderType == null)
            {
                throw new ArgumentNullException("featureProviderType");
            }
            _featureProviderType = featureProviderType;
        }

        public Type FeatureProviderType
        {
            get { return _featureProviderType; }
        }
    }
}
