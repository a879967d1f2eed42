using System;
using System.Collections;
using System.ComponentModel;

namespace Infragistics.Shared
{
	#region DisposableObjectCollectionBase Class

	/// <summary>
	/// Base class for collections of sub objects that are backed by an <see cref="ArrayList"/>.
	/// </summary>
	public abstract class DisposableObjectCollectionBase : SubObjectBase, ICollection, IEnumerable
	{
		#region Private Variables

		/// <summary>
		/// Stays null until the List getter first runs, so InitialCapacity is read only then, after
		/// any derived constructor has finished.
		/// </summary>
		private ArrayList list = null;

		#endregion Private Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of <see cref="DisposableObjectCollectionBase"/>.
		/// </summary>
		protected DisposableObjectCollectionBase()
		{
		}

		#endregion Constructor

		#region Abstract Properties

		/// <summary>
		/// Returns whether the collection is read-only.
		/// </summary>
		public abstract bool IsReadOnly
		{
			get;
		}

		/// <summary>
		/// Returns the initial capacity of the underlying list.
		/// </summary>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		protected abstract int InitialCapacity
		{
			// Read once, when the list is first created; later changes have no effect. It must not
			// be negative, because the ArrayList constructor throws on a negative capacity.
			get;
		}

		#endregion Abstract Properties

		#region Properties

		#region SyncRoot

		/// <summary>
		/// Returns the object used to synchronize access to the collection.
		/// </summary>
		public virtual object SyncRoot
		{
			get
			{
				return this.List.SyncRoot;
			}
		}

		#endregion SyncRoot

		#region IsSynchronized

		/// <summary>
		/// Returns whether access to the collection is synchronized.
		/// </summary>
		public virtual bool IsSynchronized
		{
			get
			{
				return this.List.IsSynchronized;
			}
		}

		#endregion IsSynchronized

		#region Count

		/// <summary>
		/// Returns the number of items in the collection.
		/// </summary>
		public virtual int Count
		{
			get
			{
				return this.List.Count;
			}
		}

		#endregion Count

		#region List

		/// <summary>
		/// Returns the list that holds the items, creating it on first use.
		/// </summary>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		protected virtual ArrayList List
		{
			get
			{
				// Every member that touches List creates the backing list, even a read such as
				// Count.
				if ( null == this.list )
					this.list = new ArrayList( this.InitialCapacity );

				return this.list;
			}
		}

		#endregion List

		#endregion Properties

		#region Methods

		#region GetItem

		/// <summary>
		/// Returns the item at the specified index.
		/// </summary>
		/// <param name="index">Index of the item.</param>
		/// <returns>The item at the index.</returns>
		public virtual object GetItem(int index)
		{
			// An index outside 0..Count-1 throws ArgumentOutOfRangeException from the ArrayList.
			return this.List[index];
		}

		#endregion GetItem

		#region DisposeCollectionItems

		/// <summary>
		/// Disposes every item in the collection that implements <see cref="IDisposable"/>.
		/// </summary>
		protected virtual void DisposeCollectionItems()
		{
			// Count is re-read on each pass. Items are disposed but stay in the list; nulls and
			// items that are not IDisposable are skipped.
			for ( int i = 0; i < this.List.Count; i++ )
			{
				IDisposable item = this.List[i] as IDisposable;

				if ( null != item )
					item.Dispose();
			}
		}

		#endregion DisposeCollectionItems

		#region CopyTo

		/// <summary>
		/// Copies the items of the collection into the array starting at the specified index.
		/// </summary>
		/// <param name="array">The destination array.</param>
		/// <param name="index">The index in the array at which copying begins.</param>
		public virtual void CopyTo(Array array, int index)
		{
			this.List.CopyTo(array, index);
		}

		#endregion CopyTo

		#region Contains

		/// <summary>
		/// Returns whether the collection contains the specified object.
		/// </summary>
		/// <param name="obj">The object to look for.</param>
		/// <returns>True if the object is in the collection.</returns>
		public bool Contains(object obj)
		{
			// This is not virtual, but it goes through the virtual IndexOf, so an override of
			// IndexOf also changes Contains.
			return this.IndexOf(obj) >= 0;
		}

		#endregion Contains

		#region IndexOf

		/// <summary>
		/// Returns the index of the specified object in the collection.
		/// </summary>
		/// <param name="obj">The object to look for.</param>
		/// <returns>The index of the object or -1 if it isn't in the collection.</returns>
		public virtual int IndexOf(object obj)
		{
			// Matches with Object.Equals and returns the first match only.
			return this.List.IndexOf(obj);
		}

		#endregion IndexOf

		#region IEnumerable.GetEnumerator

		IEnumerator IEnumerable.GetEnumerator()
		{
			// The enumerator reads through Count and GetItem on every step rather than a snapshot,
			// so overrides of either apply during enumeration.
			return new DisposableObjectEnumeratorBase(this);
		}

		#endregion IEnumerable.GetEnumerator

		#endregion Methods
	}

	#endregion DisposableObjectCollectionBase Class

	#region DisposableObjectEnumeratorBase Class

	/// <summary>
	/// Enumerator for the items of a <see cref="DisposableObjectCollectionBase"/>.
	/// </summary>
	public class DisposableObjectEnumeratorBase : IEnumerator
	{
		private DisposableObjectCollectionBase objects;
		/// <summary>
		/// -1 means before the first item; reading Current in this state calls GetItem(-1), which
		/// throws.
		/// </summary>
		private int position = -1;

		/// <summary>
		/// Initializes a new enumerator over the specified collection.
		/// </summary>
		/// <param name="objects">The collection to enumerate.</param>
		public DisposableObjectEnumeratorBase(DisposableObjectCollectionBase objects)
		{
			this.objects = objects;
		}

		/// <summary>
		/// Moves to the next item.
		/// </summary>
		/// <returns>True if there was a next item.</returns>
		public bool MoveNext()
		{
			// Count is re-read on each call. With Count 3 the position goes 0, 1, 2, then it stays
			// at 2 and MoveNext returns false.
			if ( this.position < this.objects.Count - 1 )
			{
				this.position++;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Moves the enumerator back before the first item.
		/// </summary>
		public void Reset()
		{
			this.position = -1;
		}

		object IEnumerator.Current
		{
			get
			{
				return this.objects.GetItem(this.position);
			}
		}
	}

	#endregion DisposableObjectEnumeratorBase Class
}
