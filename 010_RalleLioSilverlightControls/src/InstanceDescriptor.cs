/*
 * Holds a reflected member and its argument list, checks in the constructor that the member can be
 * called without an instance, and later calls it through Invoke. Invoke first resolves any
 * argument that is itself an InstanceDescriptor, so descriptors can nest to describe a chain of
 * calls. The arguments are copied into a new array at construction, so later changes to the
 * caller's collection do not reach this object. IsComplete is only stored and returned.
 */
namespace RalleLio.Silverlight.Controls
{
    using System;
    using System.Collections;
    using System.Reflection;

    /// <summary>
    /// Provides the information necessary to create an instance of an object.
    /// </summary>
    public sealed class InstanceDescriptor
    {
        private ICollection arguments;
        private bool isComplete;
        private MemberInfo member;

        public InstanceDescriptor(MemberInfo member, ICollection arguments) : this(member, arguments, true)
        {
        }

        public InstanceDescriptor(MemberInfo member, ICollection arguments, bool isComplete)
        {
            this.member = member;
            this.isComplete = isComplete;
            // A null collection becomes an empty array, so the count checks below and Invoke both
            // treat it as zero arguments.
            if (arguments == null)
            {
                this.arguments = new object[0];
            }
            else
            {
                object[] array = new object[arguments.Count];
                arguments.CopyTo(array, 0);
                this.arguments = array;
            }
            // Fields must be static and take no arguments; constructors must not be the static
            // type initializer; static methods need one argument per parameter. Any other member
            // kind passes without checks.
            if (member is FieldInfo)
            {
                FieldInfo info = (FieldInfo)member;
                if (!info.IsStatic)
                {
                    throw new ArgumentException();
                }
                if (this.arguments.Count != 0)
                {
                    throw new ArgumentException();
                }
            }
            else if (member is ConstructorInfo)
            {
                ConstructorInfo info2 = (ConstructorInfo)member;
                if (info2.IsStatic)
                {
                    throw new ArgumentException();
                }
                if (this.arguments.Count != info2.GetParameters().Length)
                {
                    throw new ArgumentException();
                }
            }
            else if (member is MethodInfo)
            {
                MethodInfo info3 = (MethodInfo)member;
                if (!info3.IsStatic)
                {
                    throw new ArgumentException();
                }
                if (this.arguments.Count != info3.GetParameters().Length)
                {
                    throw new ArgumentException();
                }
            }
            else if (member is PropertyInfo)
            {
                PropertyInfo info4 = (PropertyInfo)member;
                if (!info4.CanRead)
                {
                    throw new ArgumentException();
                }
                // GetGetMethod returns only a public getter, so a property whose getter is not
                // public yields null here and passes this check.
                MethodInfo getMethod = info4.GetGetMethod();
                if ((getMethod != null) && !getMethod.IsStatic)
                {
                    throw new ArgumentException();
                }
            }
        }

        public object Invoke()
        {
            // Nested descriptors are resolved in a fresh array so the stored arguments keep their
            // descriptors. For example, a constructor argument describing a static field becomes
            // that field's value before the constructor runs.
            object[] parameters = new object[arguments.Count];
            arguments.CopyTo(parameters, 0);
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i] is InstanceDescriptor)
                {
                    parameters[i] = ((InstanceDescriptor)parameters[i]).Invoke();
                }
            }
            if (member is ConstructorInfo)
            {
                return ((ConstructorInfo)member).Invoke(parameters);
            }
            if (member is MethodInfo)
            {
                // The target is null because the constructor only accepts static methods.
                return ((MethodInfo)member).Invoke(null, parameters);
            }
            if (member is PropertyInfo)
            {
                // The arguments are passed as index values of the property.
                return ((PropertyInfo)member).GetValue(null, parameters);
            }
            if (member is FieldInfo)
            {
                return ((FieldInfo)member).GetValue(null);
            }
            // Member kinds with no branch above, and a null member, produce null.
            return null;
        }

        public ICollection Arguments
        {
            get
            {
                return this.arguments;
            }
        }

        public bool IsComplete
        {
            get
            {
                return this.isComplete;
            }
        }

        public MemberInfo MemberInfo
        {
            get
            {
                return this.member;
            }
        }
    }
}
