/*
 * Builds a task sequence step that enables BitLocker with a protector Mode, a recovery password
 * option, and an optional PIN and startup key drive. The constructor defaults to TPM mode with the
 * AD recovery option. GetEnableBitlocker first settles the mutually exclusive settings on the
 * object itself, then creates an SMS_TaskSequence_EnableBitLockerAction embedded object, which
 * SetEnableBitlocker returns. Because this settling writes back to the properties, a build can
 * clear Mode, TargetDrive, PIN or StartupKeyDrive for every later build too.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class EnableBitlocker : TaskSequenceAction
    {
        IResultObject ebObject;
        ConnectionManagerBase connection;

        public EnableBitlocker(ConnectionManagerBase con, string name, string description)
            :base(name,description)
        {
            connection = con;
            Mode = RecoveryPasswordMode.TPM;
            ContinueOnError = false;
            CreateRecoverPassword = RecoveryPasswordOptions.AD_OPTION;
            Enabled = true;
            PIN = null;
            StartupKeyDrive = null;
            SupportedEnvironmet = "FullOS";
            TargetDrive = null;
            WaitForEncryption = false;
        }

        public string CreateRecoverPassword { get; set; }

        public string Mode { get; set; }

        public string PIN { get; set; }

        public string StartupKeyDrive { get; set; }

        public string TargetDrive { get; set; }

        public bool WaitForEncryption { get; set; }


        public void GetEnableBitlocker()
        {
            // A set TargetDrive wins over Mode. Mode is cleared, so the Mode block and the PIN and
            // key writes below are skipped. Example: TargetDrive "D:" with the default TPM mode
            // builds a step with Mode null and TargetDrive D:.
            if (TargetDrive != null)
            {
                Mode = null;
            }

            if (Mode != null)
            {
                TargetDrive = null;
                // The PIN is kept only for the TPMAndPIN mode, and every other mode discards it.
                if (!(Mode.Equals(RecoveryPasswordMode.TPMAndPIN)))
                {
                    PIN = null;
                }
            }

            ebObject = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_EnableBitLockerAction");
            ebObject.SetSingleItem("Condition", Conditions);
            ebObject["ContinueOnError"].BooleanValue = ContinueOnError;
            ebObject["CreateRecoveryPassword"].StringValue = CreateRecoverPassword;
            ebObject["Description"].StringValue = Description;
            ebObject["Enabled"].BooleanValue = Enabled;
            ebObject["Name"].StringValue = Name;
            ebObject["SupportedEnvironment"].StringValue = SupportedEnvironmet;
            ebObject["TargetDrive"].StringValue = TargetDrive;
            ebObject["Mode"].StringValue = Mode;

            if (Mode != null)
            {
                // The startup key drive is written only for the Key and TPMAndKey modes. For any
                // other mode the property is cleared instead.
                if (Mode.Equals(RecoveryPasswordMode.Key) || Mode.Equals(RecoveryPasswordMode.TPMAndKey))
                {
                    ebObject["StartupKeyDrive"].StringValue = StartupKeyDrive;
                }
                else
                {
                    StartupKeyDrive = null;
                }

                if (Mode.Equals(RecoveryPasswordMode.TPMAndPIN))
                {
                    ebObject["PIN"].StringValue = PIN;
                }
            }

            ebObject["Timeout"].IntegerValue = Timeout;
            ebObject["WaitForEncryption"].BooleanValue = WaitForEncryption;
        }

        public IResultObject SetEnableBitlocker()
        {
            return ebObject;
        }
    }
}
