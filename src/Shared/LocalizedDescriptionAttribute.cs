using System;
using System.ComponentModel;

namespace Infragistics.Shared
{
	/// <summary>
	/// A description whose text is read from the library's resources by its key.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		/// <summary>
		/// Initializes the attribute with the resource key of its text.
		/// </summary>
		public LocalizedDescriptionAttribute(string key) : base(SR.GetString(key))
		{
		}
	}
}
