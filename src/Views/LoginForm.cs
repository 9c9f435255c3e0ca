/*
 * Login window that connects MQTT as it is built and sends typed credentials as a Login# request.
 * It then waits for GoToMainForm, reached through the static Instance, to report the result:
 * success hands the same MQTT handler to a new MainForm and hides this form, and failure shows a
 * message.
 */
using System.Windows.Forms;
using Newtonsoft.Json;
using ParkingGate___Software_Operator.Models;
using ParkingGate___Software_Operator.Utils;

namespace ParkingGate___Software_Operator.Views
{
    class LoginForm : Form
    {
        public static LoginForm Instance;
        internal MQTTHandler mqttHandler = new MQTTHandler();
        internal TextBox usernameBox = new TextBox { Left = 10, Top = 10, Width = 200 };
        internal TextBox passwordBox = new TextBox { Left = 10, Top = 40, Width = 200, UseSystemPasswordChar = true };
        internal Button loginButton = new Button { Left = 10, Top = 70, Text = "Login" };
        internal Label statusLabel = new Label { Left = 10, Top = 100, Width = 200 };

        public LoginForm()
        {
            Instance = this;
            Text = "Operator Login";
            Controls.AddRange(new Control[] { usernameBox, passwordBox, loginButton, statusLabel });
            loginButton.Click += LoginButton_Click;
            mqttHandler.ConnectMQTT();
            // The status is read once, right after ConnectMQTT returns, and is not refreshed here
            // later.
            statusLabel.Text = mqttHandler.connectionStatus;
        }

        private void LoginButton_Click(object sender, System.EventArgs e)
        {
            RequestLoginModel request = new RequestLoginModel { Username = usernameBox.Text, Password = passwordBox.Text };
            // The body is Login# followed by the request as JSON.
            mqttHandler.sendMQTT("/parking.request", "Login#" + JsonConvert.SerializeObject(request));
        }

        public void GoToMainForm(bool success)
        {
            // Invoke runs this on the UI thread and blocks the caller, so a result coming from
            // another thread can update controls.
            Invoke((MethodInvoker)delegate
            {
                if (success)
                {
                    new MainForm(mqttHandler).Show();
                    Hide();
                }
                else
                {
                    statusLabel.Text = "Login failed";
                }
            });
        }
    }
}
