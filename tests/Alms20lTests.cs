using System;
using System.Drawing;
using System.Windows.Forms;
using ALMS20L;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class Alms20lTests : IDisposable
    {
        Alms20lForm form = new Alms20lForm();
        Alms20lDevice device = new Alms20lDevice();

        public Alms20lTests()
        {
            device.Start(23);
            form.Show();
        }

        public void Dispose()
        {
            device.Stop();
            form.Dispose();
        }

        Control Find(string name)
        {
            // Nested controls are searched too; a name with no match gives an empty array, so [0]
            // throws IndexOutOfRangeException.
            return form.Controls.Find(name, true)[0];
        }

        void Connect()
        {
            // Clearing first makes the next assignment a real change of text, even when the box
            // already holds that address.
            Find("ipTextBox").Text = "";
            Find("ipTextBox").Text = "127.0.0.1";
            ((Button)Find("connectButton")).PerformClick();
        }

        [Fact]
        public void StartRunsInit()
        {
            Assert.Equal("Version 2019-10-22", Find("versionLabel").Text);
            Assert.Equal("192.168.10.31", Find("ipTextBox").Text);
            Assert.True(Find("connectButton").Enabled);
            Assert.Equal("...", Find("deviceTextBox").Text);
            for (int n = 1; n <= 6; n++)
            {
                Assert.False(Find("scene" + n + "Button").Enabled);
                Assert.Equal("...", Find("name" + n + "TextBox").Text);
                Assert.False(Find("name" + n + "TextBox").Enabled);
                Assert.False(Find("SCN" + n + "_CH2_DC_TextBox").Enabled);
                Assert.False(Find("SCN" + n + "_Seconds_TextBox").Enabled);
            }
        }

        [Fact]
        public void AddressEntryChecksAndTrims()
        {
            Control ip = Find("ipTextBox"), connect = Find("connectButton");
            ip.Text = "127.0.0";
            Assert.False(connect.Enabled);
            ip.Text = "abc";
            Assert.False(connect.Enabled);
            // The spaced address is only expected to be trimmed once focus leaves the box, which
            // the two ActiveControl assignments bring about.
            ip.Text = "127. 0.0.1";
            form.ActiveControl = ip;
            form.ActiveControl = connect;
            Assert.Equal("127.0.0.1", ip.Text);
            Assert.True(connect.Enabled);

            Connect();
            Assert.True(Find("scene1Button").Enabled);
            // Editing the address after connecting is expected to disable the device-bound
            // controls again.
            ip.Text = "127.0.0.2";
            Assert.False(Find("scene1Button").Enabled);
            Assert.False(Find("SCN1_CH1_AC_TextBox").Enabled);
            Assert.False(Find("deviceTextBox").Enabled);
        }

        [Fact]
        public void ConnectFillsFromDevice()
        {
            device.Name = "Hall";
            device.SceneNames[5] = "Night";
            device.Scenes[1] = new string[] { "11", "12", "13", "14", "9" };
            Connect();
            Assert.Equal("Hall", Find("deviceTextBox").Text);
            Assert.Equal("Scene 1", Find("name1TextBox").Text);
            Assert.Equal("Night", Find("name6TextBox").Text);
            Assert.Equal("11", Find("SCN2_CH1_AC_TextBox").Text);
            Assert.Equal("12", Find("SCN2_CH2_AC_TextBox").Text);
            Assert.Equal("13", Find("SCN2_CH1_DC_TextBox").Text);
            Assert.Equal("14", Find("SCN2_CH2_DC_TextBox").Text);
            Assert.Equal("9", Find("SCN2_Seconds_TextBox").Text);
            Assert.Equal("0", Find("SCN6_CH2_DC_TextBox").Text);
            Assert.True(Find("scene6Button").Enabled);
            Assert.True(Find("SCN6_Seconds_TextBox").Enabled);
            Assert.True(Find("name6TextBox").Enabled);

            // After Stop the listener is closed, so the connect attempt fails and the device box
            // shows the failure text.
            device.Stop();
            Connect();
            Assert.Equal("cannot connect", Find("deviceTextBox").Text);
        }

        [Fact]
        public void SceneButtonRecalls()
        {
            Connect();
            ((Button)Find("scene4Button")).PerformClick();
            Assert.Equal(4, device.ActiveScene);
        }

        [Fact]
        public void EditAndSaveScene()
        {
            Connect();
            Control box = Find("SCN3_CH2_AC_TextBox");
            Button button = (Button)Find("scene3Button");
            box.Text = "70";
            Find("SCN3_CH1_DC_TextBox").Text = "25";
            // An edit marks the box yellow and switches the button to SAVE, so the next press
            // stores the scene instead of recalling it.
            Assert.Equal(Color.Yellow, box.BackColor);
            Assert.Equal("SAVE", button.Text);

            button.PerformClick();
            // CH2_AC is index 1 and CH1_DC is index 2 of the stored array. ActiveScene stays 0
            // because saving sends no recall.
            Assert.Equal(new string[] { "0", "70", "25", "0", "0" }, device.Scenes[2]);
            Assert.Equal(0, device.ActiveScene);
            Assert.Equal(Color.White, box.BackColor);
            Assert.Equal("Scene 3", button.Text);

            // the device gives "070" back as 70: the refill leaves the button recalling
            box.Text = "070";
            button.PerformClick();
            Assert.Equal("70", box.Text);
            // Only this second press recalls, moving ActiveScene from 0 to 3.
            button.PerformClick();
            Assert.Equal(3, device.ActiveScene);
        }
    }
}
