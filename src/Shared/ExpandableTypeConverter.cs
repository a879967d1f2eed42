#region using
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

#endregion // using

namespace Infragistics.Shared
{
	#region ExpandableCollectionConverter Class
	// Converter for collections that can expand their items in the property grid.
	// Non-null collection items are shown through CollectionItemPropertyDescriptor.
	//
	/// <summary>
	/// This class is used to provide expand / collapse support for collection properties.
	/// </summary>
	public class ExpandableCollectionConverter : TypeConverter
	{
		/// <summary>
		/// Returns whether this object supports properties.
		/// </summary>
		/// <remarks>
		/// <p class="body">By default, this method will return false; however, ExpandableCollectionConverter always returns true. Therefore, this method is overridden in this class.</p>
		/// </remarks>
		/// <param name="context">Specifies the context to search for the property.</param>
		/// <returns>Returns true if the <see cref="GetProperties"/> method should be called to find the properties of this object.</returns>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			// Returns true for any value; GetProperties then returns null for values that aren't
			// non-empty collections.
			return true;
		}
			/// <summary>
		/// Returns the property descriptors for the items of the collection.
		/// </summary>
		/// <remarks>
		/// <p class="body">Note that this method overrides GetProperties in the base class to provide the collection expansion support.</p>
		/// </remarks>
		/// <param name="context">Specifies the context to convert to</param>
		/// <param name="value">Specified the value to be converted</param>
		/// <param name="attributes">Specifies an array containing attributes</param>
		/// <returns>A collection containing the properties of the converted value.</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			ICollection items = value as ICollection;

			// if the collection is empty then there is nothing to return
			if (null == items || items.Count == 0)
				return null;

			// One slot per item. Slots for null items stay null until they are filtered out below.
			PropertyDescriptor[] props = new PropertyDescriptor[items.Count];

			IEnumerator enumerator = items.GetEnumerator();

			// if we don't support enumeration then there is nothing to return
			if (null == enumerator)
				return null;

			// Captured once, so every name is padded to the width of the same count.
			int count = items.Count;

			if (value is IList)
			{
				// if this is a list then try to just index into it
				IList list = value as IList;

				for ( int i = 0; i < count; i++ )
				{
					object item = list[i];
	
					if (null != item)
					{
						// get the item name
						string propName = this.GetItemName(i, item, count);

						// add the item to the array
						props[i] = new CollectionItemPropertyDescriptor(item, propName, i);
					}
				}
			}
			else
			{
				// The counter advances for null items too, so each descriptor's Index is the
				// item's position. For [a, null, b] the indexes are 0 and 2.
				int i = 0;

				// otherwise just enumerate through the items
				while ( enumerator.MoveNext())
				{
					object item = enumerator.Current;
	
					if (null != item)
					{
						// get the item name
						string propName = this.GetItemName(i, item, count);

						// add the item to the array
						props[i] = new CollectionItemPropertyDescriptor(item, propName, i);
					}

					// The enumeration must yield no more than Count items, because props is sized
					// by Count.
					i++;
				}
			}

			// null items got no descriptor, so leave their slots out
			props = Array.FindAll(props, prop => null != prop);

