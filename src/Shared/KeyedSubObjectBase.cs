using System;
using System.ComponentModel;
using System.Globalization;

namespace Infragistics.Shared
{
	/// <summary>
	/// Base class for objects that can be contained in KeyedSubObjectsCollection. 
	/// </summary>
	/// <remarks>
	/// <p class="body">The <see cref="KeyedSubObjectBase"/> class provides <b>Key </b>property that is
	/// used to uniquely identify a KeyedSubObjectBase derived item in a collection.</p>
	/// <p class="note"><b>Note: </b>The instances of this class can not be used outside a <see cref="KeyedSubObjectsCollectionBase"/> 
	/// derived collection.</p>
	/// </remarks>
	/// <seealso cref="KeyedSubObjectsCollectionBase"/>
	public abstract class KeyedSubObjectBase : SubObjectBase, IKeyedSubObjectEx, IKeyedSubObject
	{
		#region Private Variables

		/// <summary>
		/// Null and empty both read as an empty key through the Key getter.
		/// </summary>
		private string			key = null;
		/// <summary>
		/// Cache of the lowercase key. It is filled lazily and cleared whenever the key changes.
		/// </summary>
		private string			keyLowercaseInterned = null;
		/// <summary>
		/// Only this collection validates key changes. Other collections the object is added to
		/// don't change it.
		/// </summary>
		private KeyedSubObjectsCollectionBase primaryCollection = null;
		#endregion Private Variables

		#region Construction/Destruction

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected KeyedSubObjectBase()
		{
		}


		/// <summary>
		/// Constructor that allows you to initialize the instance with a key.
		/// </summary>
		/// <param name="key">The key of this instance that will be used to uniquely identify it in the collection.</param>
		protected KeyedSubObjectBase( string key ) : this ()
		{
			// A key given here bypasses ValidateKey and NotifyPropChange.
			this.key = key;
		}

		#endregion Construction/Destruction

		#region Base Class Overrides

		#region Properties

		/// <summary>
		/// Public property that sets (and gets) the key associated with the object. Set this to match your 
		/// application's needs.
		/// </summary>
		/// <seealso cref="KeyedSubObjectBase"/>
		[ LocalizedDescription("LD_KeyedSubObjectBase_P_Key") ]
		[ System.ComponentModel.MergableProperty(false) ]
		public virtual string Key
		{
			get
			{
				if ( null == this.key )
				{
					// After ResetKey the field is null, and from here on Key reads as empty.
					this.key = String.Empty;
				}

				return this.key;
			}
			set
			{
				// Null and empty count as different, so setting an empty key over a null field
				// still validates and notifies.
				if ( ! object.Equals(this.key, value) )
				{
					// Validation runs before anything is assigned, so if ValidateKey throws, the
					// key and the cache stay unchanged.
					if ( null != this.primaryCollection )
						this.primaryCollection.ValidateKey( value, this );

					this.key = value;
					// The cache is cleared before notifying, so listeners that read
					// KeyLowercaseInterned see the new key.
					this.keyLowercaseInterned = null;
					this.NotifyPropChange( SubObjectBase.NotifyId.Key );
				}
			}
		}
		#endregion Properties

		#region Methods

		/// <summary>
		/// Returns a bool value indicating if the key should be serialized or not.
		/// </summary>
		/// <returns>True if key is not null or an empty string, false otherwise.</returns>
		// Keeps the designer from serializing out empty strings.
		// 
		[ EditorBrowsable( EditorBrowsableState.Advanced ) ]
		public virtual bool ShouldSerializeKey( )
		{
			string key = this.Key;

			return null != key && key.Length > 0;
		}

		/// <summary>
		/// Resets the key to an empty string.
		/// </summary>
		public virtual void ResetKey( )
		{
			// Goes through the setter, so validation and notification still apply.
			this.Key = null;
		}

		#endregion Methods

		#endregion Base Class Overrides

