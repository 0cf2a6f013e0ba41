using System.Drawing;
using System.Windows.Forms;
using ALMS20L;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class Alms20lTests
    {
        static Control Find(Form form, string name)
        {
            return form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void A1_StartRunsInit()
        {
            using (var form = new Alms20lForm())
            {
                form.Show();
                Assert.Equal("Version 2019-10-22", Find(form, "versionLabel").Text);
                Assert.Equal("192.168.10.31", Find(form, "ipTextBox").Text);
                Assert.True(Find(form, "connectButton").Enabled);
                Assert.Equal("...", Find(form, "deviceTextBox").Text);
                for (int n = 1; n <= 6; n++)
                {
                    Assert.False(Find(form, "scene" + n + "Button").Enabled);
                    Assert.Equal("...", Find(form, "name" + n + "TextBox").Text);
                    Assert.False(Find(form, "name" + n + "TextBox").Enabled);
                    Assert.False(Find(form, "SCN" + n + "_CH2_DC_TextBox").Enabled);
                    Assert.False(Find(form, "SCN" + n + "_Seconds_TextBox").Enabled);
                }
            }
        }
    }
}
