/*
 * Builds a task sequence step that assigns a value to a named task sequence variable. The
 * constructor takes the name and value and sets defaults. GetTaskSequenceVariableStep creates an
 * SMS_TaskSequence_SetVariableAction embedded object, and SetTaskSequenceVariableStep returns it.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class SetTaskSequenceVariable : TaskSequenceAction
    {
        IResultObject setTSV;
        ConnectionManagerBase connection;

        public SetTaskSequenceVariable(ConnectionManagerBase con, string name, string description, string variableName, string variableValue)
            : base(name, description)
        {
            connection = con;
            Timeout = 120;
            Enabled = true;
            ContinueOnError = false;
            SupportedEnvironmet = "WinPEandFullOS";
            VariableName = variableName;
            VariableValue = variableValue;
        }

        public string VariableName { get; set; }

        public string VariableValue { get; set; }

        public void GetTaskSequenceVariableStep()
        {
            try
            {

                setTSV = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_SetVariableAction");
                setTSV["Name"].StringValue = Name;
                setTSV["Description"].StringValue = Description;
                setTSV["VariableName"].StringValue = VariableName;
                setTSV["VariableValue"].StringValue = VariableValue;
                setTSV["Timeout"].IntegerValue = Timeout;
                setTSV["SupportedEnvironment"].StringValue = SupportedEnvironmet;
                setTSV["Enabled"].BooleanValue = Enabled;
                setTSV["ContinueOnError"].BooleanValue = ContinueOnError;
                // Conditions is passed even when it is null.
                setTSV.SetSingleItem("Condition", Conditions);
            }
            catch (Exception)
            {
                // On any failure the half-built object is dropped. SetTaskSequenceVariableStep
                // then returns null instead of a partly filled step or one from an earlier build,
                // and the exception is rethrown with its stack trace.
                setTSV = null;
                throw;
            }
        }

        public IResultObject SetTaskSequenceVariableStep()
        {
            return setTSV;
        }
    }
}
