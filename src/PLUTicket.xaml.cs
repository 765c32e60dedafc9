/*
 * Shows one product tile whose labels switch between a poured layout and a piece layout; that mode
 * is kept only in image visibility, alcohol labels show only above 1 percent, and Click handlers
 * go straight to the inner button.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JaldeRo
{
    /// <summary>
    /// Interaction logic for PLUTicket.xaml
    /// </summary>
    public partial class PLUTicket : UserControl
    {

        public PLUTicket()
        {
            InitializeComponent();
            // Starts in piece layout, with the weight label and its image hidden.
            JeRozlievany = false;
        }

        public void Clear()
        {
            Nazov.Content = "";
            EAN.Content = "";
            Vaha.Content = "";
            Kusy.Content = "";
            Cas.Content = "";
            AlkoholPercenta.Content = "";
            // Comes after emptying the labels, so ShowAlkohol sees no percentage and hides the
            // alcohol labels.
            JeRozlievany = false;
        }

        public bool ShowAlkohol
        {
            get
            {
                try
                {
                    float alk = 0;
                    // Only the text before the first space is parsed: "40 %" gives 40 and shows
                    // the labels, while "0.5 %" or unparsable text hides them.
                    float.TryParse(((string)this.AlkoholPercenta.Content).Split(' ')[0], out alk);
                    return alk > 1.0f;
                }
                catch
                {
                    // Null or non-string Content lands here and hides the alcohol labels.
                    return false;
                }
            }
        }
        public bool JeRozlievany
        {
            // There is no backing field; the mode is read back from the image's visibility.
            get { return ImageRozlievany.Visibility == Visibility.Visible; }
            set
            {
                ImageRozlievany.Visibility = value ? Visibility.Visible : Visibility.Hidden;
                ImageKusovy.Visibility = value ? Visibility.Hidden : Visibility.Visible;
                AlkoholPercenta.Visibility = ShowAlkohol ? Visibility.Visible : Visibility.Hidden;
                Alkohol.Visibility = ShowAlkohol ? Visibility.Visible : Visibility.Hidden;
                VahaImage.Visibility = value ? Visibility.Visible : Visibility.Hidden;
                Vaha.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public string AlkoholPercent
        {
            get { return (string)AlkoholPercenta.Content; }
            set { 
                AlkoholPercenta.Content = value;
                // Recomputed so a new percentage shows or hides the alcohol labels without
                // changing the layout mode.
                AlkoholPercenta.Visibility = ShowAlkohol ? Visibility.Visible : Visibility.Hidden;
                Alkohol.Visibility = ShowAlkohol ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public event RoutedEventHandler Click
        {
            add
            {
                this.PLUButton.Click += value;
            }
            remove
            {
                this.PLUButton.Click -= value;
            }
        }

    }
}
