/*
 * xUnit tests drive a real LoginForm against a broker on 127.0.0.1. A wrong password must show a
 * failure text and 'secret' must open MainForm. After mosquitto is killed and restarted, the
 * handler must report reconnecting and then connected, and a card exit must show its timestamp.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using ParkingGate___Software_Operator.Utils;
using ParkingGate___Software_Operator.Views;
using Xunit;

namespace ParkingGate___Software_Operator.Tests
{
    public class LoginTests : IDisposable
    {
        LoginForm login;

        public LoginTests()
        {
            Config.IP_SERVER = "127.0.0.1";
            login = new LoginForm();
            login.Show();
        }

        public void Dispose()
        {
            login.mqttHandler.CloseConnection();
        }

        bool WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // DoEvents lets Invoke calls from the MQTT thread run on this thread, which owns the
            // forms; otherwise they could not run during the wait.
            while (!condition() && watch.ElapsedMilliseconds < 15000)
            {
                Application.DoEvents();
            }
            return condition();
        }

        bool LogIn(string password)
        {
            MainForm before = MainForm.Instance;
            login.usernameBox.Text = "operator";
            login.passwordBox.Text = password;
            login.loginButton.PerformClick();
            // Success means a new MainForm replaced Instance and the login form is hidden, so a
            // rejected login returns false only after the full 15 seconds.
            return WaitFor(() => MainForm.Instance != before && !login.Visible);
        }

        [Fact]
        public void WrongPasswordFailsThenRightOneOpensMainForm()
        {
            Assert.False(LogIn("wrong"));
            Assert.Equal("Login failed", login.statusLabel.Text);
            Assert.True(LogIn("secret"));
        }

        [Fact]
        public void CardExitShowsEntryTimeAfterBrokerRestart()
        {
            Assert.True(LogIn("secret"));
            Process.Start("pkill", "-x mosquitto").WaitForExit();
            Assert.True(WaitFor(() => login.mqttHandler.connectionStatus == "RECONNECTING ..."));
            Process.Start("mosquitto", "-d -p 1883");
            Assert.True(WaitFor(() => login.mqttHandler.connectionStatus == "CONNECTED"));
            MainForm.Instance.SendExitRequest("C-0002");
            Assert.True(WaitFor(() => MainForm.Instance.timeStampLabel.Text == "2026-12-13 08:15:00"));
        }
    }
}
