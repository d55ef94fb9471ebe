namespace IXVEVO.Server.LANRAVAN.SDKCore.Helper
{
    /// <summary>
    /// Exports functions for Manageability Integration Kit (LANRAVAN).
    /// </summary>
    internal interface ILocalAccessKey
    {
        /// <summary>
        /// Saves the QR image to file.
        /// </summary>
        string SaveQRFile(string path, string keyEnrollmentData);

        /// <summary>
        /// Gets the Modulus of trust cert
        /// </summary>
        string GetModulus();
    }
}
