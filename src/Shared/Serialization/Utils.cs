using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Infragistics.Shared.Serialization
{
	/// <summary>
	/// Helpers to write properties to and read them from serialization data.
	/// </summary>
	public sealed class Utils
	{
		private Utils()
		{
		}

		/// <summary>
		/// Adds the value under the name, wrapping a simple value in an <see cref="ObjectWrapper"/>.
		/// </summary>
		public static void SerializeProperty(SerializationInfo info, string name, object value)
		{
			if ( null != value && IsSafelySerializable(value) )
				info.AddValue(name, new ObjectWrapper(value));
			else
				info.AddValue(name, value);
		}

		/// <summary>
		/// Returns the entry's value as the specified type, or the default value when it has none or can't be converted.
		/// </summary>
		public static object DeserializeProperty(SerializationEntry entry, Type type, object defaultValue)
		{
			object value = entry.Value;

			if ( value is ObjectWrapper )
				value = ((ObjectWrapper)value).Value;

			if ( null == value )
				return defaultValue;

			if ( type.IsInstanceOfType(value) )
				return value;

			try
			{
				return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			catch ( Exception )
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Returns whether the value is null or of a simple type that any reader can deserialize.
		/// </summary>
		public static bool IsSafelySerializable(object value)
		{
			if ( null == value )
				return true;

			Type type = value.GetType();

			return type.IsPrimitive || type.IsEnum || value is string || value is decimal ||
				value is DateTime || value is TimeSpan || value is Guid;
		}
	}
}
