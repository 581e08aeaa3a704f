/*
 * Abstract lookup that maps a designer TypeIdentifier to a concrete platform Type.
 */
using System;
using Microsoft.Windows.Design.Metadata;

namespace TabControl.Common.VisualStudio.Design
{
    public abstract class RegistrationTypeResolver
    {
        public abstract Type GetPlatformType(TypeIdentifier id);
    }
}
