/*
 * Thin wrappers that toggle a Windows Forms control's Enabled and Visible flags. A ComboBox
 * subclass also fills itself with the serial port names the system reports and returns the chosen
 * one.
 */
using System.Windows.Forms;

namespace JallaLin {
    public class ControlHandler {

        protected Control control;
        
        public ControlHandler(Control control) {
            this.control = control;
        }
        
        public void Enable() {
            control.Enabled = true;
        }
        
        public void Disable() {
            control.Enabled = false;
        }
        
        public void Show() {
            control.Visible = true;
        }
        
        public void Hide() {
            control.Visible = false;
        }

    }
    
    public class ComListHandler : ControlHandler {

        /// <summary>
        /// The base constructor already stores comList, and getControl casts it back to ComboBox
        /// for the list calls.
        /// </summary>
        public ComListHandler(ComboBox comList) : base(comList) {
            this.control = comList;
        }

        private ComboBox getControl() {
            return (ComboBox) control;
        }

        public void LoadComPorts() {
            string[] ports = System.IO.Ports.SerialPort.GetPortNames();
            getControl().Items.Clear();
            for (int index = 0; index < ports.Length; index++) {
                // Inserting each name at index 0 lists the ports in the reverse of the order
                // GetPortNames returned.
                getControl().Items.Insert(0, ports[index]);
            }
        }
        
        public string GetSelectedPort() {
            // SelectedItem is null when nothing is chosen, and this call then throws.
            return getControl().SelectedItem.ToString();
        }
        
    }
    
}
