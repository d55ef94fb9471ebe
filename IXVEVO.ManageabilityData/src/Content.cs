using System.IO;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData
{
	/// <summary>
	/// Document class
	/// </summary>
	public abstract class Content : IContent
	{
		/// <summary>
		/// Guards against disposing the stream twice when Dispose is called repeatedly.
		/// </summary>
		private bool _disposed;

		public IContentInfo ContentInfo { get; }
		public StreamReader DataStream { get; protected set; }


		protected Content(IContentInfo contentInfo)
		{
			ContentInfo = contentInfo;
		}

		/// <summary>
		/// Only managed resources are released, and only when called from Dispose rather than a
		/// finalizer.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					DataStream?.Dispose();
				}
				_disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
	}
}
