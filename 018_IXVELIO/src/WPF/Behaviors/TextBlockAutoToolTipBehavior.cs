/*
 * Shows a TextBlock's text as its tooltip only while the text is cut off. On attach it applies
 * ellipsis trimming and binds ToolTip to the TextBlock's own Text; both steps can be turned off.
 * After that, every Text or size change measures the text with the TextBlock's font at its current
 * width. The result switches ToolTipService.IsEnabled on or off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Threading;
using System.Windows.Media;
using IXVELIO.DataTypeHandle;

namespace IXVELIO.WPF.Behaviors
{
    public class TextBlockAutoToolTipBehavior : Behavior<TextBlock>,IBehaviorCreator
    {
        /// <summary>
        /// Returns an instance with the constructor defaults; this instance's ApplyTextTrimming and
        /// UseTextAsToolTip values are not carried over.
        /// </summary>
        public Behavior Create()
        {
            return new TextBlockAutoToolTipBehavior();
        }

        public TextBlockAutoToolTipBehavior()
        {
            ApplyTextTrimming = TextTrimming.CharacterEllipsis;
            UseTextAsToolTip = true;
        }

        /// <summary>
        /// Null leaves the TextBlock's own TextTrimming as it is.
        /// </summary>
        public TextTrimming? ApplyTextTrimming { get; set; }
        public bool UseTextAsToolTip { get; set; }

        #region override
        protected override void OnAttached()
        {
            base.OnAttached();
            if (ApplyTextTrimming.HasValue)
            {
                AssociatedObject.TextTrimming = ApplyTextTrimming.Value;
            }
            if (UseTextAsToolTip)
            {
                // Binding to the element itself keeps the tooltip equal to the current text.
                AssociatedObject.SetBinding(TextBlock.ToolTipProperty,
                                         new Binding() { Path = new PropertyPath("Text"), Source = AssociatedObject });
            }

            // Invalidate is not called here; the first check happens on the first size change,
            // which comes with the first layout.
            AssociatedObject.AddValueChanged(TextBlock.TextProperty, AssociatedObject_TextChanged);
            AssociatedObject.SizeChanged += AssociatedObject_SizeChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.RemoveValueChanged(TextBlock.TextProperty, AssociatedObject_TextChanged);
            AssociatedObject.SizeChanged -= AssociatedObject_SizeChanged;
            base.OnDetaching();
        }
        #endregion

        #region event handler
        void AssociatedObject_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Invalidate();
        }

        void AssociatedObject_TextChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        #endregion

        #region logics
        private void Invalidate()
        {
            bool isTextTrimmed = CalculateIsTextTrimmed(AssociatedObject);
            // IsEnabled is switched even when UseTextAsToolTip is false, so a tooltip set
            // elsewhere also shows only while the text is trimmed.
            AssociatedObject.SetValue(ToolTipService.IsEnabledProperty, isTextTrimmed);
        }

        private static bool CalculateIsTextTrimmed(TextBlock textBlock)
        {
            Typeface typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
            var formattedText = new FormattedText(textBlock.Text,
                Thread.CurrentThread.CurrentCulture,
                textBlock.FlowDirection,
                typeface,
                textBlock.FontSize,
                textBlock.Foreground)
            {
                MaxTextWidth = textBlock.ActualWidth
            };
            // Wrapping at ActualWidth exposes trimming: a line needing 150 units in a one-line
            // block 100 wide wraps to two lines, so Height exceeds ActualHeight. MinWidth catches
            // a single word wider than the block, which cannot wrap.
            return (formattedText.Height > textBlock.ActualHeight || formattedText.MinWidth > formattedText.MaxTextWidth);
        }

        #endregion
    }
}
