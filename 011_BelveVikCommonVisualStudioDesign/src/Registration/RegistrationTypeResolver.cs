using System;
using Microsoft.Windows.Design.Metadata;

namespace BelveVik.Common.VisualStudio.Design.Registration
{
    /// <summary>
    /// Maps a platform-neutral TypeIdentifier to the concrete Type. Every registration in the table
    /// builder goes through this.
    /// </summary>
    public abstract class RegistrationTypeResolver
    {
        /// <summary>
        /// Returns an instance of <see cref="System.Type"/> that with the corresponding <see cref="TypeIdentifier"/>
        /// </summary>
        /// <param name="id">The identifier of the type to find.</param>
        /// <returns>An instance of <see cref="System.Type"/>.</returns>
        public abstract System.Type GetPlatformType(TypeIdentifier id);
    }
}
