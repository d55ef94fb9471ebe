// A list column header's sort mark: a small triangle at the header's right edge, up when ascending, down when descending.
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace WPFUserControls
{
    public class SortAdorner : Adorner
    {
        private static readonly Geometry AscendingGeometry = Geometry.Parse("M 0 4 L 3.5 0 L 7 4 Z");
        private static readonly Geometry DescendingGeometry = Geometry.Parse("M 0 0 L 3.5 4 L 7 0 Z");

        public ListSortDirection Direction { get; private set; }

        public SortAdorner(UIElement element, ListSortDirection direction)
            : base(element)
        {
            Direction = direction;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            drawingContext.PushTransform(new TranslateTransform(AdornedElement.RenderSize.Width - 15, (AdornedElement.RenderSize.Height - 5) / 2));
            drawingContext.DrawGeometry(Brushes.Black, null, Direction == ListSortDirection.Ascending ? AscendingGeometry : DescendingGeometry);
            drawingContext.Pop();
        }
    }
}
