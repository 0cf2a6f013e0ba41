/*
 * A Windows Forms window that relays each of its UI events to one Alms20l object, which does the
 * work. The constructor builds a Visuals around the form and then an Alms20l holding both. From
 * then on every handler just forwards a call, turning the button or text box that fired into fixed
 * zero-based indices. Six scenes and two channels per scene appear as indices 0 to 5 and 0 to 1,
 * and a third index chooses between each channel's AC and DC box.
 */
using System;
using System.Windows.Forms;

namespace ALMS20L
{

    public partial class Alms20lForm : Form
    {

        /// <summary>
        /// Created once in the constructor and never replaced, so every handler talks to the same
        /// instance.
        /// </summary>
        private Alms20l myAlms20l;

        /// <summary>
        /// Held here and also passed to Alms20l, so the form and the controller share one Visuals.
        /// </summary>
        private Visuals myVisuals;

        public Alms20lForm()
        {
            // Runs first so the designer-created controls already exist before Visuals and Alms20l
            // are given the form.
            InitializeComponent();

            myVisuals = new Visuals(this);
            // Built after myVisuals because it takes that object as an argument; reversing these
            // two lines would pass null.
            myAlms20l = new Alms20l(this, myVisuals);
        }

        private void Alms20lForm_Load(object sender, EventArgs e)
        {
            // Deferred to Load rather than the constructor, so init runs once the form and both
            // helpers are fully constructed.
            myAlms20l.init();
        }

        private void connectButton_Click(object sender, EventArgs e)
        {
            // The handler carries no state of its own; the controller keeps all state between
            // clicks.
            myAlms20l.connect_button_click();
        }

        private void scene1Button_Click(object sender, EventArgs e)
        {
            // The scene buttons pass zero-based indices, so Scene 1 maps to 0 and Scene 6 to 5.
            myAlms20l.scene_button_click(0);
        }

        private void scene2Button_Click(object sender, EventArgs e)
        {
            myAlms20l.scene_button_click(1);
        }

        private void scene3Button_Click(object sender, EventArgs e)
        {
            myAlms20l.scene_button_click(2);
        }

        private void scene4Button_Click(object sender, EventArgs e)
        {
            myAlms20l.scene_button_click(3);
        }

        private void scene5Button_Click(object sender, EventArgs e)
        {
            myAlms20l.scene_button_click(4);
        }

        private void scene6Button_Click(object sender, EventArgs e)
        {
            myAlms20l.scene_button_click(5);
        }

        private void SCN1_CH1_AC_TextBox_TextChanged(object sender, EventArgs e)
        {
            // Arguments are scene, channel and box kind, all zero-based; AC boxes pass 0 and DC
            // boxes pass 1. For example, Scene 1, Channel 1, AC gives (0, 0, 0).
            myAlms20l.percent_textbox_changed(0, 0, 0);
        }

        private void SCN1_CH1_DC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(0, 0, 1);
        }

        private void SCN1_CH2_AC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(0, 1, 0);
        }

        private void SCN1_CH2_DC_TextBox_TextChanged(object sender, EventArgs e)
        {
            // Scene 1, Channel 2, DC gives (0, 1, 1), following the same index scheme.
            myAlms20l.percent_textbox_changed(0, 1, 1);
        }

        private void SCN2_CH1_AC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(1, 0, 0);
        }

        private void SCN2_CH1_DC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(1, 0, 1);
        }

        private void SCN2_CH2_AC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(1, 1, 0);
        }

        private void SCN2_CH2_DC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(1, 1, 1);
        }

        private void SCN3_CH1_AC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(2, 0, 0);
        }

        private void SCN3_CH1_DC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(2, 0, 1);
        }

        private void SCN3_CH2_AC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(2, 1, 0);
        }

        private void SCN3_CH2_DC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(2, 1, 1);
        }

        private void SCN4_CH1_AC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(3, 0, 0);
        }

        private void SCN4_CH1_DC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(3, 0, 1);
        }

        private void SCN4_CH2_AC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(3, 1, 0);
        }

        private void SCN4_CH2_DC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(3, 1, 1);
        }

        private void SCN5_CH1_AC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(4, 0, 0);
        }

        private void SCN5_CH1_DC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(4, 0, 1);
        }

        private void SCN5_CH2_AC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(4, 1, 0);
        }

        private void SCN5_CH2_DC_TextBox_TextChanged(object sender, EventArgs e)
        {
            // The last scene's DC box for Channel 2 gives (4, 1, 1) for Scene 5; Scene 6 continues
            // the pattern with scene index 5.
            myAlms20l.percent_textbox_changed(4, 1, 1);
        }

        private void SCN6_CH1_AC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(5, 0, 0);
        }

        private void SCN6_CH1_DC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(5, 0, 1);
        }

        private void SCN6_CH2_AC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(5, 1, 0);
        }

        private void SCN6_CH2_DC_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.percent_textbox_changed(5, 1, 1);
        }

        private void SCN1_Seconds_TextBox_TextChanged(object sender, EventArgs e)
        {
            // There is one seconds box per scene, so only the scene index is passed, again
            // starting at 0 for Scene 1.
            myAlms20l.time_textbox_changed(0);
        }

        private void SCN2_Seconds_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.time_textbox_changed(1);
        }

        private void SCN3_Seconds_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.time_textbox_changed(2);
        }

        private void SCN4_Seconds_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.time_textbox_changed(3);
        }

        private void SCN5_Seconds_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.time_textbox_changed(4);
        }

        private void SCN6_Seconds_TextBox_TextChanged(object sender, EventArgs e)
        {
            myAlms20l.time_textbox_changed(5);
        }

        private void ipTextBox_TextChanged(object sender, EventArgs e)
        {
            // Fires on every edit of the IP box, including partial entries typed one character at
            // a time.
            myAlms20l.ip_textbox_changed();
        }

        private void ipTextBox_Leave(object sender, EventArgs e)
        {
            // Leave fires when focus moves off the IP box, giving the controller a separate hook
            // for the finished entry, apart from the per-keystroke calls.
            myAlms20l.ip_textbox_unfocus();
        }

    }

}
