using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using IXVEVO.ManageabilityData.Interfaces;
using IXVEVO.ManageabilityData.RawXml;

namespace IXVEVO.ManageabilityData
{
	/// <summary>
	/// Wraps one parsed advisory record; everything except MatchingProducts is fixed at
	/// construction from the XML.
	/// </summary>
	internal class Advisory : IAdvisory
	{
		public static readonly string DocTypePcn = "Product Change Notification";
		public static readonly string DocTypePcnPcn = "Product Change Notification";
		public static readonly string DocTypeSupportInfo = "Support Information";
		public static readonly string DocTypeAdvisory = "Advisory";
		public static readonly string DocTypeAdvisoryCustomer = "Customer Advisory";
		public static readonly string DocTypeBulletin = "Bulletin";
		public static readonly string DocTypeBulletinCustomer = "Customer Bulletin";
		public static readonly string DocTypeBulletinSecurity = "Security Bulletin";
		/// <summary>
		/// Detail strings that mark an advisory as customer-facing; DocTypePcnPcn holds the same
		/// text as DocTypePcn, so a PCN needs that text both as its type and among its details.
		/// </summary>
		public static readonly string[] DocTypeDetails = { DocTypePcnPcn, DocTypeAdvisoryCustomer, DocTypeBulletinCustomer, DocTypeBulletinSecurity };
		/// <summary>
		/// Maps a group name from the advisory product list to family prefixes; notebook and x2
		/// groups share one prefix, so a family matching either group matches both.
		/// </summary>
		private static readonly ProductGroupFamilies[] ProductFamilies =
		{
			new ProductGroupFamilies("notebook pcs", new []{"103C_5336AN"}),
			new ProductGroupFamilies("desktop pcs", new []{"103C_53307F"}),
			new ProductGroupFamilies("point of sale systems", new []{"103C_5330US"}),
			new ProductGroupFamilies("thin clients", new []{"103C_53302C"}),
			new ProductGroupFamilies("workstations", new []{"103C_53335X"}),
			new ProductGroupFamilies("x2 pcs", new []{"103C_5336AN"}),
		};
		private static readonly string[] ProductNameIgnoreWords = { "hp", "bundle" };
		/// <summary>
		/// Tags are removed as substrings before splitting, so longer tags that contain shorter
		/// ones must not be shadowed by an earlier shorter entry.
		/// </summary>
		private static readonly string[] ProductNameIgnoreTags =
		{
			"notebook pc", "mobile workstation", "desktop mini pc", "microtower pc", "small form factor pc",
			"tower pc", "all-in-one pc", "all-in-one business pc", "base model", "(energy star)", "limited edition",
			"special edition", "(with pci slot)", "tablet", "folio", "model 5810"
		};
		private static readonly char[] ProductNameSeparators = { ' ', ',', ':', ';', '-', '(', ')' };
		private readonly string _objectName;

		public string DocumentId { get; }
		public string DocType { get; }
		public string[] TypeDetails { get; }
		public string FullTitle { get; }
		public string LanguageCode { get; }
		public DateTime UpdateDate { get; }
		public string[] Products { get; }
		public string[] Oses { get; }
		public string[] Softpaqs { get; }
		/// <summary>
		/// Starts empty so SetMatchingProductNames can union into it without a null check.
		/// </summary>
		public string[] MatchingProducts { get; private set; } = new string[0];

		internal Advisory(AdvisoryXml xmlDoc)
		{
			_objectName = xmlDoc.ObjectName;
			DocumentId = xmlDoc.OriginalDocId;
			DocType = xmlDoc.DocType;
			TypeDetails = xmlDoc.TypeDetails.Names;
			FullTitle = xmlDoc.FullTitle;
			LanguageCode = xmlDoc.LanguageCode;
			UpdateDate = xmlDoc.UpdateDate;
			Products = xmlDoc.Products.Names;
			Oses = xmlDoc.OSes.Names;
			Softpaqs = xmlDoc.Softpaqs.Names;
		}

		/// <summary>
		/// Accumulates across calls: names already matched are kept and duplicates are dropped by
		/// Union.
		/// </summary>
		internal void SetMatchingProductNames(string[] productNamesToMatch, IPlatform platform)
		{
			MatchingProducts = MatchingProducts.Union(Array.FindAll(productNamesToMatch, platform.Contains)).ToArray();
		}

