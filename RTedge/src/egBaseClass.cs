using System;

namespace RTedge
{
	/// <summary>
	/// Base of the engine wrapper objects. Dispose releases the managed resources once, through
	/// fnReleaseManagedObject, which a derived class overrides and chains to.
	/// </summary>
	public class egBaseClass : IDisposable
	{
		private bool bDisposed = false;

		public void Dispose()
		{
			if (bDisposed) return;
			bDisposed = true;
			fnReleaseManagedObject();
			GC.SuppressFinalize(this);
		}

		// マネージリソース開放
		protected virtual void fnReleaseManagedObject()
		{
		}
	}
}
