/*
 * Registers design-time metadata for the RibbonBar control family. A derived
 * RegistrationTypeResolver turns each TypeIdentifier from MyPlatformTypes.Ribbon into a runtime
 * Type. The constructor then queues one attribute callback per type on the base
 * AttributeTableBuilder. RibbonBar gets a FeatureAttribute naming RibbonBarInitializer, which
 * fills a newly placed bar with sample content, while its helper and child types are hidden from
 * the toolbox. All registration happens inside the constructor, so the resolver has to be supplied
 * there.
 */
using System;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using RalleLio.Silverlight.Controls;

namespace RibbonBar.Common.VisualStudio.Design
{
    /// <summary>
    /// Maps a TypeIdentifier to the concrete Type that attributes are attached to; the builder
    /// calls it once per registered identifier and passes the result straight to AddCallback.
    /// </summary>
    public abstract class RegistrationTypeResolver
    {
        public abstract Type GetPlatformType(TypeIdentifier id);

    }


    public class BelveVikAttributeTableBuilder : AttributeTableBuilder
    {
        private RegistrationTypeResolver _registrationTypeResolver;

        public BelveVikAttributeTableBuilder(RegistrationTypeResolver registrationTypeResolver)
            : base()
        {
            // Assigned before AddTabControlAttributes runs, because that method reads this field
            // for every lookup; a null resolver makes the first GetPlatformType call throw.
            _registrationTypeResolver = registrationTypeResolver;
            AddTabControlAttributes();
        }
        private void AddTabControlAttributes()
        {
            Type rb = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.RIBBONBARId);
            // Only the bar itself gets the initializer, so dropping a RibbonBar from the toolbox
            // goes through RibbonBarInitializer.InitializeDefaults.
            AddTypeAttributes(rb, new FeatureAttribute(typeof(RibbonBarInitializer)));

            Type rti = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.RIBBONTABITEMId);
            // Parts that live inside a bar are hidden from the toolbox with
            // ToolboxBrowsableAttribute(false), leaving the bar as the entry users drag in; the
            // same pattern repeats for each type below.
            AddTypeAttributes(rti, new ToolboxBrowsableAttribute(false));


            Type rgr = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.RIBBONGROUPId);
            AddTypeAttributes(rgr, new ToolboxBrowsableAttribute(false));

            Type st = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.SCREENTIPSId);
            AddTypeAttributes(st, new ToolboxBrowsableAttribute(false));

            Type rtlp = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.RIBBONTABSLAYOUTPANELId);
            AddTypeAttributes(rtlp, new ToolboxBrowsableAttribute(false));


            Type kt = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.KEYTIPId);
            AddTypeAttributes(kt, new ToolboxBrowsableAttribute(false));

            Type rg = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.RIBBONGALLERYId);
            AddTypeAttributes(rg, new ToolboxBrowsableAttribute(false));

            Type rgi = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.RIBBONGALLERYITEMId);
            AddTypeAttributes(rgi, new ToolboxBrowsableAttribute(false));

            Type rgrp = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.RIBBONGROUPId);
            AddTypeAttributes(rgrp, new ToolboxBrowsableAttribute(false));

            Type ctg = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.CONTEXTUALTABGROUPId);
            AddTypeAttributes(ctg, new ToolboxBrowsableAttribute(false));

            Type rtb = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.RIBBONTITLEBARId);
            AddTypeAttributes(rtb, new ToolboxBrowsableAttribute(false));

            Type rbg = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.RIBBONBUTTONGROUPId);
            AddTypeAttributes(rbg, new ToolboxBrowsableAttribute(false));


            Type qat = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.QATId);
            AddTypeAttributes(qat, new ToolboxBrowsableAttribute(false));

            Type rctgc = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.RIBBONCONTEXTUALGROUPSCONTAINERId);
            AddTypeAttributes(rctgc, new ToolboxBrowsableAttribute(false));

            Type ktService = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.RIBBONKEYTIPSERVICEId);
            AddTypeAttributes(ktService, new ToolboxBrowsableAttribute(false));

            Type bkmenu = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Ribbon.RIBBONBACKSTAGEMENUID);
            AddTypeAttributes(bkmenu, new ToolboxBrowsableAttribute(false));


        }




        private void AddTypeAttributes(Type type, params Attribute[] attribs)
        {
            // AddCallback stores the delegate rather than applying the attributes now; the
            // captured attribs array reaches the builder when the table asks for this type's
            // metadata.
            base.AddCallback(type,
               delegate(AttributeCallbackBuilder builder)
               {
                   builder.AddCustomAttributes(attribs);
               });
        }

        private void AddCategoryEditor(Type type, Type editorType)
        {
            base.AddCallback(type,
              delegate(AttributeCallbackBuilder builder)
              {
                  // CreateEditorAttribute wraps editorType in an attribute that registers it as a
                  // category editor for the given type.
                  builder.AddCustomAttributes(new Attribute[] { CategoryEditor.CreateEditorAttribute(editorType) });
              });
        }

        private void AddMemberAttributes(Type type, string memberName, params Attribute[] attribs)
        {
            base.AddCallback(type,
                delegate(AttributeCallbackBuilder builder)
                {
                    // memberName is a plain string, so a wrong or renamed member is not caught by
                    // the compiler.
                    builder.AddCustomAttributes(memberName, attribs);
                });
        }


    }
}
