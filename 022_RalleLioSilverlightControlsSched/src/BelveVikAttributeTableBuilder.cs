/*
 * Builds the designer metadata table for the scheduler controls. The constructor takes a
 * RegistrationTypeResolver, which turns each TypeIdentifier from MyPlatformTypes.Scheduler into a
 * runtime Type, and then registers attributes for those types at once. The scheduler itself gets a
 * FeatureAttribute naming SchedulerControlInitializer, so the designer applies that initializer's
 * defaults when a scheduler is created. Nineteen internal parts and dialogs get
 * ToolboxBrowsableAttribute.No, so they do not show in the toolbox. Every registration goes
 * through the private helpers, which wrap the attributes in callbacks added with
 * AttributeTableBuilder.AddCallback rather than adding them directly.
 */
using System;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.PropertyEditing;

namespace RalleLio.Silverlight.Controls.Scheduler.Common.VisualStudio.Design
{
    public class BelveVikAttributeTableBuilder : AttributeTableBuilder
    {
        /// <summary>
        /// Set once in the constructor and read by AddMenuControlAttributes. It is not
        /// null-checked, so a null resolver fails there with a NullReferenceException during
        /// construction.
        /// </summary>
        private RegistrationTypeResolver _registrationTypeResolver;
        /// <summary>
        /// The caller supplies the resolver; this class only asks it for types and never replaces
        /// it.
        /// </summary>
        public BelveVikAttributeTableBuilder(RegistrationTypeResolver registrationTypeResolver)
        {
            _registrationTypeResolver = registrationTypeResolver;
            // Runs inside the constructor, so all callbacks are registered before any caller can
            // create a table from this builder.
            AddMenuControlAttributes();
           
        }
       
        private void AddMenuControlAttributes()
        {
            // Only the scheduler itself gets a feature attribute; each lookup below hides its type
            // from the toolbox instead.
            Type tip = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.SchedulerTypeID);
            AddTypeAttributes(tip, new FeatureAttribute(typeof(SchedulerControlInitializer)));
           
            
            Type tipRecurrenceDialog = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.RecurrenceDialogTypeID);
            AddTypeAttributes(tipRecurrenceDialog, ToolboxBrowsableAttribute.No);
            
            Type tipAppointmentDialog = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.AppointmentDialogTypeID);
            AddTypeAttributes(tipAppointmentDialog, ToolboxBrowsableAttribute.No);
             
            Type tipView = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.SchedulerViewElementTypeID);
            AddTypeAttributes(tipView, ToolboxBrowsableAttribute.No);
            
            Type tipDayPattern = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.DayPatternTypeID);
            AddTypeAttributes(tipDayPattern, ToolboxBrowsableAttribute.No);
            
            Type tipWeekPattern = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.WeekPatternTypeID);
            AddTypeAttributes(tipWeekPattern, ToolboxBrowsableAttribute.No);
            
            Type tipMonthPattern = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.MonthPatternTypeID);
            AddTypeAttributes(tipMonthPattern, ToolboxBrowsableAttribute.No);
           
            Type tipYearPattern = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.YearPatternTypeID);
            AddTypeAttributes(tipYearPattern, ToolboxBrowsableAttribute.No);
          
            Type tipNavigationElement = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.NavigationElementTypeID);
            AddTypeAttributes(tipNavigationElement, ToolboxBrowsableAttribute.No);
           
            Type tipResourceNavigation = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.ResourceNavigationTypeID);
            AddTypeAttributes(tipResourceNavigation, ToolboxBrowsableAttribute.No);
           
            Type tipResourceNavigationItem = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.ResourceNavigationItemTypeID);
            AddTypeAttributes(tipResourceNavigationItem, ToolboxBrowsableAttribute.No);
            
            Type tipHeaderPart = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.HeaderPartTypeID);
            AddTypeAttributes(tipHeaderPart, ToolboxBrowsableAttribute.No);
            
            Type tipMonthViewHeader = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.MonthViewHeaderTypeID);
            AddTypeAttributes(tipMonthViewHeader, ToolboxBrowsableAttribute.No);
            
            Type tipDayViewHeader = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.DayViewHeaderTypeID);
            AddTypeAttributes(tipDayViewHeader, ToolboxBrowsableAttribute.No);
             
            Type tipMonthViewCellElement = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.MonthViewCellElementTypeID);
            AddTypeAttributes(tipMonthViewCellElement, ToolboxBrowsableAttribute.No);
            
            Type tipAppointmentItem = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.AppointmentItemTypeID);
            AddTypeAttributes(tipAppointmentItem, ToolboxBrowsableAttribute.No);
            
            Type tipOccurenceAppointmentDialog = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.OccurenceAppointmentDialogTypeID);
            AddTypeAttributes(tipOccurenceAppointmentDialog, ToolboxBrowsableAttribute.No);
            
            Type tipNavigationDialog = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.NavigationDialogTypeID);
            AddTypeAttributes(tipNavigationDialog, ToolboxBrowsableAttribute.No);
            
            Type tipTimeslotsPresenter = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.TimeslotsPresenterTypeID);
            AddTypeAttributes(tipTimeslotsPresenter, ToolboxBrowsableAttribute.No);
            
            Type tipTimeslotPresenterPart = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Scheduler.TimeslotPresenterPartTypeID);
            AddTypeAttributes(tipTimeslotPresenterPart, ToolboxBrowsableAttribute.No);
        }
       
        #region Helper methods for adding attributes to types
        /// <summary>
        /// The lambda captures the params array, so the same attribute instances are added whenever
        /// the callback runs. For example, a single ToolboxBrowsableAttribute.No becomes a
        /// one-element array.
        /// </summary>
        private void AddTypeAttributes(Type type, params Attribute[] attribs)
        {
            base.AddCallback(type, builder => builder.AddCustomAttributes(attribs));
        }
        /// <summary>
        /// Wraps editorType in an attribute built by CategoryEditor.CreateEditorAttribute and
        /// attaches it to the type itself, through the same callback route as AddTypeAttributes.
        /// </summary>
        private void AddCategoryEditor(Type type, Type editorType)
        {
            base.AddCallback(type, builder => builder.AddCustomAttributes(new Attribute[]{
            CategoryEditor.CreateEditorAttribute(editorType)
             }));
        }
       
        /// <summary>
        /// Attaches attributes to the member named memberName on the type rather than to the type.
        /// The name is a plain string, so the compiler does not catch a misspelling.
        /// </summary>
        private void AddMemberAttributes(Type type, string memberName, params Attribute[] attribs)
        {
            base.AddCallback(type, builder => builder.AddCustomAttributes(memberName, attribs));
        }
        #endregion
    }
}
