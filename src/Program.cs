/*
 * Starts the application with the Cancel form as its main window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace Pro
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Cancel());
        }
    }
}
