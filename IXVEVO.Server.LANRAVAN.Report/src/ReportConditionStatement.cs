/*
 * Declares the model of one report condition: a LogicalOperator, a bracket marker from
 * ConditionSelectionGroup, and the text, selection flags and read-only Query that implementations
 * build. Each enum pairs its members with Description texts such as "(" and ")", and ends with
 * None.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace IXVEVO.Server.LANRAVAN.Report
{
    public enum LogicalOperator
    {
        [Description("And")]
        And,
        [Description("Or")]
        Or,
        [Description("None")]
        None
    }

    public enum ConditionSelectionGroup
    {
        [Description("(")]
        Start,
        [Description(")")]
        End,
        [Description("None")]
        None
    }

    public interface IReportConditionStatement
    {
        ConditionSelectionGroup SelectionGroup { get; set; }

        bool IsSelected { get; set; }

        LogicalOperator LogicalOperator { get; set; }

        List<LogicalOperator> LogicalOperatorList { get; }

        string Text { get; set; }

        bool ShowLogicalOperator { get; set; }

        string Query { get; }

        bool IsPartOfGroup { get; set; }
    }
}
