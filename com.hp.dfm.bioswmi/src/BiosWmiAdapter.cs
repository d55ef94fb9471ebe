// com.hp.dfm.bioswmimik: the BIOS WMI access that the BIOS configuration provider (004) drives, answering in the
// provider's item codes. The adaptee is BiosConfigurationWmi; a write goes with the BIOS admin password (BAP) or, for
// BEAM-signed writes, with the request's "<BEAM/>" authorization string.
using System;
using System.Text;
using com.hp.dfm.bioswmi;
using com.hp.dfm.bioswmi.Models;
using com.hp.siam.models;

namespace com.hp.dfm.bioswmimik
{
    public enum AdapteeType
    {
        WmiAss,
        BeamAdapter
    }

    public abstract class BiosWmiAbstract
    {
        /// <summary>An ordered list's items, in their order.</summary>
        public abstract ItemDispositionCode GetBiosSettingValue(string settingName, out string[] values);

        /// <summary>A setting's current value, with the BIOS's code and its text.</summary>
        public abstract ItemDispositionCode GetBiosSettingValue(string settingName, out string value, out int subcode, out string subcodeInfo);
    }

    public class BiosWmiAdapter : BiosWmiAbstract
    {
        private readonly BiosConfigurationWmi adaptee = new BiosConfigurationWmi();
        private string bap = "";

        /// <param name="adapteeType">WmiAss for writes with the BIOS admin password, BeamAdapter for BEAM-signed writes
        /// (both go through BiosConfigurationWmi; the write overload called tells them apart).</param>
        public BiosWmiAdapter(AdapteeType adapteeType)
        {
        }

        /// <summary>The BIOS admin password for the writes, encoded as the server sends passwords.</summary>
        public void setBAP(string encodedBap)
        {
            bap = Decode(encodedBap);
        }

        /// <summary>A password as the server sends it: base64 of the bytes the password encoder writes (UTF-16LE).</summary>
        private static string Decode(string encodedPassword)
        {
            return Encoding.Unicode.GetString(Convert.FromBase64String(encodedPassword ?? ""));
        }

        public override ItemDispositionCode GetBiosSettingValue(string settingName, out string[] values)
        {
            return adaptee.GetBiosSettingValue(settingName, out values) ? ItemDispositionCode.Success : ItemDispositionCode.Unrecognized;
        }

        public override ItemDispositionCode GetBiosSettingValue(string settingName, out string value, out int subcode, out string subcodeInfo)
        {
            bool found = adaptee.GetBiosSettingValue(settingName, out value);
            return Disposition(found ? BiosMethodReturnCodes.Success : BiosMethodReturnCodes.NotSupported, out subcode, out subcodeInfo);
        }

        public ItemDispositionCode SetBiosSettingValue(string settingName, string value, out int subcode, out string subcodeInfo)
        {
            return Disposition(adaptee.SetBiosSettingValue(settingName, value, bap), out subcode, out subcodeInfo);
        }

        /// <summary>A BEAM-signed write: beamAuthorization is "&lt;BEAM/&gt;" and the signed authorization string.</summary>
        public ItemDispositionCode SetBiosSettingValue(string settingName, string value, string beamAuthorization, out int subcode, out string subcodeInfo)
        {
            return Disposition(adaptee.SetBiosSettingValue(settingName, value, beamAuthorization), out subcode, out subcodeInfo);
        }

        /// <summary>Sets a password setting to the new password, encoded as the server sends passwords ("" clears it).</summary>
        public ItemDispositionCode SetBiosPassword(string settingName, string encodedValue, out int subcode, out string subcodeInfo)
        {
            return Disposition(adaptee.SetBiosSettingValue(settingName, BiosPassword.FormatUTF16(Decode(encodedValue)), bap), out subcode, out subcodeInfo);
        }

        /// <summary>Success, Unrecognized when the BIOS has no such setting, else Failure; the BIOS's code is the subcode.</summary>
        private ItemDispositionCode Disposition(BiosMethodReturnCodes result, out int subcode, out string subcodeInfo)
        {
            subcode = (int)result;
            subcodeInfo = adaptee.GetSubcodeInfo(subcode);
            return result == BiosMethodReturnCodes.Success ? ItemDispositionCode.Success
                : result == BiosMethodReturnCodes.NotSupported ? ItemDispositionCode.Unrecognized : ItemDispositionCode.Failure;
        }
    }
}
