/*
 * Builds a group step that holds a list of already built child steps, which may include other
 * groups. The constructor replaces a null step list with an empty one. CreateGroupStep creates an
 * SMS_TaskSequence_Group embedded object, fills it and returns it. GetGroupStep returns the same
 * object later, or null before the first build.
 */
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class TaskSequenceGroup : TaskSequenceAction
    {
        public IResultObject groupObject;
        private ConnectionManagerBase connection;
        
        public TaskSequenceGroup(ConnectionManagerBase con, string name, string description, List<IResultObject> steps)
            :base(name,description)
        {
            this.connection = con;
            base.Name = name;
            base.Description = description;
            if (steps == null)
            {
                this.Steps = new List<IResultObject>();
            }
            else
            {
                // The caller's list is kept, not copied, so steps added to it before
                // CreateGroupStep are included.
                this.Steps = steps;
            }
            base.Enabled = true;
            base.ContinueOnError = false;
        }

        public List<IResultObject> Steps { get; set; }

        public IResultObject CreateGroupStep()
        {
            groupObject = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Group");
            groupObject["Name"].StringValue = base.Name;
            groupObject["Description"].StringValue = Description;
            groupObject["Enabled"].BooleanValue = Enabled;
            groupObject["ContinueOnError"].BooleanValue = ContinueOnError;
            // Unlike the other steps, this one assigns the condition through ObjectValue instead
            // of SetSingleItem.
            groupObject["Condition"].ObjectValue = Conditions;

            groupObject.SetArrayItems("Steps", Steps);
            return groupObject;
        }

        public IResultObject GetGroupStep()
        {
            return groupObject;
        }
    }
}
