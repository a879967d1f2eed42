using System;

namespace Infragistics.Shared
{
	/// <summary>
	/// Handles the notification that a property of a sub-object changed.
	/// </summary>
	public delegate void SubObjectPropChangeEventHandler(SubObjectBase sender, SubObjectBase.NotifyId propId);

	/// <summary>
	/// Base class for sub-objects that tell their listeners which of their properties changed.
	/// </summary>
	public abstract class SubObjectBase : DisposableObject
	{
		/// <summary>
		/// Identifies the property that changed.
		/// </summary>
		public enum NotifyId
		{
			/// <summary>The Key property.</summary>
			Key
		}

		/// <summary>
		/// Occurs when a property of the sub-object changes.
		/// </summary>
		public event SubObjectPropChangeEventHandler SubObjectPropChanged;

		/// <summary>
		/// Raises <see cref="SubObjectPropChanged"/> for the specified property.
		/// </summary>
		/// <param name="propId">The property that changed.</param>
		protected virtual void NotifyPropChange(NotifyId propId)
		{
			SubObjectPropChangeEventHandler handler = this.SubObjectPropChanged;

			if ( null != handler )
				handler(this, propId);
		}
	}
}
