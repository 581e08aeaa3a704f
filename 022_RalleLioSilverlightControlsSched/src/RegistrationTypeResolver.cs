/*
 * Abstract lookup that turns a designer TypeIdentifier into the runtime Type to register.
 */
using System;
using Microsoft.Windows.Design.Metadata;

namespace RalleLio.Silverlight.Controls.Scheduler.Common.VisualStudio.Design
{
    public abstract class RegistrationTypeResolver
    {
        public abstract Type GetPlatformType(TypeIdentifier id);

    }
}
