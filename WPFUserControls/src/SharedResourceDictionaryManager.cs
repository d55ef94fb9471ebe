/*
 * Keeps one ResourceDictionary in a static field shared process-wide.
 */
using System.Windows;

namespace WPFUserControls
{
	public static class SharedResourceDictionaryManager
	{
		/// <summary>
		/// Static, so every caller sees one instance; null until assigned.
		/// </summary>
		private static ResourceDictionary _toggleSwitchStyle;
	}
}
