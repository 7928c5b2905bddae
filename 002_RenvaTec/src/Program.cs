/*
 * Runs a Windows Forms message loop around Form1 until that form closes.
 */
using System;
using System.Windows.Forms;

namespace RenvaTec
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
