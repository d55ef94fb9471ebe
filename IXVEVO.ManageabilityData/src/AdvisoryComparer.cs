using System;
using System.Collections.Generic;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData
{
	/// <summary>
	/// Treats two advisories as the same when their id and title, joined, match ignoring case under
	/// the current culture.
	/// </summary>
	internal class AdvisoryComparer : IEqualityComparer<IAdvisory>
	{
		/// <summary>
		/// Returns true if the two objects are equal, otherwise returns false.
		/// </summary>
		/// <param name="doc1">The first object to compare.</param>
		/// <param name="doc2">The second object to compare.</param>
		public bool Equals(IAdvisory doc1, IAdvisory doc2)
		{
			if (doc2 == null && doc1 == null)
			{
				return true;
			}
			if (doc1 == null ^ doc2 == null)
			{
				return false;
			}

			// Joining without a separator means id "A1"+title "B" equals id "A"+title "1B".
			var str1 = doc1.DocumentId + doc1.FullTitle;
			var str2 = doc2.DocumentId + doc2.FullTitle;

			return str1.Equals(str2, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Returns a hash code for the specified object.
		/// </summary>
		/// <param name="doc">The object for which a hash code is to be returned.</param>
		/// <returns>A hash code for the specified object.</returns>
		public int GetHashCode(IAdvisory doc)
		{
			// Uses the same comparer as Equals so equal advisories always hash alike; a null doc
			// is not handled here.
			return StringComparer.CurrentCultureIgnoreCase.GetHashCode(doc.DocumentId + doc.FullTitle);
		}
	}
}
