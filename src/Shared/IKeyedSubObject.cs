using System;

namespace Infragistics.Shared
{
	/// <summary>
	/// An object that a <see cref="KeyedSubObjectsCollectionBase"/> holds under its key.
	/// </summary>
	public interface IKeyedSubObject
	{
		/// <summary>
		/// The key that identifies the object in its collection.
		/// </summary>
		string Key { get; set; }

		/// <summary>
		/// Called when the object is added to a collection.
		/// </summary>
		void OnAddedToCollection(KeyedSubObjectsCollectionBase primaryCollection);

		/// <summary>
		/// Called when the object is removed from a collection.
		/// </summary>
		void OnRemovedFromCollection(KeyedSubObjectsCollectionBase primaryCollection);
	}

	/// <summary>
	/// A keyed object that keeps its key lowercased and interned for fast lookups.
	/// </summary>
	public interface IKeyedSubObjectEx
	{
		/// <summary>
		/// The key in lower case, interned.
		/// </summary>
		string KeyLowercaseInterned { get; }
	}
}
