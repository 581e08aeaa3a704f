/*
 * An abstract lookup that turns a TypeIdentifier into the Type the attribute table builder
 * registers.
 */
using System;
using Microsoft.Windows.Design.Metadata;

namespace BelveVik.Common.VisualStudio.Design.Registration
{
    public abstract class RegistrationTypeResolver
    {
        public abstract Type GetPlatformType(TypeIdentifier id);
    }
}
