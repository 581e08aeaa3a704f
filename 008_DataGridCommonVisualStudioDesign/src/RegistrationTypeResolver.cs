/*
 * Abstract mapping from a TypeIdentifier to the runtime Type that receives attributes.
 */
using Microsoft.Windows.Design.Metadata;
using System;

namespace DataGrid.Common.VisualStudio.Design
{
    public abstract class RegistrationTypeResolver
    {
        public abstract Type GetPlatformType(TypeIdentifier id);
    }
}
