/*
 * Exit window shown after login: it opens the serial port, sends exit requests as Keluar# plus
 * JSON over the MQTT handler that LoginForm passed in, and shows text given to SetText. On close
 * it releases the port and the connection and exits the app.
 */
using System.Windows.Forms;
using Newtonsoft.Json;
using ParkingGate___Software_Operator.Models;
using ParkingGate___Software_Operator.Utils;

namespace ParkingGate___Software_Operator.Views
{
    class MainForm : Form
    {
        public static MainForm Instance;
        MQTTHandler mqttHandler;
        SerialHandler serialHandler = new SerialHandler();
        internal Label timeStampLabel = new Label { Left = 10, Top = 10, Width = 300 };

        public MainForm(MQTTHandler mqttHandler)
        {
            Instance = this;
            this.mqttHandler = mqttHandler;
            Text = "Parking Gate Exit";
            Controls.Add(timeStampLabel);
            FormClosed += MainForm_FormClosed;
            serialHandler.OpenPort();
        }

        public void SetText(string text)
        {
            // Invoke marshals to the UI thread and throws if the form's handle was never created.
            Invoke((MethodInvoker)delegate { timeStampLabel.Text = text; });
        }

        public void SendExitRequest(string cardId)
        {
            RequestCardModel request = new RequestCardModel { CardId = cardId };
            mqttHandler.sendMQTT("/parking.request", "Keluar#" + JsonConvert.SerializeObject(request));
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            serialHandler.ClosePort();
            mqttHandler.CloseConnection();
            // Needed because the hidden LoginForm otherwise keeps Program's message loop alive.
            Application.Exit();
        }
    }
}
