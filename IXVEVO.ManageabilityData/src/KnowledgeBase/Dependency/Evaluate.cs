// The other halves of the partial condition and dependency classes: the conditions' test against
// the target, and the dependencies' evaluation against the recommendations.
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    // The target information holds only the BIOS version and family, so these conditions have no
    // target value and pass, as a missing value does in ConditionItem.IsTrue.
    public partial class CondItemToPartitionType
    {
        public override bool IsTrue(ITargetInformation targetInfo)
        {
            return IsTrue(null, Name);
        }
    }

    public partial class CondItemQfe
    {
        public override bool IsTrue(ITargetInformation targetInfo)
        {
            return IsTrue(null, Id);
        }
    }

    public partial class CondItemSoftpaq
    {
        public override bool IsTrue(ITargetInformation targetInfo)
        {
            return IsTrueAsVersion(null, Version);
        }
    }

    public partial class CondItemSoftware
    {
        public override bool IsTrue(ITargetInformation targetInfo)
        {
            return IsTrueAsVersion(null, Version);
        }
    }
}

namespace IXVEVO.ManageabilityData.KnowledgeBase.Dependency
{
    public partial class Bios
    {
        /// <inheritdoc />
        public bool? Evaluate(IRecommendations recommendations) => ComponentDependency.Evaluate(recommendations);
    }

    public partial class Qfe
    {
        /// <inheritdoc />
        public bool? Evaluate(IRecommendations recommendations) => ComponentDependency.Evaluate(recommendations);
    }

    public partial class Softpaq
    {
        /// <inheritdoc />
        public bool? Evaluate(IRecommendations recommendations) => ComponentDependency.Evaluate(recommendations);
    }

    public partial class Software
    {
        /// <inheritdoc />
        public bool? Evaluate(IRecommendations recommendations) => ComponentDependency.Evaluate(recommendations);
    }
}
