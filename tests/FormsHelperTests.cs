/*
 * Drives the library's WinForms helpers on real controls placed on a shown form. The tests cover
 * enable and visibility toggles, filling a combo box with serial port names, progress bar updates
 * from a worker thread, and answering a modal Prompt.Confirm dialog. xUnit builds a new instance
 * for each test, so every test gets its own form, which Dispose releases.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using JallaLin;
using Xunit;

namespace Tests
{
    public class FormsHelperTests : IDisposable
    {
        Form form = new Form();
        Button button = new Button();
        ComboBox combo = new ComboBox();
        ProgressBar bar = new ProgressBar();
        ToolStripMenuItem item = new ToolStripMenuItem("File");

        public FormsHelperTests()
        {
            MenuStrip menu = new MenuStrip();
            menu.Items.Add(item);
            form.Controls.AddRange(new Control[] { button, combo, bar, menu });
            // The form is shown because a control on a hidden form reads Visible as false whatever
            // its own flag says.
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        [Fact]
        public void ControlAndMenuHandlersToggle()
        {
            ControlHandler control = new ControlHandler(button);
            control.Disable();
            Assert.False(button.Enabled);
            control.Enable();
            Assert.True(button.Enabled);
            control.Hide();
            Assert.False(button.Visible);
            control.Show();
            Assert.True(button.Visible);

            ToolStripItemHandler menu = new ToolStripItemHandler(item);
            menu.Disable();
            Assert.False(item.Enabled);
            menu.Enable();
            Assert.True(item.Enabled);
            menu.Hide();
            // Available reflects the item's own setting, while a ToolStripItem's Visible also
            // depends on its owner being displayed.
            Assert.False(item.Available);
            menu.Show();
            Assert.True(item.Available);
        }

        [Fact]
        public void ComListHandlerListsPorts()
        {
            ComListHandler list = new ComListHandler(combo);
            // Loading twice must not add duplicates. The items come out in reverse of GetPortNames
            // order, so selecting the last entry gives the first port name.
            list.LoadComPorts();
            list.LoadComPorts();
            string[] ports = SerialPort.GetPortNames();
            Assert.Equal(ports.Reverse(), combo.Items.Cast<string>());
            if (ports.Length > 0)
            {
                combo.SelectedIndex = ports.Length - 1;
                Assert.Equal(ports[0], list.GetSelectedPort());
            }
        }

        [Fact]
        public void ProgressBarUpdatesFromAnotherThread()
        {
            Thread worker = new Thread(() =>
            {
                // These helpers are called off the UI thread. The test thread pumps messages with
                // Application.DoEvents until the worker ends, so a call marshalled onto the form's
                // thread can run rather than wait on a blocked thread.
                ConsoleIn.SetMaximumValue(bar, 50);
                ConsoleIn.UpdateProgressBar(bar, 30);
            });
            worker.Start();
            while (worker.IsAlive)
                Application.DoEvents();
            Assert.Equal(50, bar.Maximum);
            Assert.Equal(30, bar.Value);
        }

        // answers the next message box by clicking its button with the given text
        static bool Confirm(string answer)
        {
            // A WinForms timer ticks on this thread's message loop, and that loop keeps running
            // inside the modal dialog. So the handler can find and click the dialog's button while
            // Prompt.Confirm blocks. ToArray snapshots the open forms because a click closes one
            // and would change the collection mid-loop.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                    foreach (Button b in open.Controls.OfType<Button>().Where(b => b.Text == answer))
                    {
                        // The timer stops before the click so a later tick cannot click again.
                        timer.Stop();
                        b.PerformClick();
                    }
            };
            timer.Start();
            return Prompt.Confirm("Go on?");
        }

        [Fact]
        public void PromptConfirm()
        {
            // Clicking OK yields true and Cancel yields false.
            Assert.True(Confirm("OK"));
            Assert.False(Confirm("Cancel"));
        }
    }
}
