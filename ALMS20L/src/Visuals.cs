/*
 * Finds Windows Forms controls on a form by building their Name strings from zero-based indices,
 * then reads or writes their Text and Enabled properties. Every accessor goes through get_control,
 * which searches the form's whole control tree on each call and takes the first match; the TextBox
 * getters cast that result. The enable and disable loops assume six scenes, each with a button, a
 * name box, a seconds box and four percent boxes (two channels, each with AC and DC).
 */
using System.Windows.Forms;

namespace ALMS20L
{
    public class Visuals
    {
        /// <summary>
        /// The only state; nothing is cached, so each accessor repeats the search.
        /// </summary>
        Alms20lForm myForm;
        public Visuals(Alms20lForm myForm)
        {
            this.myForm = myForm;
        }
        public Control get_control(string id)
        {
            // Passing true also searches nested containers. If no control has this name, the
            // returned array is empty and indexing it throws IndexOutOfRangeException; if several
            // match, the first one found is used.
            Control result = this.myForm.Controls.Find(id, true)[0];
            return result;
        }
        public TextBox get_textbox(string id)
        {
            // Throws InvalidCastException if the control with this name is not a TextBox.
            TextBox result = (TextBox)get_control(id);
            return result;
        }
        public TextBox get_device_textbox()
        {
            TextBox result = get_textbox("deviceTextBox");
            return result;
        }
        public string get_device_textbox_text()
        {
            string result = get_device_textbox().Text;
            return result;
        }
        public void set_device_textbox_text(string text)
        {
            get_device_textbox().Text = text;
        }

        public Control get_scene_button(int index) // zero based index
        {
            // Index 0 builds "scene1Button", and index 5 builds "scene6Button".
            string id = "scene" + (index + 1) + "Button";
            Control result = get_control(id);
            return result;
        }
        public void set_scene_button_text(int index, string text)
        {
            get_scene_button(index).Text = text;
        }
        public void disable_scene_buttons()
        {
            // The count of six is fixed here. If a button is missing, get_control throws partway
            // through and leaves the earlier buttons already disabled.
            for (int index = 0; index < 6; index++)
            {
                get_scene_button(index).Enabled = false;
            }
        }
        public void enable_scene_buttons()
        {
            for (int index = 0; index < 6; index++)
            {
                get_scene_button(index).Enabled = true;
            }
        }

        public TextBox get_name_textbox(int index)
        {
            string id = "name" + (index + 1) + "TextBox"; // index is zero based -- id uses ones
            TextBox result = get_textbox(id);
            return result;
        }
        public string get_name_textbox_text(int index)
        {
            string result = get_name_textbox(index).Text;
            return result;
        }
        public void set_name_textbox_text(int index, string text)
        {
            get_name_textbox(index).Text = text;
        }
        public void disable_name_textboxes()
        {
            for (int index = 0; index < 6; index++)
            {
                get_name_textbox(index).Enabled = false;
            }
        }
        public void enable_name_textboxes()
        {
            for (int index = 0; index < 6; index++)
            {
                get_name_textbox(index).Enabled = true;
            }
        }

        public TextBox get_percent_textbox(int index, int chan, int ac_dc) // zero based index
        {
            string scene = "SCN" + (index + 1);
            string channel = "CH" + (chan + 1);
            string source = "DC";
            // Only 0 selects AC; any other value, such as 1 or 7, selects DC.
            if (ac_dc == 0) source = "AC";
            // Index 2, chan 1, ac_dc 0 builds "SCN3_CH2_AC_TextBox".
            string id = scene + "_" + channel + "_" + source + "_TextBox";
            TextBox result = get_textbox(id);
            return result;
        }
        public string get_percent_textbox_text(int index, int chan, int ac_dc) // zero based index
        {
            string result = get_percent_textbox(index, chan, ac_dc).Text;
            return result;
        }
        public void set_percent_textbox_text(int index, int chan, int ac_dc, string text) // zero based index
        {
            get_percent_textbox(index, chan, ac_dc).Text = text;
        }
        public void disable_percent_textboxes()
        {
            for (int index = 0; index < 6; index++)
            {
                // These four calls cover channels 0 and 1 crossed with AC and DC, so each scene's
                // four boxes are changed.
                get_percent_textbox(index, 0, 0).Enabled = false;
                get_percent_textbox(index, 0, 1).Enabled = false;
                get_percent_textbox(index, 1, 0).Enabled = false;
                get_percent_textbox(index, 1, 1).Enabled = false;
            }
        }
        public void enable_percent_textboxes()
        {
            for (int index = 0; index < 6; index++)
            {
                get_percent_textbox(index, 0, 0).Enabled = true;
                get_percent_textbox(index, 0, 1).Enabled = true;
                get_percent_textbox(index, 1, 0).Enabled = true;
                get_percent_textbox(index, 1, 1).Enabled = true;
            }
        }

        public TextBox get_seconds_textbox(int index)
        {
            // Index 0 builds "SCN1_Seconds_TextBox".
            string id = "SCN" + (index + 1) + "_Seconds_TextBox"; // index is zero based -- id uses ones
            TextBox result = get_textbox(id);
            return result;
        }
        public string get_seconds_textbox_text(int index)
        {
            string result = get_seconds_textbox(index).Text;
            return result;
        }
        /// <summary>
        /// Despite the name, this writes the same seconds box that get_seconds_textbox_text reads.
        /// </summary>
        public void set_time_textbox_text(int index, string text)
        {
            get_seconds_textbox(index).Text = text;
        }
        public void disable_time_textboxes()
        {
            for (int index = 0; index < 6; index++)
            {
                get_seconds_textbox(index).Enabled = false;
            }
        }
        public void enable_time_textboxes()
        {
            for (int index = 0; index < 6; index++)
            {
                get_seconds_textbox(index).Enabled = true;
            }
        }
    }
}
