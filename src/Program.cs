/*
 * Starts the operator app; an optional first argument replaces Config.IP_SERVER before the login
 * form runs.
 */
using System;
using System.Windows.Forms;
using ParkingGate___Software_Operator.Utils;
using ParkingGate___Software_Operator.Views;

namespace ParkingGate___Software_Operator
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                Config.IP_SERVER = args[0];
            }
            Application.EnableVisualStyles();
            // Hiding LoginForm leaves this loop running; MainForm ends it.
            Application.Run(new LoginForm());
        }
    }
}
