/*
 * Wraps a text box with a unit label kept just after the typed text and an image that marks
 * read-only mode. On each focus, the text turns dark gray. The first key press after focus clears
 * the existing text, as if it were a placeholder, and restores the saved colour. LostFocus also
 * restores that colour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace JaldeRo
{
    /// <summary>
    /// Interaction logic for TextBoxRound.xaml
    /// </summary>                                 
    public partial class TextBoxRound : UserControl
    {
        private bool PlaceHolderPersist = true;
        /// <summary>
        /// Holds the foreground to restore; each GotFocus overwrites it with the current brush.
        /// </summary>
        private Brush ForegroundPersist = Brushes.White;

        public TextBoxRound()
        {
            InitializeComponent();
            ImageReadOnly.Visibility = Visibility.Hidden;
        }

        public string Text
        {
            get { return this.TextContent.Text; }
            set { this.TextContent.Text= value; }
        }

        public string Unit
        {
            get { return (string)this.LabelContent.Content; }
            set { this.LabelContent.Content = value; }
        }

        public Brush BorderBrush2
        {
            get { return this.TextContent.BorderBrush; }
            set { this.TextContent.BorderBrush = value; }
        }

        public bool IsReadOnly
        {
            get { return this.TextContent.IsReadOnly; }
            set
            {
                this.TextContent.IsReadOnly = value;
                this.ImageReadOnly.Visibility = (this.TextContent.IsReadOnly ? Visibility.Visible : Visibility.Hidden);
            }
        }

        public Size MeasureString(string s)
        {
            // Uses the text box's font size but the TextBlock's default font family. Unlimited
            // space gives the text's natural single-line width.
            TextBlock tb = new TextBlock() { Text = s, FontSize = this.TextContent.FontSize };
            tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return tb.DesiredSize;
        }

        private void ButtonTextChanged(object sender, TextChangedEventArgs e)
        {
            // The label moves only when a unit is set. Its left margin is the width of the text
            // plus a space, plus 30, truncated: a measured width of 40.4 gives a margin of 70.
            if (this.LabelContent != null && (string)this.LabelContent.Content != "")
            {
                System.Windows.Size sz = this.MeasureString(this.TextContent.Text+" ");
                this.LabelContent.Margin = new Thickness((int)(sz.Width + 30), 2, 0, 2);
            }
        }

        private void TextContent_GotFocus(object sender, RoutedEventArgs e)
        {
            PlaceHolderPersist = true;
            // Saving the brush before switching to gray lets LostFocus and the first key press put
            // it back.
            ForegroundPersist = TextContent.Foreground;
            TextContent.Foreground = Brushes.DarkGray;
        }

        private void TextContent_LostFocus(object sender, RoutedEventArgs e)
        {
            TextContent.Foreground = ForegroundPersist;
        }

        private void TextContent_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key that reaches this handler clears the text once per focus, not only a
            // printable character. Read-only boxes keep their text.
            if (PlaceHolderPersist && !IsReadOnly)
            {
                PlaceHolderPersist = false;
                TextContent.Text = "";
                TextContent.Foreground = ForegroundPersist;
            }
        }
    }
}
