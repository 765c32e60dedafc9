/*
 * Header control with two text labels and two buttons; API and Inventura get and set label text by
 * casting Content to string, while ClickNazad and ClickOdhlasit hand subscriptions to their
 * matching buttons.
 */
using System.Windows;
using System.Windows.Threading;
using System.Web;
using System.Windows.Controls;

namespace JaldeRo
{
    public partial class TopLabel : UserControl
    {
        public TopLabel()
        {
            InitializeComponent();
        }
        public string API
        {
            get { return (string)labelAPI.Content; }
            set { labelAPI.Content = value;  }
        }
        public string Inventura
        {
            get { return (string)labelInventura.Content; }
            set { labelInventura.Content = value; }
        }

        /// <summary>
        /// Handlers attach directly to the inner button, so the sender they receive is that button,
        /// not this control.
        /// </summary>
        public event RoutedEventHandler ClickNazad
        {
            add
            {
                Nazad.Click += value;
            }
            remove
            {
                Nazad.Click -= value;
            }
        }
        public event RoutedEventHandler ClickOdhlasit
        {
            add
            {
                Odhlasit.Click += value;
            }
            remove
            {
                Odhlasit.Click -= value;
            }
        }
    }
}
