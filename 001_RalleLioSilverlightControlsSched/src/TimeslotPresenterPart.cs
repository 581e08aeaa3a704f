using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace RalleLio.Silverlight.Controls.Scheduler
{
  /// <summary>
  /// TimelsotsPresenterPart control represents a unit that used to repeat and show time slots.
  /// </summary>
  public class TimeslotPresenterPart : Control, IEquatable<Control>, IComparable<Control>
  {
    static TimeslotPresenterPart()
    {
      // Null metadata means no default value or change callback, so both texts start as null.
      TimeslotAProperty = DependencyProperty.Register( "TimeslotA", typeof( string ), typeof( TimeslotPresenterPart ), null );
      TimeslotBProperty = DependencyProperty.Register( "TimeslotB", typeof( string ), typeof( TimeslotPresenterPart ), null );
    }

    /// <summary>
    /// Create a new instance of TimeslotPresenterPart class.
    /// </summary>
    public TimeslotPresenterPart()
    {
      // Looks up the default template keyed by this type in the control's theme resources.
      DefaultStyleKey = typeof( TimeslotPresenterPart );
    }

    /// <summary>
    /// Date timeslot is representing
    /// </summary>
    public DateTime Date
    {
      get { return date; }
      set { date = value; }
    }

    /// <summary>
    /// Gets or sets the first timeslot
    /// </summary>
    public string TimeslotA
    {
      get
      {
        return (string)GetValue( TimeslotAProperty );
      }
      set
      {
        SetValue( TimeslotAProperty, value );
      }
    }

    /// <summary>
    /// Gets or sets the second timeslot
    /// </summary>
    public string TimeslotB
    {
      get
      {
        return (string)GetValue( TimeslotBProperty );
      }
      set
      {
        SetValue( TimeslotBProperty, value );
      }
    }

    /// <summary>
    /// Identifies the TimeslotA property
    /// </summary>
    public static readonly DependencyProperty TimeslotAProperty;
    /// <summary>
    /// Identifies the TimeslotB property
    /// </summary>
    public static readonly DependencyProperty TimeslotBProperty;

    /// <summary>
    /// Each part starts at the time it was created until Date is set.
    /// </summary>
    private DateTime date = DateTime.Now;

    #region IEquatable<Control> Members

    /// <summary>
    /// Defines static comparing method.
    /// </summary>
    /// <param name="obj">Object used to compare to a classes instance.</param>
    /// <returns>Boolean value which is true if objects are equal and false if not.</returns>
    public override bool Equals( object obj )
    {
      // A null result from the cast, or anything that is not a TimeslotPresenterPart, compares as
      // unequal.
      return Equals( obj as Control );
    }

    /// <summary>
    /// When implemented by a class, indicates whether the current object is equal to another object of the same type.
    /// </summary>
    /// <param name="other">Object to compare to</param>
    /// <returns>
    /// true if the current object is equal to the other parameter; 
    /// otherwise, false.
    /// </returns>
    public bool Equals( Control other )
    {
      TimeslotPresenterPart part = other as TimeslotPresenterPart;
      // Equality depends only on Tag, compared by reference through object ==. Two parts with
      // equal but separate boxed values are unequal, and two parts with null Tags are equal.
      // GetHashCode is not overridden to match this.
      if( part != null && Tag == part.Tag )
        return true;
      return false;
    }

    #endregion

    #region IComparable<Control> Members

    /// <summary>
    /// Compares the actual instance with another one.
    /// </summary>
    /// <param name="other">An instance to compare to.</param>
    /// <returns>
    /// 0 if both parts have the same tag; otherwise -1.
    /// </returns>
    public int CompareTo( Control other )
    {
      TimeslotPresenterPart part = other as TimeslotPresenterPart;

      // Returns only 0 or -1, so it can tell sameness but cannot order parts. Sorting with it does
      // not give a consistent order.
      if( part != null && Tag == part.Tag )
        return 0;

      return -1;
    }

    #endregion
  }

}
