/*
 * Builds a task sequence step that restarts the computer after showing a message for a set time.
 * The constructor defaults to the target "HD", a message timeout of 120 and both WinPE and the
 * full OS. GetRestartComputerActionStep creates an SMS_TaskSequence_RebootAction embedded object
 * from the current values. SetRestartComputerActionStep returns that object, or null before the
 * build.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class RestartComputerAction : TaskSequenceAction
    {
       IResultObject ro;
       ConnectionManagerBase connection;
        public RestartComputerAction(ConnectionManagerBase con, string name, string description, string message)
            :base(name,description)
        {
            connection = con;
            base.Name = name;
            base.Description = description;
            //General
            Enabled = true;
            ContinueOnError = false;
            SupportedEnvironmet = SupportedEnvironment.WinPEandFullOS.ToString();
            //Options
            Target = "HD";
            // MessageTimeout is separate from the inherited Timeout, which this step does not
            // write.
            MessageTimeout = 120;
            Message = message;
            Conditions = null;
        }

        public string Message { get; set; }

        public string Target { get; set; }

        public int MessageTimeout { get; set; }

        public void GetRestartComputerActionStep()
        {
            ro = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RebootAction");
            ro["Name"].StringValue = Name;
            ro["Description"].StringValue = Description;
            ro["Message"].StringValue = Message;
            ro["MessageTimeout"].IntegerValue = MessageTimeout;
            ro["Target"].StringValue = Target;
            ro["Enabled"].BooleanValue = Enabled;
            ro["ContinueOnError"].BooleanValue = ContinueOnError;
            ro["SupportedEnvironment"].StringValue = base.SupportedEnvironmet;
            ro.SetSingleItem("Condition", Conditions);
        }

        public IResultObject SetRestartComputerActionStep()
        {
            return ro;
        }
    }
}
