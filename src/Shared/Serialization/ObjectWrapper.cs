using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;



namespace Infragistics.Shared.Serialization
{
	/// <summary>
	/// A simple wrapper object used to serialize an object of unknown type.
	/// </summary>
	/// <exception cref="System.NotSupportedException"></exception>
	[Serializable]
	[ComVisibleAttribute(false)]
	public struct ObjectWrapper : IObjectReference
	{
		/// <summary>
		/// The object of unknown simple type.
		/// </summary>
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		public object objectValue; // not readonly so it can round trip the serialization process

		/// <summary>
		/// Initializes a new instance of the ObjectWrapper structure.
		/// </summary>
		/// <param name="value">An object of unknown type.</param>
		/// <exception cref="System.NotSupportedException"></exception>
		public ObjectWrapper(object value)
		{
			// Values rejected by Utils.IsSafelySerializable throw here. A default-constructed
			// wrapper holds null.
			if (!Utils.IsSafelySerializable(value))
				throw new NotSupportedException("Only simple types may be wrapped");

			this.objectValue = value;
		}

		#region IObjectReference Members

		/// <summary>
		/// On deserialization the formatter substitutes the enclosed value for the wrapper. Readers
		/// receive the raw object, not an ObjectWrapper.
		/// </summary>
		object IObjectReference.GetRealObject(StreamingContext context)
		{
			return this.objectValue;
		}

		#endregion

		/// <summary>
		/// Returns the enclosed object.
		/// </summary>
		public object Value 
		{ 
			get { return this.objectValue; }
		}

		/// <summary>
		/// Returns a string representation of the enclosed object based on its type.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{ 
			if ( this.Value != null)
				return String.Format("ObjectWrapper: Value = {0}, Type = {1}", this.Value.ToString(), this.Value.GetType().ToString()); 
			// With a null value this falls back to ValueType.ToString, which yields the struct's
			// type name.
			return base.ToString();
		}
	}
}
