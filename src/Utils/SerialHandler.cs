/*
 * Connects one fixed serial port to the main form. The constructor configures the port and
 * subscribes the receive handler, and OpenPort and ClosePort open and close it. Each received line
 * is trimmed and forwarded as an exit request. Every method catches its own exceptions and writes
 * them to the console instead of throwing.
 */
using System;
using System.IO.Ports;
using ParkingGate___Software_Operator.Views;
namespace ParkingGate___Software_Operator.Utils
{
    class SerialHandler
    {
        SerialPort _port;
        public SerialHandler()
        {
            try
            {
                _port = new SerialPort();
                _port.PortName = "COM9";
                _port.BaudRate = 9600;
                _port.Parity = Parity.None;
                _port.StopBits = StopBits.One;
                _port.DataBits = 8;
                _port.Handshake = Handshake.None;
                // The port is not opened here, so no data arrives until OpenPort succeeds.
                _port.DataReceived += SerialPortDataReceived;
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("[InitializePort] {0}", ex));
            }
        }

        public void OpenPort()
        {
            try
            {
                if (!_port.IsOpen)
                {
                    _port.Open();

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("[OpenPort] {0}", ex));
            }
        }

        public void ClosePort()
        {
            try
            {
                if (_port.IsOpen)
                {
                    _port.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("[ClosePort] {0}", ex));
            }
        }

        private void SerialPortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                _port = (SerialPort)sender;
                // ReadLine blocks until a newline arrives, so the device must end each message
                // with one.
                string messages = _port.ReadLine();
                Console.WriteLine("data received " + messages);
                // Trim removes a trailing carriage return or spaces before forwarding. This runs
                // on the port's event thread, not the form's UI thread.
                MainForm.Instance.SendExitRequest(messages.Trim());
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("[SerialPort_DataReceived] {0}", ex));
            }
        }
    }
}
