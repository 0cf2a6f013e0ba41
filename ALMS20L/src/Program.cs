/*
 * Starts the Windows Forms message loop on Alms20lForm, single-threaded apartment.
 */
using System;
using System.Windows.Forms;

namespace ALMS20L
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Alms20lForm());
        }
    }
}
