/*
 * Declares the identifiers the design-time code uses to name platform types and properties without
 * referencing those types directly. Control identifies the XAML Control type by XML namespace plus
 * local name and defines identifiers for two of its properties. Ribbon identifies each ribbon
 * control by its full CLR name. BelveVikAttributeTableBuilder passes the Ribbon identifiers to a
 * RegistrationTypeResolver to obtain the Types it decorates.
 */
using Microsoft.Windows.Design.Metadata;


namespace RibbonBar.Common.VisualStudio.Design
{
    public class MyPlatformTypes
    {
      

        public class Control
        {
            /// <summary>
            /// Two-argument form: the presentation XAML namespace plus the local name, rather than
            /// a namespace-qualified CLR name.
            /// </summary>
            public static readonly TypeIdentifier TypeId = new TypeIdentifier(
              "http://schemas.microsoft.com/winfx/2006/xaml/presentation",
              "Control");

       

            /// <summary>
            /// Bound to Control's TypeId, so it names the BorderBrush property as declared on
            /// Control.
            /// </summary>
            public static readonly PropertyIdentifier BorderBrushProperty = new PropertyIdentifier(TypeId, "BorderBrush");
            public static readonly PropertyIdentifier BorderThicknessProperty = new PropertyIdentifier(TypeId, "BorderThickness");
            
           
           

        }

        /// <summary>
        /// Deriving from Control only makes Control's static members reachable through Ribbon as
        /// well (Ribbon.TypeId is Control.TypeId); it does not tie the identifiers below to
        /// Control.
        /// </summary>
        public class Ribbon : Control
        {
            /// <summary>
            /// Single-argument form: the full CLR name, which must match the control class exactly;
            /// the same strings appear in Constants.
            /// </summary>
            public static readonly TypeIdentifier RIBBONBARId = new TypeIdentifier(
            "RalleLio.Silverlight.Controls.RibbonBar");

             public static readonly TypeIdentifier RIBBONGROUPId = new TypeIdentifier(
            "RalleLio.Silverlight.Controls.RibbonGroup");

            public static readonly TypeIdentifier RIBBONBUTTONGROUPId = new TypeIdentifier(
           "RalleLio.Silverlight.Controls.RibbonButtonGroup");

            public static readonly TypeIdentifier RIBBONGALLERYId = new TypeIdentifier(
           "RalleLio.Silverlight.Controls.RibbonGallery");

            public static readonly TypeIdentifier SCREENTIPSId = new TypeIdentifier(
           "RalleLio.Silverlight.Controls.ScreenTip");

            public static readonly TypeIdentifier QATId = new TypeIdentifier(
           "RalleLio.Silverlight.Controls.QuickAccessToolbar");

            public static readonly TypeIdentifier RIBBONGALLERYGROUPId = new TypeIdentifier(
          "RalleLio.Silverlight.Controls.RibbonGalleryGroup");

            public static readonly TypeIdentifier RIBBONGALLERYITEMId = new TypeIdentifier(
         "RalleLio.Silverlight.Controls.RibbonGalleryItem");


            public static readonly TypeIdentifier KEYTIPId = new TypeIdentifier(
         "RalleLio.Silverlight.Controls.KeyTip");

            public static readonly TypeIdentifier RIBBONCONTEXTUALGROUPSCONTAINERId = new TypeIdentifier(
         "RalleLio.Silverlight.Controls.RibbonContextualGroupsContainer");

            public static readonly TypeIdentifier CONTEXTUALTABGROUPId = new TypeIdentifier(
        "RalleLio.Silverlight.Controls.RibbonContextualTabGroup");

            

            public static readonly TypeIdentifier RIBBONTABITEMId = new TypeIdentifier(
        "RalleLio.Silverlight.Controls.RibbonTabItem");

            public static readonly TypeIdentifier RIBBONTABSLAYOUTPANELId = new TypeIdentifier(
        "RalleLio.Silverlight.Controls.RibbonTabsLayoutPanel");

            public static readonly TypeIdentifier RIBBONTITLEBARId = new TypeIdentifier(
        "RalleLio.Silverlight.Controls.RibbonTitleBar");

            public static readonly TypeIdentifier RIBBONKEYTIPSERVICEId = new TypeIdentifier(
"RalleLio.Silverlight.Controls.KeyTipService");

            public static readonly TypeIdentifier RIBBONBACKSTAGEMENUID = new TypeIdentifier(
"RalleLio.Silverlight.Controls.BackstageApplicationMenu");
        }


    }
}
