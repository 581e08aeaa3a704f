using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.Examples.TreeView;
using RalleLio.Silverlight.Utilities;

namespace IntegratedDemo
{
    /// <summary>
    /// Represents the fax device.
    /// </summary>
    [ContentProperty("SpecificDevices")]
    public class Fax : Device
      {
          /// <summary>
          /// Initializes a new instance of the class.
          /// </summary>
          public Fax()
          {
              
          }
         /// <summary>
         /// Gets the fax device icon.
         /// </summary>
          public static Image Icon
          {
              // The icon belongs to the type, not the instance, so it does not depend on Name or
              // any other instance data.
              get { return ResourcesManager.GetImage("Default_Fax.png"); }
          }

          /// <summary>
          /// Gets or sets the name.
          /// </summary>
          /// <value>The name.</value>
          public string Name
          {
              get;
              set;
          }
      }
  
}
