using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls.Scheduler
{
  /// <summary>
  /// The style parts of a DayView
  /// </summary>
  public class DayViewStyle : DependencyObject
  {
    #region public StyleBlock CellStyle

    /// <summary>
    /// Gets or sets the cell style.
    /// </summary>
    /// <value>The cell style.</value>
    public StyleBlock CellStyle
    {
      // Like every property here, this stores its value in a dependency property so that it can be
      // set from XAML or by binding.
      get { return (StyleBlock)this.GetValue( DayViewStyle.CellStyleProperty ); }
      set { this.SetValue( DayViewStyle.CellStyleProperty, value ); }
    }

    /// <summary>
    /// Identifies the <see cref="CellStyle"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CellStyleProperty = DependencyProperty.Register(
       "CellStyle",
       typeof( StyleBlock ),
       typeof( DayViewStyle ),
       new PropertyMetadata( null ) );

    #endregion

    #region public StyleBlock DayViewAllDayAreaStyle

    /// <summary>
    /// Gets or sets the day view all day area style.
    /// </summary>
    /// <value>The day view all day area style.</value>
    public StyleBlock DayViewAllDayAreaStyle
    {
      // This is a StyleBlock, while the timeslot, work time, feedback and today parts below are
      // StylePart.
      get { return (StyleBlock)this.GetValue( DayViewStyle.DayViewAllDayAreaStyleProperty ); }
      set { this.SetValue( DayViewStyle.DayViewAllDayAreaStyleProperty, value ); }
    }

    /// <summary>
    /// Identifies the <see cref="DayViewAllDayAreaStyle"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty DayViewAllDayAreaStyleProperty = DependencyProperty.Register(
       "DayViewAllDayAreaStyle",
       typeof( StyleBlock ),
       typeof( DayViewStyle ),
       new PropertyMetadata( null ) );

    #endregion

    #region public StyleBlock DayViewHeaderAreaStyle

    /// <summary>
    /// Gets or sets the day view header area style.
    /// </summary>
    /// <value>The day view header area style.</value>
    public StyleBlock DayViewHeaderAreaStyle
    {
      get { return (StyleBlock)this.GetValue( DayViewStyle.DayViewHeaderAreaStyleProperty ); }
      set { this.SetValue( DayViewStyle.DayViewHeaderAreaStyleProperty, value ); }
    }

    /// <summary>
    /// Identifies the <see cref="DayViewHeaderAreaStyle"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty DayViewHeaderAreaStyleProperty = DependencyProperty.Register(
       "DayViewHeaderAreaStyle",
       typeof( StyleBlock ),
       typeof( DayViewStyle ),
       new PropertyMetadata( null ) );

    #endregion

    #region public StylePart TimeslotsPresenterStyle

    /// <summary>
    /// Gets or sets the timeslots presenter style.
    /// </summary>
    /// <value>The timeslots presenter style.</value>
    public StylePart TimeslotsPresenterStyle
    {
      // The style for the TimeslotPresenterPart elements that repeat the time slots of a day.
      get { return (StylePart)this.GetValue( DayViewStyle.TimeslotsPresenterStyleProperty ); }
      set { this.SetValue( DayViewStyle.TimeslotsPresenterStyleProperty, value ); }
    }

    /// <summary>
    /// Identifies the <see cref="TimeslotsPresenterStyle"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty TimeslotsPresenterStyleProperty = DependencyProperty.Register(
       "TimeslotsPresenterStyle",
       typeof( StylePart ),
       typeof( DayViewStyle ),
       new PropertyMetadata( null ) );

    #endregion

    #region public StylePart WorkTimeStyle

    /// <summary>
    /// Gets or sets the work time style.
    /// </summary>
    /// <value>The work time style.</value>
    public StylePart WorkTimeStyle
    {
      get { return (StylePart)this.GetValue( DayViewStyle.WorkTimeStyleProperty ); }
      set { this.SetValue( DayViewStyle.WorkTimeStyleProperty, value ); }
    }

    /// <summary>
    /// Identifies the <see cref="WorkTimeStyle"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty WorkTimeStyleProperty = DependencyProperty.Register(
       "WorkTimeStyle",
       typeof( StylePart ),
       typeof( DayViewStyle ),
       new PropertyMetadata( null ) );

    #endregion

    #region public StylePart FeedbackStyle

    /// <summary>
    /// Gets or sets the appointment feedback style.
    /// </summary>
    /// <value>The appointment feedback style.</value>
    public StylePart FeedbackStyle
    {
      // The style for the feedback shown for an appointment in the day view.
      get { return (StylePart)this.GetValue( DayViewStyle.FeedbackStyleProperty ); }
      set { this.SetValue( DayViewStyle.FeedbackStyleProperty, value ); }
    }

    /// <summary>
    /// Identifies the <see cref="FeedbackStyle"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty FeedbackStyleProperty = DependencyProperty.Register(
       "FeedbackStyle",
       typeof( StylePart ),
       typeof( DayViewStyle ),
       new PropertyMetadata( null ) );

    #endregion

    #region public StylePart TodayStyle

    /// <summary>
    /// Gets or sets the today style.
    /// </summary>
    /// <value>The today style.</value>
    public StylePart TodayStyle
    {
      get { return (StylePart)this.GetValue( DayViewStyle.TodayStyleProperty ); }
      set { this.SetValue( DayViewStyle.TodayStyleProperty, value ); }
    }

    /// <summary>
    /// Identifies the <see cref="TodayStyle"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty TodayStyleProperty = DependencyProperty.Register(
       "TodayStyle",
       typeof( StylePart ),
       typeof( DayViewStyle ),
       new PropertyMetadata( null ) );
    #endregion

    #region DataTemplate HeaderTemplate Property

    /// <summary>
    /// Gets or sets the header template.
    /// </summary>
    /// <value>The header template.</value>
    public DataTemplate HeaderTemplate
    {
      // The template for the day view header.
      get { return (DataTemplate)this.GetValue( DayViewStyle.HeaderTemplateProperty ); }
      set { this.SetValue( DayViewStyle.HeaderTemplateProperty, value ); }
    }

    /// <summary>
    /// Identifies the <see cref="HeaderTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(
       "HeaderTemplate",
       typeof( DataTemplate ),
       typeof( DayViewStyle ),
       new PropertyMetadata( null ) );
    #endregion

    #region ControlTemplate ToolTipControlTemplate Property

    /// <summary>
    /// Gets or sets the ToolTip control template.
    /// </summary>
    /// <value>The ToolTip control template.</value>
    public ControlTemplate ToolTipControlTemplate
    {
      // The ToolTip template is split into a ControlTemplate for the frame and a DataTemplate for
      // the content.
      get { return (ControlTemplate)this.GetValue( DayViewStyle.ToolTipControlTemplateProperty ); }
      set { this.SetValue( DayViewStyle.ToolTipControlTemplateProperty, value ); }
    }

    /// <summary>
    /// Identifies the <see cref="ToolTipControlTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ToolTipControlTemplateProperty = DependencyProperty.Register(
       "ToolTipControlTemplate",
       typeof( ControlTemplate ),
       typeof( DayViewStyle ),
       new PropertyMetadata( null ) );
    #endregion

    #region DataTemplate ToolTipTemplate Property

    /// <summary>
    /// Gets or sets the ToolTip template.
    /// </summary>
    /// <value>The ToolTip template.</value>
    public DataTemplate ToolTipTemplate
    {
      get { return (DataTemplate)this.GetValue( DayViewStyle.ToolTipTemplateProperty ); }
      set { this.SetValue( DayViewStyle.ToolTipTemplateProperty, value ); }
    }

    /// <summary>
    /// Identifies the <see cref="ToolTipTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ToolTipTemplateProperty = DependencyProperty.Register(
       "ToolTipTemplate",
       typeof( DataTemplate ),
       typeof( DayViewStyle ),
       new PropertyMetadata( null ) );
    #endregion

    #region public Brush Foreground

    /// <summary>
    /// Gets or sets the dayview foreground.
    /// </summary>
    /// <value>The dayview foreground.</value>
    public System.Windows.Media.Brush Foreground
    {
      // Unlike the other parts, this one defaults to a black SolidColorBrush rather than null.
      get { return (System.Windows.Media.Brush)this.GetValue( DayViewStyle.ForegroundProperty ); }
      set { this.SetValue( DayViewStyle.ForegroundProperty, value ); }
    }

    /// <summary>
    /// Identifies the <see cref="Foreground"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
       "Foreground",
       typeof( Brush ),
       typeof( DayViewStyle ),
       new PropertyMetadata( new SolidColorBrush( System.Windows.Media.Colors.Black ),
           new PropertyChangedCallback( OnForegroundPropertyChanged ) ) );

    /// <summary>
    /// The change callback does nothing. A foreground change only takes effect where the value is
    /// read again.
    /// </summary>
    private static void OnForegroundPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs args )
    {
    }

    #endregion

    #region DataTemplate AppointmentTemplate Property

    /// <summary>
    /// Gets or sets the appointment template.
    /// </summary>
    /// <value>The appointment template.</value>
    public DataTemplate AppointmentTemplate
    {
      // The template used to render appointments in the day view.
      get { return (DataTemplate)this.GetValue( DayViewStyle.AppointmentTemplateProperty ); }
      set { this.SetValue( DayViewStyle.AppointmentTemplateProperty, value ); }
    }

    /// <summary>
    /// Identifies the <see cref="AppointmentTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty AppointmentTemplateProperty = DependencyProperty.Register(
       "AppointmentTemplate",
       typeof( DataTemplate ),
       typeof( DayViewStyle ),
       new PropertyMetadata( null ) );
    #endregion
  }
}
