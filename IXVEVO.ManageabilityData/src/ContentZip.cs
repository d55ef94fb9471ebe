using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData
{
	public abstract class ContentZip : Content, IContentZip
	{
		private bool _disposed;
		public ZipArchive ZipDoc { get; }
		public ZipArchiveEntry[] Entries { get; }

		/// <summary>
		/// The archive is opened only when the content reported success and the stream holds data;
		/// otherwise ZipDoc and Entries stay null.
		/// </summary>
		protected ContentZip(IContentInfo contentInfo, MemoryStream dataStream)
			: base(contentInfo)
		{
			if ((ContentInfo.HResult == 0) && dataStream != null && dataStream.Length > 0)
			{
				try
				{
					ZipDoc = new ZipArchive(dataStream);
					Entries = ZipDoc.Entries.ToArray();
				}
				catch (Exception ex)
				{
					// Open failures are recorded on ContentInfo instead of thrown, so callers must
					// check HResult before using Entries.
					ContentInfo.Set(ex);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					ZipDoc?.Dispose();
				}
				_disposed = true;
			}
			// Always chains to the base so DataStream is disposed too.
			base.Dispose(disposing);
		}
	}
}
