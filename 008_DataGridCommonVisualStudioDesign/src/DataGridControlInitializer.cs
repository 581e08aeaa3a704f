/*
 * Default initializers that the attribute table builder attaches through FeatureAttribute. They
 * give a newly placed control a starting size. The grid and groups header get 200 by 200, and the
 * pivot design gets 250 by 250.
 */
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Metadata;

namespace DataGrid.Common.VisualStudio.Design
{
    class DataGridControlInitializer : DefaultInitializer
    {
        #region Ctors

        public DataGridControlInitializer()
        {
            
        }
        #endregion

        #region Methods
        public override void InitializeDefaults(ModelItem item)
        {
            // Runs the base defaults first, so the Width and Height set below are applied after
            // them.
            base.InitializeDefaults(item);

            // The size is passed as the string "200" rather than a number, leaving conversion to
            // the property's type to the model.
            item.Properties[MyPlatformTypes.Control.WidthProperty].SetValue(@"200");
            item.Properties[MyPlatformTypes.Control.HeightProperty].SetValue(@"200");
        }
        #endregion
    }

    class DataGridPivotDesignControlInitializer : DefaultInitializer
    {
        #region Ctors

        public DataGridPivotDesignControlInitializer()
        {

        }
        #endregion

        #region Methods
        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);

            item.Properties[MyPlatformTypes.Control.WidthProperty].SetValue(@"250");
            item.Properties[MyPlatformTypes.Control.HeightProperty].SetValue(@"250");
        }
        #endregion
    }
}
