/*
 * Abstract lookup that turns a designer type identifier into the runtime Type used when
 * registering attributes.
 */
using System;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Policy;

namespace BannerRotator.Common.VisualStudio.Design
{
    public abstract class RegistrationTypeResolver
    {  
        public abstract Type GetPlatformType(TypeIdentifier id);
    }
}
