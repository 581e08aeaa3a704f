// Stand-in for Visual Studio's designer (Microsoft.Windows.Design.PropertyEditing): only what the design folders call.
using System;
using System.ComponentModel;

namespace Microsoft.Windows.Design.PropertyEditing
{
    /// <summary>
    /// Base of the property window's category editors. The design folders only build the
    /// attribute that attaches one to a type.
    /// </summary>
    public abstract class CategoryEditor
    {
        public static EditorAttribute CreateEditorAttribute(Type categoryEditorType)
        {
            if (categoryEditorType == null)
            {
                throw new ArgumentNullException("categoryEditorType");
            }
            return new EditorAttribute(categoryEditorType, typeof(CategoryEditor));
        }
    }
}
