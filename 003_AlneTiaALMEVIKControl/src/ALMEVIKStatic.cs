/*
 * A fixed text line on a form built from the scanning controls, such as the menu name above a
 * button panel. It takes no part in scanning: StaticText is the text it shows, and its bounds,
 * font and alignment are a label's.
 */
using System.Windows.Forms;

namespace AlneTia.ALMEVIKControl
{
    public class ALMEVIKStatic : Label
    {
        /// <summary>表示する文字列</summary>
        public string StaticText
        {
            get { return this.Text; }
            set { this.Text = value; }
        }
    }
}
