using System.Windows;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls.Scheduler
{
	/// <summary>
	/// Defines properties used for style description.
	/// </summary>
	public class StylePart : DependencyObject
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StylePart"/> class.
		/// </summary>
		public StylePart()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="StylePart"/> class.
		/// </summary>
		/// <param name="backgroundBrush">A brush used as a background color.</param>
		/// <param name="borderBrush">A brush used as border color.</param>
		/// <param name="borderThickness">A <see cref="Thickness"/> of the item's border.</param>
		public StylePart(Brush backgroundBrush, Brush borderBrush, Thickness borderThickness)
		{
			// These are local values, and they take precedence over the metadata defaults below.
			this.Background = backgroundBrush;
			this.BorderBrush = borderBrush;
			this.BorderThickness = borderThickness;
		}
		#region BorderThickness

		/// <summary>
		/// Identifies the <see cref="BorderThickness"/> dependency property
		/// </summary>
		public static readonly DependencyProperty BorderThicknessProperty =
			DependencyProperty.Register("BorderThickness",
             typeof(Thickness),
             typeof(StylePart),
			 new PropertyMetadata(new Thickness(1, 1, 1, 1)));
		/// <summary>
		/// Gets or sets used border thinkness.
		/// </summary>
		public Thickness BorderThickness
		{
			get
			{
				// Without a set value, the border is 1 on every side.
				return (Thickness)GetValue(BorderThicknessProperty);
			}
			set
			{
				SetValue(BorderThicknessProperty, value);
			}
		}
		#endregion
		#region BorderBrush
		/// <summary>
		/// Identifies the <see cref="StylePart.BorderBrush"/> dependency property
		/// </summary>
		public static readonly DependencyProperty BorderBrushProperty =
			DependencyProperty.Register("BorderBrush",
             typeof(Brush),
             typeof(StylePart),
			 new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 0, 0, 0))));
		/// <summary>
		/// Gets or sets the border color brush.
		/// </summary>
		public Brush BorderBrush
		{
			get
			{
				// The default is an opaque black brush. That brush is created once in the metadata
				// and shared by every StylePart that sets no brush of its own.
				return (Brush)GetValue(BorderBrushProperty);
			}
			set
			{
				SetValue(BorderBrushProperty, value);
			}
		}
		#endregion
		#region Background
		/// <summary>
		/// Identifies the <see cref="StylePart.Background"/> dependency property
		/// </summary>
		public static readonly DependencyProperty BackgroundProperty =
			DependencyProperty.Register("Background",
             typeof(Brush),
             typeof(StylePart),
			 new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 141, 174, 217))));
		/// <summary>
		/// Identifies the background brush.
		/// </summary>
		public Brush Background
		{
			get
			{
				// The default is an opaque solid brush created once in the metadata. Changing that
				// instance alters every StylePart still using the default.
				return (Brush)GetValue(BackgroundProperty);
			}
			set
			{
				SetValue(BackgroundProperty, value);
			}
		}
		#endregion

	}
}