		/// <summary>
		/// Compares names case-insensitively after trimming; when a family is given, a group-level
		/// name such as "... desktop pcs" is decided by family prefix alone and never reaches the
		/// word comparison.
		/// </summary>
		internal static bool IsProductNameEqual(string cdsProdName, string targetProdName, string family)
		{
			cdsProdName = cdsProdName.Trim().ToLower();
			targetProdName = targetProdName.Trim().ToLower();

			if (!string.IsNullOrEmpty(family))
			{
				foreach (var group in ProductFamilies)
				{
					// A name like "hp elitebook notebook pcs" matches when the target starts with
					// "hp elitebook " (group name stripped), or when it is exactly the bare group
					// name.
					if (cdsProdName.Length > group.Name.Length && cdsProdName.EndsWith(group.Name) &&
						    (targetProdName.StartsWith(cdsProdName.Replace(group.Name, string.Empty)) ||
						    (targetProdName.Contains("prodesk") && cdsProdName.Contains("business desktop"))) ||
					    cdsProdName == group.Name)
					{
						// Returns on the first matching group, so group order decides the outcome
						// when several groups could match.
						return group.Families.Any(fam => family.IndexOf(fam, 0, StringComparison.CurrentCultureIgnoreCase) == 0);
					}
				}
			}
			else
			{
				// Without a family, the generic business desktop entry still covers every ProDesk
				// target.
				if (targetProdName.Contains("prodesk") && cdsProdName.Equals("hp business desktop pcs"))
				{
					return true;
				}
			}

			// Word order is ignored: "hp elitebook 840 g3 notebook pc" and "elitebook g3 840" both
			// reduce to {elitebook, 840, g3} and compare equal.
			var cdsProdNameWords = SanitizeProductName(cdsProdName, out cdsProdName);
			var targetProdNameWords = SanitizeProductName(targetProdName, out targetProdName);
			if(cdsProdNameWords.Length == targetProdNameWords.Length)
			{
				return cdsProdNameWords.OrderBy(a => a).SequenceEqual(targetProdNameWords.OrderBy(b => b), StringComparer.CurrentCultureIgnoreCase);
			}
			return false;
		}

		/// <summary>
		/// Inputs are already lower-cased by the caller, which the case-sensitive Replace and
		/// ignore-word check rely on.
		/// </summary>
		private static string[] SanitizeProductName(string prodName, out string sanitizedName)
		{
			foreach (var tag in ProductNameIgnoreTags)
			{
				prodName = prodName.Replace(tag, string.Empty);
			}
			var words = prodName.Split(ProductNameSeparators, StringSplitOptions.RemoveEmptyEntries).Where(word => !ProductNameIgnoreWords.Contains(word)).ToArray();
			sanitizedName = string.Join(" ", words);
			return words;
		}

		public bool IsCustomerAdvisory =>
			string.Compare(DocType, DocTypeAdvisory, StringComparison.OrdinalIgnoreCase) == 0 &&
			TypeDetails.Contains(DocTypeAdvisoryCustomer, StringComparer.OrdinalIgnoreCase);

		public bool IsProductChangeNotification =>
			string.Compare(DocType, DocTypePcn, StringComparison.OrdinalIgnoreCase) == 0 &&
			TypeDetails.Contains(DocTypePcnPcn, StringComparer.OrdinalIgnoreCase);

		public bool IsBulletin =>
			(string.Compare(DocType, DocTypeBulletin, StringComparison.OrdinalIgnoreCase) == 0 || 
			 string.Compare(DocType, DocTypeBulletinSecurity, StringComparison.OrdinalIgnoreCase) == 0) && 
			(TypeDetails.Contains(DocTypeBulletinCustomer, StringComparer.OrdinalIgnoreCase) ||
			 TypeDetails.Contains(DocTypeBulletinSecurity, StringComparer.OrdinalIgnoreCase));

		public string WebLink()
		{
			// Expects codes shaped like "en_US"; a code without an underscore yields no link.
			var items = LanguageCode.Split('_');
			if (items.Length > 1)
			{
				// Region comes first in the path, so "en_US" becomes "us-en".
				return string.Format("https://support.example/{0}-{1}/document/{2}", items[1].ToLower(), items[0].ToLower(), _objectName.ToLower());
			}
			return null;
		}

		private class ProductGroupFamilies
		{
			public readonly string Name;
			public readonly string[] Families;
			public ProductGroupFamilies(string prodGroup, string[] families)
			{
				Name = prodGroup;
				Families = families;
			}
		}
	}
}
