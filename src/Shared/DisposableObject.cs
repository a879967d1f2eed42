using System;

namespace Infragistics.Shared
{
	/// <summary>
	/// Base class for objects that release their resources once, when they are disposed.
	/// </summary>
	public abstract class DisposableObject : IDisposable
	{
		private bool disposed = false;

		/// <summary>
		/// Disposes the object, calling <see cref="OnDispose"/> the first time only.
		/// </summary>
		public void Dispose()
		{
			if ( this.disposed )
				return;

			this.disposed = true;
			this.OnDispose();
		}

		/// <summary>
		/// Called when the object is disposed.
		/// </summary>
		protected virtual void OnDispose()
		{
		}
	}
}
