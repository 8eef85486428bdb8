using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace IXVELIO.WPF.Controls
{
    public class SelectableTextBlock : TextBlock
    {
        public SelectableTextBlock()
        {

        }

        public delegate void TextSelectedHandler(string SelectedText);
        public event TextSelectedHandler TextSelected;

        private TextPointer StartSelectPosition, EndSelectPosition;
        private List<Inline> originalInlines;


        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Point mouseDownPos = e.GetPosition(this);

            originalInlines = new List<Inline>();
            foreach (var inline in this.Inlines)
                originalInlines.Add(inline);

            m_startPoint = mouseDownPos;

            // With snapping on, the nearest text position is used even when the point is not over
            // a character.
            StartSelectPosition = this.GetPositionFromPoint(mouseDownPos, true);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The highlight only updates while the left button is held down.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                m_endPoint = e.GetPosition(this);
                Point mouseUpPos = e.GetPosition(this);

                EndSelectPosition = this.GetPositionFromPoint(mouseUpPos, true);

                SelectedText = HighlightRange(m_startPoint, m_endPoint);
            }
        }

        public string SelectedText = "";

        Point m_startPoint;
        Point m_endPoint;

        TextRange ntr;

        private string HighlightRange(Point startPos, Point endPos)
        {
            TextPointer t1 = this.GetPositionFromPoint(startPos, true);
            TextPointer t2 = this.GetPositionFromPoint(endPos, true);

            // Clears the previous range first so that only one span is highlighted.
            // ClearAllProperties also removes any formatting that span had before.
            if (ntr != null)
                ntr.ClearAllProperties();
            ntr = new TextRange(t1, t2);
            ntr.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(Colors.Blue));
            ntr.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(Colors.White));

            return ntr.Text;
        }
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            m_endPoint = e.GetPosition(this);
            Point mouseUpPos = e.GetPosition(this);

            EndSelectPosition = this.GetPositionFromPoint(mouseUpPos, true);

            SelectedText = HighlightRange(m_startPoint, m_endPoint);

            // Raised on every mouse-up, including a plain click. Without a drag since the last
            // press, the text comes from the start point to the release point.
            if (this.TextSelected != null)
                this.TextSelected(SelectedText);

        }
    }
}
