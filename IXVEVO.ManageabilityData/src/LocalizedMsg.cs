using System.Threading;
using System.Xml.Serialization;

namespace IXVEVO.ManageabilityData
{
	public class LocalizedMsg
	{
		/// <summary>
		/// Localized message to display to the user.
		/// </summary>
		[XmlIgnore]
		public string DisplayMsg { get; private set; }

		/// <summary>
		/// Key used to look up the actual value in the String Table dictionary.
		/// </summary>
		public string StringId { get; set; }

		/// <summary>
		/// Default error message (in English) if the user-specified language cannot be found.
		/// </summary>
		public string DefMsg { get; set; }

		/// <summary>
		/// List of localized names/messages embedded in the plan XML file.
		/// </summary>
		[XmlElement("Local")]
		public Localization[] Locals { get; set; }

		/// <summary>
		/// Localizes the name and message by looking them up in the globally available String Table with the specified culture.
		/// </summary>
		/// <remarks>
		/// If the String Table isn't found or doesn't contain the appropriate language code, then the name and message are set to the default English values.
		/// </remarks>
		public void Localize()
		{
			// The resource lookup runs only when all three inputs exist; a missing key leaves
			// DisplayMsg null and falls to DefMsg.
			if (StringId != null && Client.Instance.ResourceManager != null && Client.Instance.CultureInfo != null)
			{
				DisplayMsg = Client.Instance.ResourceManager.GetString(StringId, Client.Instance.CultureInfo);
			}
			// DisplayMsg is not reset first, so a value from an earlier call is kept when the
			// lookup is skipped.
			if (DisplayMsg == null)
			{
				DisplayMsg = DefMsg;
			}

			// If we couldn't find a matching object in the String Table, then use the Plan XML localized values.
			if (Locals == null) return;
			// An embedded entry for the current thread's two-letter language overrides both the
			// resource and the default text; the first match wins.
			foreach (var items in Locals)
			{
				// We check the 2-letter code against the current thread cultures
				if (string.Compare(items.Id.Trim(), Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName, System.StringComparison.OrdinalIgnoreCase) == 0)
				{
					DisplayMsg = items.Msg;
					break;
				}
			}
		}

		public class Localization
		{
			public string Id { get; set; }
			public string Msg { get; set; }
		}
	}
}
