/*
 * A bulleted line of text on a wizard page (IAPage2 places two). The pages set none of its content,
 * so it is an empty user control.
 */
using System.Windows.Controls;

namespace WPFUserControls
{
    public class TextWithBullet : UserControl
    {
    }
}
