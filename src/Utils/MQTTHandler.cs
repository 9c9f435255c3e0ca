/*
 * Keeps one MQTT connection to the server at Config.IP_SERVER, subscribes to "/parking.response",
 * and publishes outgoing text at QoS 0. Incoming responses are split on '#' into a type tag and a
 * JSON body. "Login" bodies drive LoginForm and "Keluar" bodies update MainForm. When the
 * connection drops, or the first connect fails, a background loop retries every five seconds.
 * ConnectMQTT must run before sendMQTT or CloseConnection, since those use the static client it
 * creates.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;
using ParkingGate___Software_Operator.Views;
using Newtonsoft.Json;
using ParkingGate___Software_Operator.Models;

namespace ParkingGate___Software_Operator.Utils
{
    class MQTTHandler
    {
        /// <summary>
        /// Static, so it is shared by every instance; each call to ConnectMQTT replaces it with a
        /// new client.
        /// </summary>
        private static MqttClient client;
        /// <summary>
        /// Generated once per instance and reused by every reconnect, so the broker sees the same
        /// client id each time.
        /// </summary>
        string clientId = Guid.NewGuid().ToString();
        string msg = "";
        ushort MsgId = 0;
        public string connectionStatus;
        /// <summary>
        /// Set once a login succeeds; after that, further "Login" responses are ignored.
        /// </summary>
        bool isLoginIn = false;
        public ResponseLoginModel responseModel = null;
        public void ConnectMQTT()
        {
            try
            {
                client = new MqttClient(Config.IP_SERVER);
                client.MqttMsgSubscribed += Client_MqttMsgSubscribed;
                client.MqttMsgPublishReceived += Client_MqttMsgPublishReceived;
                client.MqttMsgPublished += Client_MqttMsgPublished;
                client.ConnectionClosed += Client_ConnectionClosed;
                if (!client.IsConnected)
                {
                    client.Connect(clientId);
                }
                // Subscribe returns the id of the subscribe message, which is kept in MsgId.
                MsgId = client.Subscribe(new string[] { "/parking.response" }, new byte[] { MqttMsgBase.QOS_LEVEL_EXACTLY_ONCE });
                if (client.IsConnected)
                {
                    Console.WriteLine("CONNECTED TO MQTT SERVER");
                    connectionStatus = "CONNECTED";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Hands recovery to the retry loop in the background instead of rethrowing to the
                // caller.
                Task.Run(TryReconnectAsync);
            }
        }

        private void Client_ConnectionClosed(object sender, EventArgs e)
        {
            Console.WriteLine("Connection Closed to server");
            Task.Run(async delegate
            {
                await TryReconnectAsync();
            });
        }

        /// <summary>
        /// Connects and resubscribes until IsConnected is true, checking after each attempt. The
        /// five-second wait also runs once after the successful attempt, before the method returns.
        /// </summary>
        private async Task TryReconnectAsync()
        {
            bool connected = client.IsConnected;
            while (!connected)
            {
                try
                {
                    Console.WriteLine("Tryin To Reconnect");
                    connectionStatus = "RECONNECTING ...";
                    client.Connect(clientId);
                    client.Subscribe(new string[] { "/parking.response" }, new byte[] { MqttMsgBase.QOS_LEVEL_EXACTLY_ONCE });
                    if (client.IsConnected)
                    {
                        connectionStatus = "CONNECTED";
                        Console.WriteLine("Connected");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("an error has ocurred " + ex.Message);
                }
                connected = client.IsConnected;
                await Task.Delay(5000);
            }
        }

        private void Client_MqttMsgPublished(object sender, MqttMsgPublishedEventArgs e)
        {
            msg += "Message Id: " + e.MessageId + " is " + e.IsPublished + "ly published";
        }
        public void CloseConnection()
        {
            // The handler is detached first so that this deliberate Disconnect does not start the
            // reconnect loop.
            client.ConnectionClosed -= Client_ConnectionClosed;
            client.Disconnect();
        }

        private void Client_MqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
        {
            try
            {
                switch (e.Topic)
                {
                    case "/parking.response":
                        Console.WriteLine("login");
                        string message = Encoding.UTF8.GetString(e.Message);
                        // For example, "Login#{...}" gives ["Login", "{...}"]. Only messages[1] is
                        // parsed, so a '#' inside the JSON would cut the body short.
                        string[] messages = message.Split(new Char[] { '#' });
                        if (messages[0].Equals("Login"))
                        {
                            if (!isLoginIn)
                            {
                                responseModel = JsonConvert.DeserializeObject<ResponseLoginModel>(messages[1]);
                                // The form gets true only when Status is exactly "Success".
                                LoginForm.Instance.GoToMainForm(responseModel.Status.Equals("Success"));
                                isLoginIn = responseModel.Status.Equals("Success");
                            }
                        }else if (messages[0].Equals("Keluar"))
                        {
                            ResponseCardModel responseCardModel = JsonConvert.DeserializeObject<ResponseCardModel>(messages[1]);
                            MainForm.Instance.SetText(responseCardModel.TimeStampMasuk);
                        }
                        break;
                    default:
                        Console.WriteLine("Topic Undefined " + e.Topic);
                        break;
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("An Error has ocurred at receiving data " + ex.Message);
            }

        }

        private void Client_MqttMsgSubscribed(object sender, MqttMsgSubscribedEventArgs e)
        {

        }
        public void sendMQTT(string topic, string messages)
        {
            // Sent with QoS 0 (at most once) and not retained.
            client.Publish(topic, Encoding.UTF8.GetBytes(messages), MqttMsgBase.QOS_LEVEL_AT_MOST_ONCE, false);
        }


    }
}
