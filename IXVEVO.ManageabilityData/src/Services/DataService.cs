/*
 * Base of the data services: the requested source, production or pre-release data, the request
 * parameters, and the unpacking of a downloaded or local cabinet into the caller's stream.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ManageabilityData.Interfaces;
using IXVEVO.ManageabilityData.Utilities;

namespace IXVEVO.ManageabilityData.Services
{
    /// <summary>Base class for all data services</summary>
    public abstract class DataService : IDataService
    {
        private const string CabSignature = "MSCF";

        public DataSource DataSource { get; protected set; }
        public bool IsProductionData { get; protected set; }
        public IRequestParam RequestParam { get; set; }

        protected DataService(DataSource dataSource, bool useProductionData)
        {
            DataSource = dataSource;
            IsProductionData = useProductionData;
        }

        public abstract Task<bool> TestConnectionAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Writes the files of the cabinet into outStream when the content is new and without error;
        /// a failure is recorded on contentInfo. Content that is no cabinet is written as it is.
        /// </summary>
        internal void Extract(IContentInfo contentInfo, MemoryStream cabStream, Stream outStream)
        {
            if (contentInfo.HResult != 0 || !contentInfo.IsNew)
            {
                return;
            }
            try
            {
                byte[] signature = new byte[CabSignature.Length];
                cabStream.Position = 0;
                cabStream.Read(signature, 0, signature.Length);
                cabStream.Position = 0;
                if (Encoding.ASCII.GetString(signature) != CabSignature)
                {
                    cabStream.CopyTo(outStream);
                    return;
                }
                using (CabFile cabFile = new CabFile(cabStream))
                {
                    if (!cabFile.ExtractFiles(entry => entry.Data.WriteTo(outStream)))
                    {
                        throw new InvalidDataException("Cabinet extraction failed: " + contentInfo.Uri);
                    }
                }
            }
            catch (Exception ex)
            {
                contentInfo.Set(ex);
            }
        }

        internal void Extract(ContentInfo contentInfo, string cabPath, Stream outStream)
        {
            using (MemoryStream cabStream = new MemoryStream(File.ReadAllBytes(cabPath)))
            {
                Extract(contentInfo, cabStream, outStream);
            }
        }
    }
}