		#region Properties

		#region PrimaryCollection internal Property

		/// <summary>
		/// The primary collection associated with this sub-object. 
		/// </summary>
		protected KeyedSubObjectsCollectionBase PrimaryCollection
		{
			get{ return primaryCollection; }
			set{ primaryCollection = value; }
		}
		#endregion PrimaryCollection internal Property

		#endregion Properties

		#region Methods

		#region OnRemovedFromCollection

		/// <summary>
		/// This method is called when this object is removed from its primary collection. 
		/// Base class implementation of this method resets the primary collection to null.
		/// If you override this method, make to call the base class implementaion of this method
		/// to ensure that the primary collection is resetted to null.
		/// </summary>
		/// <param name="primaryCollection">The collection that instance is being removed from.</param>
		protected virtual void OnRemovedFromCollection( KeyedSubObjectsCollectionBase primaryCollection )
		{
			// Only the primary collection clears the link; removal from any other collection
			// leaves it in place.
			if ( this.primaryCollection == primaryCollection )
				this.primaryCollection = null;
		}

		#endregion OnRemovedFromCollection

		#region OnAddedToCollection

		/// <summary>
		/// This method is called when this object is added to a collection.
		/// Base class implementation of this method sets the primary collection to the collection passed in if the 
		/// primary collection is null.
		/// </summary>
		/// <param name="primaryCollection">The collection that instance is being added to.</param>
		protected virtual void OnAddedToCollection( KeyedSubObjectsCollectionBase primaryCollection )
		{
			// The first collection wins. Adding the object to a second collection leaves the
			// primary as it is.
			if ( null == this.primaryCollection )
				this.primaryCollection = primaryCollection;
		}

		#endregion OnAddedToCollection

		#endregion Methods

		#region IKeyedSubObjectEx Interface Implementation

		#region IKeyedSubObjectEx.KeyLowercaseInterned
		string IKeyedSubObjectEx.KeyLowercaseInterned
		{
			get { return this.KeyLowercaseInterned; }
		}
		#endregion IKeyedSubObjectEx.KeyLowercaseInterned

		#region IKeyedSubObject.OnAddedToCollection
		void IKeyedSubObject.OnAddedToCollection( KeyedSubObjectsCollectionBase primaryCollection )
		{
			this.OnAddedToCollection( primaryCollection );
		}
		#endregion IKeyedSubObject.OnAddedToCollection

		#region IKeyedSubObject.OnRemovedFromCollection
		void IKeyedSubObject.OnRemovedFromCollection( KeyedSubObjectsCollectionBase primaryCollection )
		{
			this.OnRemovedFromCollection( primaryCollection );
		}
		#endregion IKeyedSubObject.OnRemovedFromCollection

		#region ResetInternedKey
		/// <summary>
		/// Reset the interned key so the next call to KeyLowercaseInterned gets the new key from the Key property
		/// </summary>
		protected void ResetInternedKey()
		{
			// Apart from this, only the base Key setter clears the cache.
			this.keyLowercaseInterned = null;
		}
		#endregion ResetInternedKey

		#region KeyLowercaseInterned
		protected virtual string KeyLowercaseInterned
		{
			get 
			{
				if ( null != this.keyLowercaseInterned )
					return this.keyLowercaseInterned;

				string key = this.Key;
				// An empty key is returned without being cached, so Key is read again on each
				// call.
				if ( null == key || key.Length < 1 )
					return key;

				// Lowercased with the culture current at first read; a later culture change shows
				// only after the key changes or the cache is reset. Interning gives equal
				// lowercase keys the same string instance.
				this.keyLowercaseInterned = String.Intern( key.ToLower( CultureInfo.CurrentCulture ) );
				
				return this.keyLowercaseInterned;
			}
		}
		#endregion KeyLowercaseInterned

		#endregion IKeyedSubObjectEx Interface Implementation
	}
}
