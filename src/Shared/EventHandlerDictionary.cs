#region Using directives

using System;
using Infragistics.Shared;
using System.Collections.Specialized;

#endregion // Using directives


namespace Infragistics.Shared
{
	/// <summary>
	///   Represents a stripped down version of the standard <see cref="HybridDictionary"/> class that is
	///   optimized for dealing with event handling on a minimum number of entries.
	/// </summary>
	/// <remarks>
	/// <seealso cref="HybridDictionary"/>
	/// </remarks>
    public sealed class EventHandlerDictionary : DisposableObject
    {
		#region Members
		
		private HybridDictionary list;
		/// <summary>
		/// Default capacity hint for the HybridDictionary; it is read only when the dictionary is
		/// first created.
		/// </summary>
		private int initialSize = 5;

		#endregion // Members

		#region Constructor

		/// <summary>
		/// Instantiates a new EventHandlerDictionary object
		/// </summary>
        public EventHandlerDictionary()
        {
        }

		/// <summary>
		/// Instantiates a new EventHandlerDictionary object with the specified initial size
		/// </summary>
		/// <param name="initialSize">Specifies the initial size for the dictionary</param>
		public EventHandlerDictionary(int initialSize)
		{
			this.initialSize = initialSize;
		}

		#endregion Constructor

		#region Methods
		#region AddHandler

		/// <summary>
		/// Adds the specified value to the dictionary
		/// </summary>
		/// <param name="key">Specifies the key for the item being added</param>
		/// <param name="value">Specifies the Event Handler being added</param>
        public void AddHandler(object key, Delegate value)
		{
			// HybridDictionary returns null for a missing key, so the first handler is stored as
			// is and later ones are combined with it. A null key throws from HybridDictionary.
			Delegate d = List[key] as Delegate;

			if (null == d)
				List[key] = value;
			else
				List[key] = System.Delegate.Combine(d, value);
        }

		#endregion // AddHandler

		#region RemoveHandler

		/// <summary>
		/// Removes the specified event handler from the dictionary
		/// </summary>
		/// <param name="key">Specifies the key of the event being removed</param>
		/// <param name="value">Specifies the event handler to remove.</param>
        public void RemoveHandler(object key, Delegate value)
		{
			// Delegate.Remove returns null once the last handler is gone, so the key stays with a
			// null value, which the indexer reads back as null.
			Delegate d = List[key] as Delegate;
			if (d != null)
				List[key] = System.Delegate.Remove(d, value);
        }

		#endregion // RemoveHandler

		#endregion Methods

		#region Properties	
		#region Indexer

		/// <summary>
		/// Gets or sets the event handler stored for the specified key.
		/// </summary>
		/// <param name="key">Specifies the key of the event</param>
		public Delegate this[object key]
		{
			get
			{
				return List[key] as Delegate;
			}
			set
			{
				List[key] = value;
			}
		}

		#endregion // Indexer

		#region List

		private HybridDictionary List
		{
			get
			{
				if ( null == this.list )
					this.list = new HybridDictionary(this.initialSize);

				return this.list;
			}
		}

		#endregion // List

		#endregion Properties

		#region Overrides
		#region OnDispose

		/// <summary>
		/// Called when the object is disposed.
		/// </summary>
		protected override void OnDispose(  )
		{
			if ( null != this.list )
			{
				// After this, any later access through List creates a new, empty dictionary.
				this.list.Clear();
				this.list = null;
			}
		}

		#endregion // OnDispose
		#endregion Overrides
    }
}
