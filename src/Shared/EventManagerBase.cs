#region Using directives
using System;
using System.Collections;
using System.Runtime.InteropServices;
#endregion // Using directives

namespace Infragistics.Shared
{
	#region EventManagerBase

	/// <summary>
	/// Base class for the 'EventManager' class for all Infragistics controls.
	/// </summary>
	[ComVisible(false)]
	public abstract class EventManagerBase
	{
		#region Member Variables

		/// <summary>
		/// Both arrays are sized by eventCount, and every bounds check uses inProgressCount.Length
		/// for both, so they must keep the same length.
		/// </summary>
		private BitArray eventEnabled = null;
		private short[] inProgressCount;

		#endregion // Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="EventManagerBase"/> class that can maintain state on the specified number of events.
		/// </summary>
		/// <param name="eventCount">Specifies the event count</param>
		protected EventManagerBase( int eventCount )
		{
			// Every event starts enabled and not in progress. A negative eventCount throws here.
			this.inProgressCount	= new short[ eventCount ];
			this.eventEnabled		= new BitArray( eventCount, true );
		}

		#endregion // Constructor

		#region Methods

		#region InProgress

		/// <summary>
		/// Returns whether the specified event is currently in progress.
		/// </summary>
		/// <param name="eventIndex">Specifies the event index</param>
		/// <returns>True if the event is in progress, False otherwise</returns>
		protected bool InProgress( int eventIndex )
		{
			if( eventIndex < 0 || eventIndex >= this.inProgressCount.Length )
				throw new ArgumentOutOfRangeException( SR.GetString("LE_ArgumentOutOfRangeException_4"),SR.GetString("LE_ArgumentOutOfRangeException_5") ); 

			// This is a count rather than a flag, so nested firings nest. Two increments and one
			// decrement still report the event as in progress.
			return (this.inProgressCount[ eventIndex ] > 0);
		}

		#endregion // InProgress

		#region IncrementInProgress

		/// <summary>
		/// Raises the in-progress count of the specified event; call it when the event starts firing.
		/// </summary>
		/// <param name="eventIndex">Specifies the event index</param>
		protected void IncrementInProgress( int eventIndex )
		{
			if( eventIndex < 0 || eventIndex >= this.inProgressCount.Length )
				throw new ArgumentOutOfRangeException( SR.GetString("LE_ArgumentOutOfRangeException_6"),SR.GetString("LE_ArgumentOutOfRangeException_6") ); 

			// Each increment needs a matching DecrementInProgress once firing ends, or the event
			// keeps reporting in progress.
			this.inProgressCount[ eventIndex ]++;
		}

		#endregion // IncrementInProgress

		#region DecrementInProgress

		/// <summary>
		/// Lowers the in-progress count of the specified event; call it when the event has fired.
		/// </summary>
		/// <param name="eventIndex">Specifies the event index</param>
		protected void DecrementInProgress( int eventIndex )
		{
			if( eventIndex < 0 || eventIndex >= this.inProgressCount.Length )
				throw new ArgumentOutOfRangeException( SR.GetString("LE_ArgumentOutOfRangeException_7"),SR.GetString("LE_ArgumentOutOfRangeException_7") ); 

			this.inProgressCount[ eventIndex ]--;
		}

		#endregion // DecrementInProgress

		#region IsEnabled

		/// <summary>
		/// Returns whether the specified event is 'enabled'
		/// </summary>
		/// <param name="eventIndex">Specifies the event index</param>
		/// <returns>True if the event is enabled, False otherwise</returns>
		protected bool IsEnabled( int eventIndex )
		{
			if( eventIndex < 0 || eventIndex >= this.inProgressCount.Length )
				throw new ArgumentOutOfRangeException( SR.GetString("LE_ArgumentOutOfRangeException_8"),SR.GetString("LE_ArgumentOutOfRangeException_8") ); 

			return this.eventEnabled[ eventIndex ];
		}

		/// <summary>
		/// Returns whether all of the specified events are 'enabled'
		/// </summary>
		/// <param name="eventIndexes">Specifies an array of event indexes to test.</param>
		/// <returns>True if the events are enabled, False otherwise</returns>
		protected bool IsEnabled( int[] eventIndexes )
		{
			// An empty array returns true. The loop stops at the first disabled event, so an
			// out-of-range index after it is never checked.
			for( int i = 0; i < eventIndexes.Length; i++ )
			{
				if( this.IsEnabled(eventIndexes[i]) == false )
					return false;
			}
			return true;
		}

		#endregion // IsEnabled

		#region SetEnabled

		/// <summary>
		/// Sets whether the specified events are 'enabled' or not.
		/// </summary>
		/// <param name="eventIndex">Specifies the event index</param>
		/// <param name="enabled">Specifies whether the event are enabled or disabled</param>
		protected void SetEnabled( int eventIndex, bool enabled )
		{
			if( eventIndex < 0 || eventIndex >= this.inProgressCount.Length )
				throw new ArgumentOutOfRangeException( SR.GetString("LE_ArgumentOutOfRangeException_9"),SR.GetString("LE_ArgumentOutOfRangeException_9") ); 

			this.eventEnabled.Set( eventIndex, enabled);
		}

		/// <summary>
		/// Set whether the specified events are 'enabled' or not.
		/// </summary>
		/// <param name="eventIndexes">Specifies an array of event indexes.</param>
		/// <param name="enabled">Specifies whether the events are enabled or disabled</param>
		protected void SetEnabled( int[] eventIndexes, bool enabled )
		{
			// This is not atomic: if an index throws, the indexes before it have already been
			// changed.
			for( int i = 0; i < eventIndexes.Length; i++ )
				this.SetEnabled( eventIndexes[i], enabled );
		}

		#endregion // SetEnabled

		#endregion // Methods

		#region Properties

		#region AllEventsEnabled

		/// <summary>
		/// Property: Gets or sets whether all events are allowed to fire.
		/// </summary>
		public bool AllEventsEnabled
		{
			get
			{
				// With no events at all this returns true.
				for( int i = 0; i < this.eventEnabled.Length; i++ )
					if( this.eventEnabled.Get(i) == false )
						return false;

				return true;
			}
			set
			{
				// Only changes the enabled bits; in-progress counts are left as they are.
				this.eventEnabled.SetAll(value);
			}
		}
		#endregion // AllEventsEnabled

		#endregion // Properties

	}
	#endregion // EventManagerBase
}
