using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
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
        // The block's text while it shows the copies of originalInlines that the highlight is
        // drawn on; other text means the inlines were replaced since.
        private string copiesText;


        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Point mouseDownPos = e.GetPosition(this);

            // While the block shows the copies of the last highlight, the inlines saved before
            // it are kept.
            if (copiesText == null || new TextRange(this.ContentStart, this.ContentEnd).Text != copiesText)
            {
                originalInlines = new List<Inline>();
                foreach (var inline in this.Inlines)
                    originalInlines.Add(inline);
            }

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
            // The highlight is drawn on fresh copies of the saved inlines, so only one span is
            // highlighted and the saved inlines keep their own formatting. Inlines not saved at
            // mouse-down (the press began outside the block) are saved here.
            if (copiesText == null || new TextRange(this.ContentStart, this.ContentEnd).Text != copiesText)
                originalInlines = new List<Inline>(this.Inlines);
            this.Inlines.Clear();
            foreach (var inline in originalInlines)
                this.Inlines.Add((Inline)XamlReader.Parse(XamlWriter.Save(inline)));
            copiesText = new TextRange(this.ContentStart, this.ContentEnd).Text;

            TextPointer t1 = this.GetPositionFromPoint(startPos, true);
            TextPointer t2 = this.GetPositionFromPoint(endPos, true);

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
