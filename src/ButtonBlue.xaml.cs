/*
 * Wraps a single Button; ButtonContent reads and writes that button's caption, so Content must be
 * a Button holding a string.
 */
using System.Windows;
using System.Windows.Threading;
using System.Web;
using System.Windows.Controls;

namespace JaldeRo
{
    public partial class ButtonBlue : UserControl
    {
        public ButtonBlue()
        {
            InitializeComponent();
        }
        public string ButtonContent
        {
            get { return (string)((Button)Content).Content; }
            set { ((Button)Content).Content = value;  }
        }
    }
}
