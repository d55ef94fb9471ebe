// The bulletin report's criteria and rows: a criterion names a collection's platform and a title condition;
// a row is one advisory that the platform's advisory service returned.
using System;
using System.Collections.Generic;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.Server.LANRAVAN.Report
{
    public enum BulletinCondition
    {
        [System.ComponentModel.Description("Equal to")]
        Equal,
        [System.ComponentModel.Description("Not Equal to")]
        NotEqual,
        [System.ComponentModel.Description("Contains")]
        Contain,
        [System.ComponentModel.Description("Does not contain")]
        NotContain
    }

    [Serializable]
    public class BulletinInformation
    {
        private readonly string documentId;

        public BulletinInformation(IAdvisory advisory)
        {
            documentId = advisory.DocumentId;
            Types = string.Join(" ", advisory.TypeDetails ?? new string[0]);
            ProductCount = advisory.Products == null ? 0 : advisory.Products.Length;
            LastUpdateTime = advisory.UpdateDate;
            Title = advisory.FullTitle;
            Softpaqs = string.Join(" ", advisory.Softpaqs ?? new string[0]);
        }

        public string Types { get; }
        public int ProductCount { get; }
        public DateTime LastUpdateTime { get; }
        public string Title { get; }
        public string Softpaqs { get; }

        /// <summary>Two rows are the same advisory when id and title match, as the advisory service compares them.</summary>
        public override bool Equals(object obj)
        {
            BulletinInformation other = obj as BulletinInformation;
            return other != null && string.Equals(other.documentId + other.Title, documentId + Title, StringComparison.CurrentCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(documentId + Title);
        }
    }

    [Serializable]
    public class BulletinConditionStatement : IReportConditionStatement
    {
        public BulletinConditionStatement(ConditionSelectionGroup selectionGroup, LogicalOperator logicalOperator, string deviceCollection,
                                          ComputerProduct platform, BulletinCondition condition, string text)
        {
            SelectionGroup = selectionGroup;
            LogicalOperator = logicalOperator;
            DeviceCollection = deviceCollection;
            Platform = platform;
            Condition = condition;
            Text = text;
        }

        public ConditionSelectionGroup SelectionGroup { get; set; }
        public bool IsSelected { get; set; }
        public LogicalOperator LogicalOperator { get; set; }
        public List<LogicalOperator> LogicalOperatorList { get { return new List<LogicalOperator> { LogicalOperator.And, LogicalOperator.Or }; } }
        public string Text { get; set; }
        public bool ShowLogicalOperator { get; set; }
        public string Query { get { return Text; } }
        public bool IsPartOfGroup { get; set; }
        public string DeviceCollection { get; set; }
        public ComputerProduct Platform { get; set; }
        public BulletinCondition Condition { get; set; }
    }
}
