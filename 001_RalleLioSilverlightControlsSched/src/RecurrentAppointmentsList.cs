/*
 * Expands a recurring appointment into the list of its occurrences that fall within a from/to
 * window. Construction stores the window and calls FillList, which clears the list and calls
 * GetNextAppointment repeatedly. Each successful call leaves an occurrence start in currentTime,
 * and Current turns it into an occurrence object that is added to the list. GetNextAppointment
 * walks the pattern's occurrence indexes from startIndex and filters each date through
 * GetCanSetTime, which uses IsException to check the appointment's exceptions.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

namespace RalleLio.Silverlight.Controls.Scheduler
{
	public class RecurrentAppointmentsList : List<IAppointment>
	{

		#region Static

		public static IEnumerable<IAppointment> GetOccurrences(IAppointment appointment, DateTime from, DateTime to)
		{
			// A null format falls back to the current culture's format through the DateTimeFormat
			// setter.
			DateTimeFormatInfo dateTimeFormatInfo = null;
			return new RecurrentAppointmentsList(appointment, dateTimeFormatInfo, from, to);
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor, accepts <see cref="RecurringAppointment"/>
		/// </summary>
		public RecurrentAppointmentsList(IAppointment recurringEvent)
			: this(recurringEvent, CultureInfo.CurrentCulture.DateTimeFormat, recurringEvent.From, DateTime.MaxValue)
		{
		}

		/// <summary>
		/// Default constructor, accepts <see cref="RecurringAppointment"/> and Culture settings
		/// </summary>
		public RecurrentAppointmentsList(IAppointment recurringEvent, DateTimeFormatInfo dateTimeFormat)
			: this(recurringEvent, dateTimeFormat, recurringEvent.From, DateTime.MaxValue)
		{
		}

		private IAppointment recurrentAppointment;
		private DateTime? currentTime = null;

		private DateTimeFormatInfo dateTimeFormat;

		private DateTime fromLimit = DateTime.MinValue;
		private DateTime toLimit = DateTime.MaxValue;
		private int foundItems;
		private int startIndex;

		/// <summary>
		/// Default constructor, accepts <see cref="RecurringAppointment"/>, Culture and range settings
		/// </summary>
		public RecurrentAppointmentsList(IAppointment recurringEvent, DateTimeFormatInfo dateTimeFormat, DateTime from, DateTime to)
		{
			recurrentAppointment = recurringEvent;
			DateTimeFormat = dateTimeFormat;
            fromLimit = from;
            toLimit = to;
			// The window limits must be assigned before this call, since GetCanSetTime reads them
			// while the list is filled.
			FillList();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets date time format information
		/// </summary>
		public virtual DateTimeFormatInfo DateTimeFormat
		{
			get
			{
				return dateTimeFormat;
			}
			set
			{
				dateTimeFormat = value != null ? value : CultureInfo.CurrentCulture.DateTimeFormat;
			}
		}

		/// <summary>
		/// Gets the current myAppointment
		/// </summary>
		public virtual IAppointment Current
		{
			get
			{
				if (!currentTime.HasValue)
				{
					throw new InvalidOperationException("You must call the FillList method at first!");
				}
				return recurrentAppointment.CreateOccurrence(currentTime.Value);
			}
		}

		#endregion

		#region Methods
		
		public void FillList()
		{
			// Resetting the index and the count lets the list be refilled from the first
			// occurrence.
			currentTime = null;
			foundItems = 0;
			startIndex = 0;
			Clear();
			while (GetNextAppointment())
			{
				Add(Current);
			}
		}

		/// <summary>
		/// Get the next available occurrence
		/// </summary>
		public virtual bool GetNextAppointment()
		{
			if (recurrentAppointment == null)
			{
				return false;
			}
			RecurrencePattern recurrenceRule = recurrentAppointment.RecurrencePattern;
			if (recurrenceRule == null)
			{
				return false; // no recurrence
			}
			for (int i = startIndex; i < Int32.MaxValue; i++)
			{
				DateTime fromDate = recurrenceRule.GetNewOccurenceDate(i, dateTimeFormat);
				// Advancing startIndex for each date means a later call resumes after the last
				// date examined rather than repeating it.
				startIndex++;
				if (fromDate > recurrenceRule.To || fromDate > toLimit)
				{
					currentTime = null;
					return false;
				}
				else
				{
					bool canSetCurrentTime = true;
					canSetCurrentTime = GetCanSetTime(recurrenceRule, fromDate, canSetCurrentTime);
					// foundItems counts every date the pattern accepts, including dates outside
					// the window or excluded as exceptions, so Limit applies from the pattern's
					// first occurrence.
					if (recurrenceRule.CanCreateNewOccurence(fromDate, dateTimeFormat))
					{
						foundItems++;
					}
					if (canSetCurrentTime)
					{
						// OK, this is valid date and myAppointment
						currentTime = fromDate;
						// With Limit 3, the fourth accepted date raises foundItems to 4 and ends
						// the sequence.
						if (foundItems > recurrenceRule.Limit) return false;
						else return true;
					}
				}
			}
			return false;
		}
		private bool IsException(DateTime ocurrenceStart, TimeSpan eventDuration, RecurrencePattern pattern)
		{
			SchedulerCollection<IAppointment> exeptions = recurrentAppointment.Exceptions;
			for (int i = 0; i < exeptions.Count; i++)
			{
				// Exceptions listed in the pattern's newExceptions do not suppress an occurrence.
				if (pattern.IsDateInExceptionAppointment(ocurrenceStart, eventDuration, exeptions[i]) && pattern.newExceptions.Contains(exeptions[i]) == false)
				{
					return true;
				}
			}
			return false;
		}
		private bool GetCanSetTime(RecurrencePattern recurrenceRule, DateTime from, bool canSetCurrentTime)
		{
			if (!recurrenceRule.CanCreateNewOccurence(from, dateTimeFormat))
			{
				canSetCurrentTime = false;
			}
			// Drops occurrences that end at or before the window start: with fromLimit 10:00, a
			// one-hour occurrence starting at 9:00 is skipped, while a two-hour one overlaps the
			// window and is kept.
			if (from < fromLimit && from.Add(recurrentAppointment.Duration) <= fromLimit)
			{
				canSetCurrentTime = false;
			}
			if (IsException(from, recurrentAppointment.Duration, recurrenceRule))
			{
				canSetCurrentTime = false;
			}
			// A date equal to toLimit is rejected here but does not stop the loop.
			if (toLimit <= from)
			{
				canSetCurrentTime = false;
			}

			return canSetCurrentTime;
		}
		#endregion
	}
}
