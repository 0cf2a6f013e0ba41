/*
 * Shows a modal OK/Cancel message box titled Continue and returns true only when the user chooses
 * OK.
 */
using System;
using System.Windows.Forms;

namespace JallaLin {

    public class Prompt {    
    
        public static bool Confirm(string msg) {
            DialogResult result = MessageBox.Show(msg, "Continue", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            if (result.Equals(DialogResult.OK)) {
                return true;
            }
            return false;
        }
        
    }
    
}