			return new PropertyDescriptorCollection(props);
		}

		/// <summary>
		/// Returns an item name based on the index within the collection and a reference to the item.
		/// </summary>
		/// <param name="index">Specifies the index of the item in the collection.</param>
		/// <param name="item">The collection item.</param>
		/// <param name="count">Total number of items in the collection.</param>
		/// <returns>A string that contains the item name. By default this method will return the item index in collectio padded on the left so its length is the same as the collection count, followed by a " - " ands then name of the item's type.</returns>
		protected virtual string GetItemName(int index, object item, int count)
		{
			// The padding width is the digit count of count. With count 120, index 7 of a String
			// item gives "  7 - String".
			int countLength = count.ToString().Length;

			if (null == item)
				return string.Format("{0}", index.ToString().PadLeft(countLength,' '));

			return string.Format("{0} - {1}", index.ToString().PadLeft(countLength,' '), item.GetType().Name);
		}
	}
	#endregion // ExpandableCollectionConverter Class
	
	#region CollectionItemPropertyDescriptor Class
	/// <summary>
	/// The property descriptor class is used to wrap the collection items in the property grid.
	/// </summary>
	/// <remarks>
	/// <seealso cref="ExpandableCollectionConverter"/>
	/// </remarks>
	public class CollectionItemPropertyDescriptor : PropertyDescriptor
	{
		#region Private Members

		private object baseObject;
		private string name;
		private System.Type objType;
		private int index;

		#endregion // Private Members

		#region Constructor

		/// <summary>
		/// baseObject must not be null, because its runtime type is read here. No attributes are
		/// passed to the base descriptor.
		/// </summary>
		internal CollectionItemPropertyDescriptor(object baseObject, string name, int index) : base( name, null )
		{
			this.baseObject = baseObject;
			this.name = name;
			this.objType = baseObject.GetType();
			this.index = index;
		}

		#endregion // Constructor

		#region Category

		/// <summary>
		/// Returns the localized category for collection items.
		/// </summary>
		public override string Category
		{
			get
			{
				return SR.GetString("CollectionItemCategory");
			}
		}

		#endregion // Category

		#region ComponentType

		/// <summary>
		/// Returns the component type associated with this item.
		/// </summary>
		public override System.Type ComponentType
		{
			get
			{
				// ComponentType and PropertyType are both the item's runtime type, taken when the
				// descriptor was built.
				return this.objType;
			}
		}
		#endregion // ComponentType
		
		#region IsReadOnly

		/// <summary>
		/// Returns true if the item is readonly. Always returns true.
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				// Together with the empty SetValue, the grid cannot replace an item; it can only
				// expand it.
				return true;
			}
		}
		#endregion // IsReadOnly

		#region PropertyType

		/// <summary>
		/// Returns the property type for the item. For collection items this will always return the collection item type.
		/// </summary>
		public override System.Type PropertyType
		{
			get
			{
				return this.objType;
			}
		}

		#endregion // PropertyType

		#region CanResetValue

		/// <summary>
		/// Returns true if the item's type has a public 'Reset' method.
		/// </summary>
		public override bool CanResetValue(object component)
		{
			// Looks only at public methods named Reset, whatever their parameters. ResetValue then
			// does nothing if Reset takes arguments. Overloaded Reset methods make GetMethod throw
			// AmbiguousMatchException.
			return (this.objType.GetMethod("Reset") != null);
		}

		#endregion // CanResetValue

		#region GetValue

		/// <summary>
		/// Returns the base value as set in the constructor
		/// </summary>
		/// <param name="component">Ignored.</param>
		/// <returns></returns>
		public override object GetValue(object component)
		{
			// The component argument is ignored; this is always the item captured when
			// GetProperties ran.
			return baseObject;
		}

		#endregion // GetValue

		#region ResetValue

		/// <summary>
		/// Resets the item by calling its parameterless 'Reset' method, if there is one.
		/// </summary>
		/// <param name="component">Ignored.</param>
		public override void ResetValue(object component)
		{
			// attempt to look through the item's type for a 'Reset' method
			MethodInfo methodInfo = this.objType.GetMethod("Reset");

			// if there isn't one then bail
			if (null == methodInfo)
				return;

			// otherwise get the method params
			ParameterInfo[] parameterInfo = methodInfo.GetParameters();

			// if there are none then execute the method
			if (null == parameterInfo || parameterInfo.Length == 0)
				methodInfo.Invoke( baseObject, null );
		}

		#endregion // ResetValue

		#region SetValue

		/// <summary>
		/// When overridden in a derived class, this method sets the value of a component to a different value.
		/// </summary>
		/// <remarks>
		/// This implementation does nothing.
		/// </remarks>
		/// <param name="component">Ignored.</param>
		/// <param name="value">Ignored.</param>
		public override void SetValue(object component, object value)
		{
		}

		#endregion // SetValue

		#region ShouldSerializeValue

		/// <summary>
		/// When overridden in a derived class, determines a value indicating whether the value of this property needs to be persisted.
		/// </summary>
		/// <param name="component">Ignored</param>
		/// <returns>False if the item's type has a parameterless ShouldSerialize method returning a bool
		/// and that method returns false; otherwise true.</returns>
		public override bool ShouldSerializeValue(object component)
		{
			// attempt to look through the item's type for a 'ShouldSerialize' method
			MethodInfo methodInfo = this.objType.GetMethod("ShouldSerialize", 
				BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

			// if there isn't one then bail
			if (null == methodInfo)
				return true;

			// otherwise get the method params
			ParameterInfo[] parameterInfo = methodInfo.GetParameters();

			// if there are none then execute the method
			if (null == parameterInfo || parameterInfo.Length == 0)
			{
				// Only use the result if the method returns a bool.
				if (methodInfo.ReturnType == typeof(bool))
					return (bool)methodInfo.Invoke(baseObject, null);
			}

			// Reached when there is no ShouldSerialize method, when it takes parameters or when it
			// doesn't return bool. Because NonPublic is in the flags, a private method counts too.
			return true;
		}
		#endregion // ShouldSerializeValue

		#region Index

		/// <summary>
		/// Returns the index of the collection item that this instance refers to.
		/// </summary>
		public int Index
		{
			get
			{
				// The item's position in the collection when GetProperties ran; later changes to
				// the collection don't update it.
				return this.index;
			}
		}

		#endregion // Index

	}
	#endregion // CollectionItemPropertyDescriptor Class
}
