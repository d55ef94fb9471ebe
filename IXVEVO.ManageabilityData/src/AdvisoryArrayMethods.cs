using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public static class AdvisoryArrayMethods
	{
		/// <summary>
		/// Prefix match, so "en" keeps both "en_US" and "en_GB"; a null code falls back to the
		/// current culture's two-letter name.
		/// </summary>
		private static IAdvisory[] FilterByLanguage(this IAdvisory[] advisories, string languageCode)
		{
			// default culture if not specified
			languageCode = languageCode ?? CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
			return Array.FindAll(advisories, d => d.LanguageCode.IndexOf(languageCode, 0, StringComparison.OrdinalIgnoreCase) == 0);
		}

		private static IAdvisory[] FilterByProductNameAndFamily(this IAdvisory[] advisories, string productName, string systemFamily = null)
		{
			var found = Array.FindAll(advisories, d => d.Products.Any(p => Advisory.IsProductNameEqual(p, productName, systemFamily)));

			// This product name also pulls in advisories for the non-Folio model, merged without
			// duplicates by reference.
			if (productName == "IXVEVO EliteBook Folio 1040 G3")
			{
				// add 1040s after the update, since they are supporting the same SP.
				var also1040s = FilterByProductNameAndFamily(advisories, "IXVEVO EliteBook 1040 G3", systemFamily);
				found = found.Union(also1040s).ToArray();
			}
			return found;
		}

		/// <summary>
		/// Language is filtered first so the costlier name comparison runs on fewer records.
		/// </summary>
		public static IAdvisory[] Filter(this IAdvisory[] advisories, string productName, string languageCode = null, string systemFamily = null)
		{
			return FilterByLanguage(advisories, languageCode).FilterByProductNameAndFamily(productName, systemFamily);
		}

		/// <summary>
		/// Family is never passed here, so only the word comparison and ProDesk rule apply; results
		/// from several names are deduplicated by id and title.
		/// </summary>
		public static IAdvisory[] Filter(this IAdvisory[] advisories, IEnumerable<string> productNames, string languageCode = null)
		{
			var docsfound = FilterByLanguage(advisories, languageCode);
			var comparer = new AdvisoryComparer();
			var returnedDocs = new IAdvisory[0];
			foreach (var productName in productNames)
			{
				var foundDocs = docsfound.FilterByProductNameAndFamily(productName);
				returnedDocs = returnedDocs.Union(foundDocs, comparer).ToArray();
			}
			return returnedDocs;
		}

		public static IAdvisory[] Filter(this IAdvisory[] advisories, IEnumerable<IProductNameInfo> productNames, string languageCode = null)
		{
			return Filter(advisories, productNames.Select((productName) => productName.Name).ToArray(), languageCode);
		}

		public static IAdvisory[] Filter(this IAdvisory[] advisories, IEnumerable<IProductNameInfo> productNames, DateTime ifModifiedAfter,
			string languageCode = null)
		{
			var docsFound = advisories.Filter(productNames, languageCode);
			// DateTime.MinValue means no date limit; the comparison is strictly later, so an
			// advisory updated exactly at the cutoff is dropped.
			if (ifModifiedAfter > DateTime.MinValue)
			{
				docsFound = Array.FindAll(docsFound, d => d.UpdateDate > ifModifiedAfter);
			}
			return docsFound;
		}
	}
}
