using System;
using System.Globalization;
using System.Resources;

namespace Infragistics.Shared
{
	/// <summary>
	/// Gives the library's texts, read from the resources embedded beside this class (SR.resx).
	/// </summary>
	internal sealed class SR
	{
		private static readonly ResourceManager resources = new ResourceManager(typeof(SR));

		private SR()
		{
		}

		/// <summary>
		/// Returns the text stored under the specified name.
		/// </summary>
		public static string GetString(string name)
		{
			return resources.GetString(name, CultureInfo.CurrentUICulture);
		}

		/// <summary>
		/// Returns the text stored under the specified name with its placeholders filled from the arguments.
		/// </summary>
		public static string GetString(string name, params object[] args)
		{
			return String.Format(CultureInfo.CurrentCulture, GetString(name), args);
		}
	}
}
