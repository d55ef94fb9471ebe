/*
 * The header strip at the top of a wizard page (WorkWiseUserControl2 places it above its
 * switches). The pages set none of its content, so it is an empty user control.
 */
using System.Windows.Controls;

namespace WPFUserControls
{
    public class PageHeader2 : UserControl
    {
    }
}
