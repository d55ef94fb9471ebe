/*
 * One update record as it appears in a reference file's update lists. XmlSerializer fills the
 * string properties. The setters for the compliance flags, size, release date and content types
 * then derive typed values, which are kept out of the XML and exposed read-only.
 */
using IXVEVO.ManageabilityData.Interfaces;
using System;
using System.Xml.Serialization;

namespace IXVEVO.ManageabilityData.RawXml
{
    public class UpdateInfoXml : IUpdateInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string Version { get; set; }
        public string Vendor { get; set; }
        public string ReleaseType { get; set; }
        private string _ssmCompliantStr;
        [XmlElement("SSMCompliant")]
        public string SsmCompliantStr
        {
            get { return _ssmCompliantStr; }
            set
            {
                _ssmCompliantStr = value;
                // True only for the text "true" in any letter case; "yes", "1", empty or missing
                // text all give false.
                SsmCompliant = !string.IsNullOrEmpty(_ssmCompliantStr) && string.Compare(_ssmCompliantStr, "true",StringComparison.CurrentCultureIgnoreCase) == 0;
            }
        }
        [XmlIgnore]
        public bool SsmCompliant { get; private set; }
        private string _dpbCompliantStr;
        [XmlElement("DPBCompliant")]
        public string DpbCompliantStr
        {
            get { return _dpbCompliantStr; }
            set
            {
                _dpbCompliantStr = value;
                DpbCompliant = !string.IsNullOrEmpty(_dpbCompliantStr) && string.Compare(_dpbCompliantStr, "true", StringComparison.CurrentCultureIgnoreCase) == 0;
            }
        }
        [XmlIgnore]
        public bool DpbCompliant { get; private set; }
        public string SilentInstall { get; set; }
        public string Url { get; set; }
        public string ReleaseNotesUrl { get; set; }
        public string CvaUrl { get; set; }
        [XmlElement("MD5")]
        public string Md5 { get; set; }
        private string _sizeStr;
        [XmlElement("Size")]
        public string SizeStr
        {
            get { return _sizeStr; }
            set
            {
                _sizeStr = value;
                // Text that isn't an unsigned integer leaves Size unchanged, which is 0 on a
                // freshly deserialized object.
                if (UInt64.TryParse(_sizeStr, out var test))
                {
                    Size = test;
                }
            }
        }
        [XmlIgnore]
        public ulong Size { get; private set; }
        private string _dateReleasedStr;
        [XmlElement("DateReleased")]
        public string DateReleasedStr
        {
            get { return _dateReleasedStr; }
            set
            {
                _dateReleasedStr = value;
                DateReleased = DateTime.MinValue;
                // Expects three dash-separated integers in year-month-day order; any other shape,
                // including empty text, leaves DateReleased at DateTime.MinValue.
                var dmy = _dateReleasedStr.Split('-');
                if (dmy.Length == 3 && Int32.TryParse(dmy[0], out var y) && Int32.TryParse(dmy[1], out var m) && Int32.TryParse(dmy[2], out var d))
                {
                    try
                    {
                        DateReleased = new DateTime(y, m, d);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        DateReleased = DateTime.MinValue;
                    }
                }
            }
        }
        [XmlIgnore]
        public DateTime DateReleased { get; private set; }
        public string SupportedLanguages { get; set; }
        [XmlElement("SupportedOS")]
        public string SupportedOses { get; set; }
        /// <summary>
        /// Supersedes, ColId and ItemId are read from attributes on the UpdateInfo element; the
        /// other properties come from child elements.
        /// </summary>
        [XmlAttribute]
        public string Supersedes { get; set; }
        [XmlAttribute]
        public string ColId { get; set; }
        [XmlAttribute]
        public string ItemId { get; set; }
        [XmlIgnore]
        public UpdateInfo.ContentType ContentTypes { get; private set; }
        [XmlElement("ContentTypes")]
        public string ContentTypeString
        {
            // When ContentTypes combines several enum names, ToString joins them with ", ".
            // Removing the spaces gives comma-separated text that the setter's Enum.TryParse reads
            // back.
            get { return ContentTypes.ToString().Replace(" ",string.Empty); }
            set
            {
                ContentTypes = UpdateInfo.ContentType.Unknown;
                // Parsing ignores case; empty or unrecognised text gives Unknown.
                if (!string.IsNullOrEmpty(value) && Enum.TryParse(value, true, out UpdateInfo.ContentType ct))
                {
                    ContentTypes = ct;
                }
            }
        }
    }
}
