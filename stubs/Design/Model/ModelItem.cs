// Stand-in for Visual Studio's designer (Microsoft.Windows.Design.Model): only what the design folders call.
using System;

namespace Microsoft.Windows.Design.Model
{
    /// <summary>
    /// The designer's view of one object in the document. Here it wraps a real control instance,
    /// and every change made through it goes straight to that instance.
    /// </summary>
    public class ModelItem
    {
        #region Fields

        private readonly object _instance;
        private readonly ModelPropertyCollection _properties;

        #endregion

        public ModelItem(object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            _instance = instance;
            _properties = new ModelPropertyCollection(this);
        }

        #region Properties

        public Type ItemType
        {
            get { return _instance.GetType(); }
        }

        public ModelPropertyCollection Properties
        {
            get { return _properties; }
        }

        #endregion

        #region Methods

        public object GetCurrentValue()
        {
            return _instance;
        }

        #endregion
    }
}
