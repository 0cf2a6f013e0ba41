/*
 * Drives a six-scene device panel over Telnet on port 23, keeping the form's text boxes in step
 * with the device. init sets placeholders and length limits, and connect_button_click reads the
 * device name and then each scene's name and values; only after that does it enable the scene
 * controls and set is_init. Every request goes through telnet_send, which opens a new connection,
 * sends one command line, reads one reply line and closes. A reply counts only if it starts with
 * the command echoed with slashes instead of pipes. After is_init, editing a scene's values turns
 * its button into a SAVE button through button_modes; saving writes the values and then reads the
 * scene back to clear that state.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using JallaLin;

namespace ALMS20L
{
    public class Alms20l
    {
        private Alms20lForm      myForm    = null;
        private Visuals          myVisuals = null;
        private bool             is_init   = false;
        /// <summary>
        /// One flag per scene: false makes the scene button recall the scene, true makes it write
        /// the edited values to the device.
        /// </summary>
        private bool[]           button_modes = new bool[6];
        /// <summary>
        /// Address of the last successful Connect; scene buttons send here, not to whatever the
        /// address box holds now.
        /// </summary>
        private string           saved_ip     = string.Empty;

        public Alms20l(Alms20lForm myForm, Visuals myVisuals)
        {
            this.myForm    = myForm;
            this.myVisuals = myVisuals;
        }

        /// <summary>
        /// Writes placeholders, length limits (3 digits per percent, 2 per seconds) and white
        /// backgrounds into every box, and clears all save flags.
        /// </summary>
        public void init()
        {
            myVisuals.get_control("versionLabel").Text = "Version 2019-10-22";

            Button    connectButton  = (Button)myVisuals.get_control("connectButton");
            TextBox   ipTextBox      = myVisuals.get_textbox("ipTextBox");
            ipTextBox.Text        = "192.168.10.31";
            ipTextBox.MaxLength   = 15;
            ipTextBox.BackColor   = Color.White;

            TextBox   deviceTextBox  = myVisuals.get_textbox("deviceTextBox");
            deviceTextBox.Text       = "...";
            deviceTextBox.ReadOnly   = true;
            deviceTextBox.BackColor  = Color.White;
            deviceTextBox.Enabled    = false;

            for (int index=0; index<6; index++)
            {
                button_modes[index] = false;

                TextBox name_textbox = myVisuals.get_name_textbox(index);
                name_textbox.Text                   = "...";
                name_textbox.ReadOnly               = true;
                name_textbox.BackColor              = Color.White;

                // Each scene has four percent boxes addressed by two 0/1 subscripts. Because
                // is_init is still false, the change methods leave these boxes unmarked during the
                // fills.
                TextBox percentInput0_textbox = myVisuals.get_percent_textbox(index, 0, 0);
                percentInput0_textbox.Text            = "...";
                percentInput0_textbox.MaxLength       = 3;
                percentInput0_textbox.BackColor       = Color.White;

                TextBox percentInput1_textbox = myVisuals.get_percent_textbox(index, 0, 1);
                percentInput1_textbox.Text            = "...";
                percentInput1_textbox.MaxLength       = 3;
                percentInput1_textbox.BackColor       = Color.White;

                TextBox percentOutput0_textbox = myVisuals.get_percent_textbox(index, 1, 0);
                percentOutput0_textbox.Text            = "...";
                percentOutput0_textbox.MaxLength       = 3;
                percentOutput0_textbox.BackColor       = Color.White;

                TextBox percentOutput1_textbox = myVisuals.get_percent_textbox(index, 1, 1);
                percentOutput1_textbox.Text            = "...";
                percentOutput1_textbox.MaxLength       = 3;
                percentOutput1_textbox.BackColor       = Color.White;

                TextBox seconds_textbox = myVisuals.get_seconds_textbox(index);
                seconds_textbox.Text           = "..";
                seconds_textbox.MaxLength      = 2;
                seconds_textbox.BackColor      = Color.White;

            }
            // Only disables here; check_ip enables the button once the address passes
            // Helper.CheckIPv4.
            if (!Helper.CheckIPv4(ipTextBox.Text)) connectButton.Enabled = false;
        }

        /// <summary>
        /// Returns an empty string if the connection fails or anything throws, since the catch
        /// swallows all exceptions; Close runs in finally on every path. The 200 ms sleep gives the
        /// device time to answer before the single Receive, and replies longer than 250 bytes are
        /// cut off.
        /// </summary>
        public string telnet_send(string ip, string command)
        {
            string recv = string.Empty;
            try
            {
                if (Telnet.Connect(ip, 23))
                {
                    // Recorded as soon as Connect succeeds, before the command is sent.
                    saved_ip = ip;
                    Telnet.SendString(command);
                    Thread.Sleep(200);
                    int      buf_size = 250;
                    byte[]   buf      = new Byte[buf_size];
                    int      num_recv = Telnet.Receive(buf);
                    recv = Binary.BytesToString(buf);
                    // Keeps only the first line, e.g. "get/setup/name/ABC\r\nX" becomes
                    // "get/setup/name/ABC\r", and Trim drops the "\r". A newline at position 0
                    // skips the split and is removed by Trim.
                    if (recv.IndexOf("\n")>0) recv = recv.Split('\n')[0]; 
                    recv = recv.Trim();
                    System.Console.WriteLine("recv: "+recv+", len: "+num_recv);
                }
            }
            catch
            {
            }
            finally
            {
                Telnet.Close();
            }
            return recv;
        }
       
        /// <summary>
        /// Expects six comma fields: a 1-based scene number, four percents and seconds. Any other
        /// field count is ignored; a non-numeric field makes int.Parse throw FormatException out to
        /// the caller.
        /// </summary>
        private void process_scene_data(string recv)
        {
            string[]  arr = recv.Split(',');
            if (arr.Length == 6)
            {
                int  num      = int.Parse(arr[0]);
                int  scene    = num-1;
                int  percent0 = int.Parse(arr[1]);
                int  percent1 = int.Parse(arr[2]);
                int  percent2 = int.Parse(arr[3]);
                int  percent3 = int.Parse(arr[4]);
                int  seconds  = int.Parse(arr[5]);
                // The field order maps to (0,0), (1,0), (0,1), (1,1), so "2,10,20,30,40,5" puts
                // 10, 20, 30, 40 into scene index 1 and 5 seconds. scene_button_click writes in
                // this same order.
                myVisuals.get_percent_textbox(scene, 0, 0).Text = percent0.ToString();
                myVisuals.get_percent_textbox(scene, 1, 0).Text = percent1.ToString();
                myVisuals.get_percent_textbox(scene, 0, 1).Text = percent2.ToString();
                myVisuals.get_percent_textbox(scene, 1, 1).Text = percent3.ToString();
                myVisuals.get_seconds_textbox(scene).Text           = seconds.ToString();
                // Resets the yellow edited marker and the recall mode once the device values are
                // shown again, since the fills above run the change handlers.
                myVisuals.get_percent_textbox(scene, 0, 0).BackColor = Color.White;
                myVisuals.get_percent_textbox(scene, 1, 0).BackColor = Color.White;
                myVisuals.get_percent_textbox(scene, 0, 1).BackColor = Color.White;
                myVisuals.get_percent_textbox(scene, 1, 1).BackColor = Color.White;
                myVisuals.get_seconds_textbox(scene).BackColor          = Color.White;
                // Restores the 1-based label, e.g. index 1 becomes "Scene 2".
                myVisuals.set_scene_button_text(scene, "Scene "+(scene+1));
                button_modes[scene] = false;
            }
        }

        /// <summary>
        /// "3, Stage " fills scene index 2 with "Stage"; a name containing a comma gives more than
        /// two fields and is ignored.
        /// </summary>
        private void process_scene_name(string recv)
        {
            string[]   arr = recv.Split(',');
            if (arr.Length == 2)
            {
                int    num   = int.Parse(arr[0]);
                int    scene = num-1;
                string name  = arr[1].Trim();
                myVisuals.get_name_textbox(scene).Text = name;
            }
        }

        private void download_scene_data(string ip, int index)
        {
             string send    = "get|scene|data|"+(index+1)+"\r\n";
             string recv    = telnet_send(ip, send);
             string ans_str = "get/scene/data/";
             // An empty reply from a failed send gives -1 here, so nothing is changed.
             if (recv.IndexOf(ans_str)==0)
             {
                recv = recv.Substring(ans_str.Length);
                process_scene_data(recv);
             }
        }

        /// <summary>
        /// The button stays disabled on both success and failure; only check_ip turns it back on
        /// after the address text changes.
        /// </summary>
        public void connect_button_click()
        {
            myVisuals.get_control("connectButton").Enabled = false;
            string  ip         = myVisuals.get_control("ipTextBox").Text;
            string  send       = "get|setup|name\r\n";
            string  recv       = telnet_send(ip, send);
            string  ans_str    = "get/setup/name/";
            if (recv.IndexOf(ans_str)==0)
            {
                recv = recv.Substring(ans_str.Length);
                myVisuals.get_control("deviceTextBox").Text = recv;

                // scene names
                for(int scene=0; scene<6; scene++)
                {
                    send = "get|scene|name|"+(scene+1)+"\r\n";
                    recv = telnet_send(ip, send);
                    ans_str = "get/scene/name/";
                    if (recv.IndexOf(ans_str)==0)
                    {
                        recv = recv.Substring(ans_str.Length);
                        process_scene_name(recv);
                    }

                }
                // scene data
                for (int scene=0; scene<6; scene++)
                {
                    download_scene_data(ip, scene);
                }

                myVisuals.enable_scene_buttons();
                myVisuals.enable_name_textboxes();
                myVisuals.enable_percent_textboxes();
                myVisuals.enable_time_textboxes();
                myVisuals.get_device_textbox().Enabled    = true;
                // From now on, edits mark scenes as unsaved.
                is_init = true;
                
            }
            else myVisuals.get_control("deviceTextBox").Text = "cannot connect";
        }

        /// <summary>
        /// In recall mode sends "sceneN" with N one-based. In save mode sends the trimmed box texts
        /// unchecked, e.g. boxes 10, 20, 30, 40 and 5 on index 0 give
        /// "set|scene|data|1,10,20,30,40,5".
        /// </summary>
        public void scene_button_click(int index)
        {
            if (!button_modes[index])
            {
                string  ip         = saved_ip;
                string  send       = "scene"+(index+1)+"\r\n";
                telnet_send(ip, send);
            }
            else
            {
                // The flag is cleared before sending; the label and colors are reset only when the
                // read-back below succeeds.
                button_modes[index]  = false;
                string percent_in0  = myVisuals.get_percent_textbox(index, 0, 0).Text.Trim();
                string percent_in1  = myVisuals.get_percent_textbox(index, 0, 1).Text.Trim();
                string percent_out0 = myVisuals.get_percent_textbox(index, 1, 0).Text.Trim();
                string percent_out1 = myVisuals.get_percent_textbox(index, 1, 1).Text.Trim();
                string seconds      = myVisuals.get_seconds_textbox(index).Text.Trim();

                string  ip         = saved_ip;
                string  send       = "set|scene|data|"+(index+1)
                                     +","+percent_in0+","+percent_out0
                                     +","+percent_in1+","+percent_out1
                                     +","+seconds+"\r\n";

                System.Console.Write("command: "+send);
                
                telnet_send(ip, send);

                // Reads back what the device stored, and process_scene_data repaints the boxes
                // white and restores the label.
                download_scene_data(ip, index);
            }
        }

        /// <summary>
        /// chan and ac_dc only select the box; nothing happens until is_init is true.
        /// </summary>
        public void percent_textbox_changed(int index, int chan, int ac_dc)
        {
            TextBox   myTextBox = myVisuals.get_percent_textbox(index, chan, ac_dc);
            if (is_init)
            {
                myTextBox.BackColor = Color.Yellow;
                myVisuals.set_scene_button_text(index, "SAVE");
                button_modes[index]  = true;
            }
        }

        public void time_textbox_changed(int index)
        {
            TextBox   myTextBox = myVisuals.get_seconds_textbox(index);
            if (is_init)
            {
                myTextBox.BackColor = Color.Yellow;
                myVisuals.set_scene_button_text(index, "SAVE");
                button_modes[index]  = true;
            }
        }

        public void ip_textbox_unfocus()
        {
            TextBox ipTextBox = myVisuals.get_textbox("ipTextBox");
            string  text      = ipTextBox.Text.Trim().Replace(" ", string.Empty);
            ipTextBox.Text    = text;
        }

        private void check_ip()
        {
            Button         connectButton  = (Button)myVisuals.get_control("connectButton");
            TextBox        ipTextBox      = myVisuals.get_textbox("ipTextBox");
            if (Helper.CheckIPv4(ipTextBox.Text)) connectButton.Enabled = true;
            else  connectButton.Enabled = false;
        }

        /// <summary>
        /// Any address edit locks all scene controls and the device box until a new connect, and
        /// re-enables Connect only for an address Helper.CheckIPv4 accepts.
        /// </summary>
        public void ip_textbox_changed()
        {
            myVisuals.disable_scene_buttons();
            myVisuals.disable_name_textboxes();
            myVisuals.disable_percent_textboxes();
            myVisuals.disable_time_textboxes();
            myVisuals.get_device_textbox().Enabled    = false;
            check_ip();
        }
    }
}
