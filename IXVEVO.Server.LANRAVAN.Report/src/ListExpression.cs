// A list expression: result lists joined by And (intersection) and Or (union), grouped by parentheses;
// And binds before Or. Evaluate2 gives the resulting list, in first-seen order without repeats.
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Server.LANRAVAN.Report
{
    public class ListExpression<T>
    {
        private readonly List<object> items = new List<object>();
        private int position;

        public void Add(ConditionSelectionGroup group)
        {
            items.Add(group);
        }

        public void Add(List<T> list)
        {
            items.Add(list);
        }

        public void Add(LogicalOperator logicalOperator)
        {
            items.Add(logicalOperator);
        }

        public List<T> Evaluate2()
        {
            position = 0;
            return items.Count == 0 ? new List<T>() : EvaluateOr();
        }

        private List<T> EvaluateOr()
        {
            List<T> result = EvaluateAnd();
            while (position < items.Count && items[position] is LogicalOperator && (LogicalOperator)items[position] == LogicalOperator.Or)
            {
                position++;
                result = result.Union(EvaluateAnd()).ToList();
            }
            return result;
        }

        private List<T> EvaluateAnd()
        {
            List<T> result = EvaluateOperand();
            while (position < items.Count && items[position] is LogicalOperator && (LogicalOperator)items[position] == LogicalOperator.And)
            {
                position++;
                result = result.Intersect(EvaluateOperand()).ToList();
            }
            return result;
        }

        private List<T> EvaluateOperand()
        {
            object item = items[position++];
            if (item is ConditionSelectionGroup && (ConditionSelectionGroup)item == ConditionSelectionGroup.Start)
            {
                List<T> inner = EvaluateOr();
                if (position < items.Count && items[position] is ConditionSelectionGroup && (ConditionSelectionGroup)items[position] == ConditionSelectionGroup.End)
                {
                    position++;
                }
                return inner;
            }
            return (List<T>)item;
        }
    }
}
