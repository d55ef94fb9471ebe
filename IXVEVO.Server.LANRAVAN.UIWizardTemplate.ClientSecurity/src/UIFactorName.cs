/*
 * Display names of the credential factors as they appear in credential tuple slots;
 * IntelAuthenticate uses them as keys of uiFactorMapping and compares each slot against
 * NoCredential to find empty slots.
 */
namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    class UIFactorName
    {
        public const string Password = "Password";
        public const string FingerPrint = "Fingerprint";
        public const string SmartCard = "Smart Card";
        public const string SpareKey = "Spare Key";
        public const string ContactlessCard = "Contactless Card";
        public const string PIN = "PIN";
        public const string ProximityCard = "Proximity Card";
        public const string Bluetooth = "Bluetooth";
        public const string VirtualSmartCard = "Virtual Smart Card";
        public const string RSASecureID = "RSA SecureID";

        public const string IAPin = "Intel PIN";
        public const string IABluetooth = "Intel Bluetooth";
        public const string IAFingerPrint = "Intel Fingerprint";
        public const string IAFaceID = "Intel Face";

        /// <summary>
        /// Marks an empty tuple slot and maps to an empty definition name.
        /// </summary>
        public const string NoCredential = "No credential at all";
    }
}
