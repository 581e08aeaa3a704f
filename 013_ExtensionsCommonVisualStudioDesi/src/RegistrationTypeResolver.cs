/*
 * Abstract lookup that turns a designer type identifier into the runtime Type used for metadata
 * registration.
 */
using Microsoft.Windows.Design.Metadata;
using System;

namespace Extensions.Common.VisualStudio.Design
{
	public abstract class RegistrationTypeResolver
	{
		public abstract Type GetPlatformType(TypeIdentifier id);
	}
}
