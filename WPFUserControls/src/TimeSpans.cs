/*
 * The value of 005's WeeklyTimeSpan control. Nothing reads or writes a member of it yet (its owner,
 * the power-management wizard, is not part of this code base), so it holds none.
 */
namespace IXVEVO.Server.LANRAVAN.UI.Controls
{
    public class TimeSpans
    {
    }
}
