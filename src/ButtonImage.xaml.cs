/*
 * Wraps a button, an image and a label in one user control. The label text, the image source and
 * Click subscriptions pass straight through to the inner elements, so those elements hold all the
 * state and this class holds none.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// Interaction logic for ButtonImage.xaml
/// </summary>

namespace JaldeRo
{
    public partial class ButtonImage : UserControl
    {

        public ButtonImage()
        {
            this.DataContext = this;
            InitializeComponent();
        }

        public string ButtonContent
        {
            // The cast expects the label content to be a string or null; any other content type
            // throws InvalidCastException.
            get { return (string)this.BILabel.Content; }
            set { this.BILabel.Content = value; }
        }

        public ImageSource Source
        {
            get { return this.BIImage.Source; }
            set { this.BIImage.Source = value; }
        }

        public event RoutedEventHandler Click
        {
            add { this.BIButton.Click += value; }
            remove { this.BIButton.Click -= value; }
        }
    }
}
