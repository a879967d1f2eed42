using System;
using System.ComponentModel;

namespace Infragistics.Shared
{
	/// <summary>
	/// Provides a base class for strongly-typed collections of subobjects.
	/// </summary>
	/// <remarks>
	/// <p class="body">The <see cref="SubObjectsCollectionBase"/> class is used in conjunction with the <see cref="SubObjectBase"/> class in order
	/// to allow you to create a strongly-typed collection of <see cref="SubObjectBase"/> derived items.
	/// </p>
	/// </remarks>
	/// <seealso cref="SubObjectBase"/>
	/// <seealso cref="DisposableObjectCollectionBase"/>
	public abstract class SubObjectsCollectionBase : DisposableObjectCollectionBase
	{

		#region Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="SubObjectsCollectionBase"/>.
		/// </summary>
		protected SubObjectsCollectionBase()
		{
		}

		#endregion    // Constructors

		#region Properties


		#region All
		/// <summary>
		/// Returns or sets array of items in the collection.
		/// </summary>
		/// <remarks>
		/// <p class="body">Specifying this property first clears the collection of any existing items and then adds
		/// new items as specified in the value.</p>
		/// <seealso cref="SubObjectBase"/>
		/// <seealso cref="DisposableObjectCollectionBase"/>
		/// </remarks>
        [ System.ComponentModel.BrowsableAttribute(false)]
   		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		public virtual object[] All
		{
			get 
			{
				// Overrides must return an array at least Count long whose element type accepts
				// every item, or the CopyTo below throws.
				object[] all = this.CreateArray();

				if ( 0 < this.Count )
					this.List.CopyTo( all, 0 );

				return all;
			}

			set
			{
				// Use the overridable read only check so derived classes can change the behavior
				if ( this.IsReadOnly )
					throw new NotSupportedException();

				try
				{
					// The list is cleared before the new items are checked. A null item throws
					// ArgumentNullException and a non-SubObjectBase item throws
					// InvalidCastException, leaving only the items added so far. Removed items are
					// not disposed.
					this.List.Clear();

					if ( null != value && 0 < value.Length )
					{
						// Raising the capacity once avoids repeated growth while adding.
						if ( value.Length > this.List.Capacity )
							this.List.Capacity = value.Length;

						for ( int i = 0; i < value.Length; i++ )
							this.InternalAdd( (SubObjectBase)value[i] );
					}
				}
				finally
				{
				}
			}
		}
		#endregion        // All

		#endregion    // Properties

		#region Methods

		#region CreateArray
		/// <summary>
		/// Returns a strongly-typed array of the contained objects.
		/// </summary>
		/// <returns>Array of the contained objects.</returns>
		/// <remarks>
		/// <p class="body">The base implementation returns an object array with one element for each
		/// item in the collection.</p>
		/// </remarks>
		protected virtual object[] CreateArray()
		{
			return new object[this.Count];
		}
		#endregion CreateArray

		#region InternalAdd
		/// <summary>
		/// Adds an item to the collection.
		/// </summary>
		/// <param name="obj">Item that is to be added to the collection.</param>
		/// <returns>Index of the item added.</returns>
		/// <seealso cref="InternalInsert(int, SubObjectBase)"/>
		protected int InternalAdd(SubObjectBase obj)
		{
			if (null == obj)
				throw new ArgumentNullException( SR.GetString("LE_ArgumentNullException_16") );

			// Duplicates are not checked; the same object can be added twice. Returns the new
			// item's index.
			return this.List.Add(obj);
		}
		#endregion InternalAdd

		#region InternalInsert
		/// <summary>
		/// Inserts a item in the collection at the specified index.
		/// </summary>
		/// <param name="index">Index of where the item should be inserted.</param>
		/// <param name="obj">Instance of the <see cref="SubObjectBase"/> derived object to be inserted.</param>
		/// <seealso cref="InternalAdd(SubObjectBase)"/>
		protected void InternalInsert(int index, SubObjectBase obj)
		{
			if (null == obj)
				throw new ArgumentNullException( SR.GetString("LE_ArgumentNullException_16") );

			// index may run from 0 to Count; inserting at Count appends.
			this.List.Insert(index, obj);
		}
		#endregion InternalInsert 

		#region InternalClear
		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		/// <seealso cref="InternalRemove(int)"/>
		/// <seealso cref="InternalRemove(SubObjectBase)"/>
		protected void InternalClear()
		{
			// Items are removed without being disposed.
			this.List.Clear();
		}
		#endregion InternalClear

		#region InternalRemove
		/// <summary>
		/// Removes the specified instance from the collection.
		/// </summary>
		/// <param name="value">Instance of <see cref="SubObjectBase"/> derived object to be removed.</param>
		/// <seealso cref="InternalClear"/>
		/// <seealso cref="InternalRemove(int)"/>
		protected void InternalRemove(SubObjectBase value)
		{
			// Removes only the first Equals match; an object that isn't in the list is ignored.
			this.List.Remove(value);
		}
		#endregion InternalRemove

		#region InternalRemove
		/// <summary>
		/// Removes the item from the collection at the specified index.
		/// </summary>
		/// <param name="index">Index of where the item should be deleted.</param>
		/// <seealso cref="InternalRemove(SubObjectBase)"/>
		/// <seealso cref="InternalClear"/>
		protected void InternalRemove(int index)
		{
			// An index outside 0..Count-1 throws ArgumentOutOfRangeException.
			this.List.RemoveAt(index);
		}
		#endregion InternalRemove

		#endregion    // Methods
	}
}
