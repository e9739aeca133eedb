using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LorviRen
{
    /// <summary>
    /// The base of every screen that cGlobal embeds in the main form's workspace. A screen is
    /// built with the shared cGlobal, lists the names of the controls it keeps centred, and hears
    /// when it is embedded and when the site changes.
    /// </summary>
    public class frmEmbeddableForm : Form
    {
        public cGlobal Global;

        /// <summary>
        /// Upper-case names of controls that Resize_Form_Controls keeps centred in their parent.
        /// </summary>
        public List<string> centered_controls = new List<string>();

        // Every control of the screen with its designed font size.
        private Dictionary<Control, float> resizing_controls = new Dictionary<Control, float>();

        /// <summary>
        /// Records the controls (and all controls within them) that Resize_Form_Controls centres and
        /// scales; called once the screen's controls are built.
        /// </summary>
        public void Initialize_Form_Resizing_Controls(Control.ControlCollection controls)
        {
            foreach (Control c in controls)
            {
                if (!resizing_controls.ContainsKey(c))
                {
                    resizing_controls.Add(c, c.Font.SizeInPoints);
                }
                Initialize_Form_Resizing_Controls(c.Controls);
            }
        }

        /// <summary>
        /// Centres the controls named in centered_controls; with scale_fonts it also sets each
        /// recorded control's font to its designed size times the control size scale.
        /// </summary>
        public void Resize_Form_Controls(bool scale_fonts = true)
        {
            float scale = Control_Size_Scale();

            foreach (KeyValuePair<Control, float> rc in resizing_controls)
            {
                Control c = rc.Key;

                if (scale_fonts)
                {
                    float size = rc.Value * scale;
                    if (Math.Abs(c.Font.SizeInPoints - size) > 0.01f)
                    {
                        c.Font = new Font(c.Font.FontFamily, size, c.Font.Style, GraphicsUnit.Point);
                    }
                }

                if (c.Parent != null && c.Name != null && centered_controls.Contains(c.Name.ToUpper()))
                {
                    c.Left = Math.Max(0, (c.Parent.ClientSize.Width - c.Width) / 2);
                }
            }
        }

        /// <summary>
        /// Control size 3, the default of the settings' Scale, is the designed size; each step up
        /// or down is an eighth larger or smaller.
        /// </summary>
        private float Control_Size_Scale()
        {
            if (Global == null)
            {
                return 1f;
            }
            return Math.Max(0.5f, 1f + (Global.Current_Control_Size - 3) * 0.125f);
        }

        /// <summary>
        /// Called each time cGlobal embeds the screen, after it is docked and sized.
        /// </summary>
        public virtual void OnEmbed()
        {
        }

        /// <summary>
        /// Called on the embedded screen when the user picks another site.
        /// </summary>
        public virtual void OnSiteChanged(string siteid)
        {
        }
    }
}
