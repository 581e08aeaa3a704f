namespace Menu.Common.VisualStudio.Design
{
    using Microsoft.Windows.Design.Metadata;
    using System;

    /// <summary>
    /// The RegistrationTypeResolver is an abstraction that provides a way for resolving the assembly qualified name type within a specific registration context.
    /// </summary>
    public abstract class RegistrationTypeResolver
    {
        /// <summary>
        /// Maps a type identifier to the concrete Type that attributes are registered against.
        /// </summary>
        public abstract Type GetPlatformType(TypeIdentifier id);
    }
}
