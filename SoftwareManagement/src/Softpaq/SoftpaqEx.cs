using SoftwareManagement.Softpaq.ProductLine;
using System;
using System.Xml.Serialization;

namespace SoftwareManagement.Softpaq
{
    /// <summary>
    /// Extends the catalogue entry with a downloaded flag that is written as an XML attribute and
    /// raises change notification for bindings.
    /// </summary>
    public class SoftpaqEx : SoftpaqType
    {
        private bool _isDownloaded = false;

        [XmlAttribute]
        public bool IsDownloaded
        {
            get
            {
                return _isDownloaded;
            }
            set
            {
                _isDownloaded = value;
                RaisePropertyChanged("IsDownloaded");
            }
        }

        public SoftpaqEx()
        {
            IsDownloaded = false;
        }

        /// <summary>
        /// Copies each listed field from an existing entry; any other members of the base keep
        /// their defaults. List values are assigned by reference, not duplicated.
        /// </summary>
        public SoftpaqEx(SoftpaqType softpaq)
        {
            this.IsDownloaded = false;
            this.Name = softpaq.Name;
            this.Version = softpaq.Version;
            this.Category = softpaq.Category;
            this.DateReleased = softpaq.DateReleased;
            this.Size = softpaq.Size;
            this.Purpose = softpaq.Purpose;
            this.Id = softpaq.Id;
            this.SilentInstall = softpaq.SilentInstall;
            this.SSMCompliant = softpaq.SSMCompliant;
            this.Url = softpaq.Url;
            this.ReleaseNotesUrl = softpaq.ReleaseNotesUrl;
            this.CvaFileUrl = softpaq.CvaFileUrl;
            this.SupportedLanguages = softpaq.SupportedLanguages;
            this.SupportedOS = softpaq.SupportedOS;
        }
    }
}
