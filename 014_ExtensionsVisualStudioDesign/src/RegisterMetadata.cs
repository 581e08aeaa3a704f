/*
 * Supplies the design-time attribute table. Each read of the AttributeTable property builds a
 * BelveVikAttributeTableBuilder around a new SilverlightTypeResolver and returns the table it
 * creates. The resolver turns a type identifier's full name into one of six calendar and
 * date-picker control types.
 */
using System;
using Microsoft.Windows.Design.Metadata;
using Extensions.Common.VisualStudio.Design;

namespace Extensions.VisualStudio.Design
{
    class SilverlightTypeResolver : RegistrationTypeResolver
    {
        public override Type GetPlatformType(TypeIdentifier id)
        {
            // Matching is by exact, case-sensitive full name, so the identifier's name must equal
            // a case label exactly.
            switch (id.Name)
            {
                case "RalleLio.Silverlight.Controls.Calendar":
                    return typeof(RalleLio.Silverlight.Controls.Calendar);
                case "RalleLio.Silverlight.Controls.CalendarButton":
                    return typeof(RalleLio.Silverlight.Controls.CalendarButton);
                case "RalleLio.Silverlight.Controls.CalendarDayButton":
                    return typeof(RalleLio.Silverlight.Controls.CalendarDayButton);
                case "RalleLio.Silverlight.Controls.CalendarItem":
                    return typeof(RalleLio.Silverlight.Controls.CalendarItem);
                case "RalleLio.Silverlight.Controls.DateTimePicker":
                    return typeof(RalleLio.Silverlight.Controls.DateTimePicker);
                case "RalleLio.Silverlight.Controls.DatePickerTextBox":
                    return typeof(RalleLio.Silverlight.Controls.DatePickerTextBox);
                // Any other name, a null Name included, ends in an exception rather than a null
                // return.
                default:
                    throw new ArgumentOutOfRangeException("id.Name", id.Name, "Value not programmed");
            }
        }  
    }

    class RegisterMetadata : IProvideAttributeTable
    {
        AttributeTable IProvideAttributeTable.AttributeTable
        {
            get
            {
                // Nothing is cached: every read of the property creates a new resolver, builder
                // and table.
                BelveVikAttributeTableBuilder builder = 
                    new BelveVikAttributeTableBuilder(new SilverlightTypeResolver());
                return builder.CreateTable();
            }
        }
    }
}
