/*
 * User control with name and EAN labels and a PLU button; Clear blanks both labels, and Click
 * hands subscriptions straight to the button.
 */
using System.Windows;
using System.Windows.Threading;
using System.Web;
using System.Windows.Controls;

namespace JaldeRo
{
    public partial class EanNazov : UserControl
    {
        public EanNazov()
        {
            InitializeComponent();
        }

        public void Clear()
        {
            Nazov.Content = "";
            EAN.Content = "";
        }

        public event RoutedEventHandler Click
        {
            add
            {
                PLUButton.Click += value;
            }
            remove
            {
                PLUButton.Click -= value;
            }
        }
    }
}
