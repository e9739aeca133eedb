/*
 * Shows the pleaseWait resource image centred in a white embeddable form and stores the passed
 * global object.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LorviRen
{
    public partial class frmPleaseWait : frmEmbeddableForm
    {
        public frmPleaseWait(cGlobal global)
        {
            InitializeComponent();
            Global = global;
            picAnimation.Image = Properties.Resources.pleaseWait;
        }
    }
}
