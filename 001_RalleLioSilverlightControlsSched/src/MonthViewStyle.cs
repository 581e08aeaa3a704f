/*
 * Holds the templates, style objects and brushes that a month display reads, as dependency
 * properties with CLR wrappers, so each one can be set from XAML, a style or a binding. The class
 * only stores these values and does not apply them. Every template and style slot starts as null.
 * The two brush slots start with a black brush, so a reader can use them even when nothing has
 * been set.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    public class MonthViewStyle : DependencyObject
    {
        /// <summary>
        /// Every template and style property registered here defaults to null, so a consumer must
        /// treat an unset value as absent; this class supplies no fallback.
        /// </summary>
        public static readonly DependencyProperty ToolTipControlTemplateProperty =
			DependencyProperty.Register("ToolTipControlTemplate", typeof(ControlTemplate), typeof(MonthViewStyle), new PropertyMetadata(null));

        /// <summary>
        /// This ControlTemplate replaces the tooltip control's whole visual tree, whereas
        /// ToolTipTemplate below is a DataTemplate for the content shown inside that tree.
        /// </summary>
        public ControlTemplate ToolTipControlTemplate
        {
            get { return (ControlTemplate)GetValue(ToolTipControlTemplateProperty); }
            set { SetValue(ToolTipControlTemplateProperty, value); }
        }

        public static readonly DependencyProperty ToolTipTemplateProperty =
			DependencyProperty.Register("ToolTipTemplate", typeof(DataTemplate), typeof(MonthViewStyle), new PropertyMetadata(null));

        public DataTemplate ToolTipTemplate
        {
            get { return (DataTemplate)GetValue(ToolTipTemplateProperty); }
            set { SetValue(ToolTipTemplateProperty, value); }
        }

        /// <summary>
        /// This property is typed as StylePart, unlike CellStyle and MonthViewHeaderAreaStyle,
        /// which take a StyleBlock, so the two kinds of object cannot be swapped when assigned in
        /// XAML.
        /// </summary>
        public static readonly DependencyProperty FeedbackStyleProperty =
			DependencyProperty.Register("FeedbackStyle", typeof(StylePart), typeof(MonthViewStyle), new PropertyMetadata(null));

        public StylePart FeedbackStyle
        {
            get { return (StylePart)GetValue(FeedbackStyleProperty); }
            set { SetValue(FeedbackStyleProperty, value); }
        }

        public static readonly DependencyProperty CellStyleProperty =
			DependencyProperty.Register("CellStyle", typeof(StyleBlock), typeof(MonthViewStyle), new PropertyMetadata(null));

        public StyleBlock CellStyle
        {
            get { return (StyleBlock)GetValue(CellStyleProperty); }
            set { SetValue(CellStyleProperty, value); }
        }

        public static readonly DependencyProperty MonthViewHeaderAreaStyleProperty =
			DependencyProperty.Register("MonthViewHeaderAreaStyle", typeof(StyleBlock), typeof(MonthViewStyle), new PropertyMetadata(null));

        public StyleBlock MonthViewHeaderAreaStyle
        {
            get { return (StyleBlock)GetValue(MonthViewHeaderAreaStyleProperty); }
            set { SetValue(MonthViewHeaderAreaStyleProperty, value); }
        }

        public static readonly DependencyProperty TodayStyleProperty =
			DependencyProperty.Register("TodayStyle", typeof(StylePart), typeof(MonthViewStyle), new PropertyMetadata(null));

        public StylePart TodayStyle
        {
            get { return (StylePart)GetValue(TodayStyleProperty); }
            set { SetValue(TodayStyleProperty, value); }
        }

        public static readonly DependencyProperty HeaderTemplateProperty =
			DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(MonthViewStyle), new PropertyMetadata(null));

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public static readonly DependencyProperty CellHeaderTemplateProperty =
			DependencyProperty.Register("CellHeaderTemplate", typeof(DataTemplate), typeof(MonthViewStyle), new PropertyMetadata(null));

        public DataTemplate CellHeaderTemplate
        {
            get { return (DataTemplate)GetValue(CellHeaderTemplateProperty); }
            set { SetValue(CellHeaderTemplateProperty, value); }
        }

        public static readonly DependencyProperty AppointmentTemplateProperty =
			DependencyProperty.Register("AppointmentTemplate", typeof(DataTemplate), typeof(MonthViewStyle), new PropertyMetadata(null));

        public DataTemplate AppointmentTemplate
        {
            get { return (DataTemplate)GetValue(AppointmentTemplateProperty); }
            set { SetValue(AppointmentTemplateProperty, value); }
        }

        /// <summary>
        /// This is a separate slot from CellHeaderTemplate. Both default to null, and nothing here
        /// falls back from one to the other.
        /// </summary>
        public static readonly DependencyProperty OtherMonthCellHeaderTemplateProperty =
			DependencyProperty.Register("OtherMonthCellHeaderTemplate", typeof(DataTemplate), typeof(MonthViewStyle), new PropertyMetadata(null));

        public DataTemplate OtherMonthCellHeaderTemplate
        {
            get { return (DataTemplate)GetValue(OtherMonthCellHeaderTemplateProperty); }
            set { SetValue(OtherMonthCellHeaderTemplateProperty, value); }
        }

        /// <summary>
        /// The default SolidColorBrush is created once in the metadata, so every MonthViewStyle
        /// that never sets Foreground shares that same brush instance. Each change of value is
        /// routed to OnForegroundPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty =
             DependencyProperty.Register("Foreground", typeof(Brush), typeof(MonthViewStyle), new PropertyMetadata(new SolidColorBrush(Colors.Black), new PropertyChangedCallback(OnForegroundPropertyChanged)));

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        /// <summary>
        /// This property also defaults to one shared black brush. The null second argument means no
        /// change callback is registered for it.
        /// </summary>
        public static readonly DependencyProperty OtherMonthCellBackgroundProperty =
			DependencyProperty.Register("OtherMonthCellBackground", typeof(Brush), typeof(MonthViewStyle), new PropertyMetadata(new SolidColorBrush(Colors.Black), null));

        public Brush OtherMonthCellBackground
        {
            get { return (Brush)GetValue(OtherMonthCellBackgroundProperty); }
            set { SetValue(OtherMonthCellBackgroundProperty, value); }
        }

        private static void OnForegroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
        }
    }
}
