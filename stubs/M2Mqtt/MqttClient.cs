// Stands in for the M2Mqtt library, which no registry here serves: a small MQTT 3.1.1 client
// over TCP (port 1883) with only the members that MQTTHandler calls.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public class MqttClient
    {
        string host;
        TcpClient tcp;
        BinaryReader reader;
        ushort lastId;

        public bool IsConnected { get; private set; }
        public event EventHandler<MqttMsgPublishEventArgs> MqttMsgPublishReceived;
        public event EventHandler<MqttMsgPublishedEventArgs> MqttMsgPublished;
        public event EventHandler<MqttMsgSubscribedEventArgs> MqttMsgSubscribed;
        public event EventHandler ConnectionClosed;

        public MqttClient(string host)
        {
            this.host = host;
        }

        public byte Connect(string clientId)
        {
            tcp = new TcpClient(host, 1883);
            reader = new BinaryReader(tcp.GetStream());
            // The keep-alive here is zero, so this stub never pings the broker, unlike M2Mqtt,
            // whose Connect asks for 60 seconds and sends PINGREQ to keep the session.
            Send(0x10, Str("MQTT"), new byte[] { 4, 2, 0, 0 }, Str(clientId));
            byte header;
            byte code = Read(out header)[1];
            IsConnected = code == 0;
            if (IsConnected)
            {
                new Thread(Receive) { IsBackground = true }.Start();
            }
            return code;
        }

        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            ushort id = NextId();
            Send(0x82, Id(id).Concat(topics.SelectMany((t, i) => Str(t).Concat(new[] { qosLevels[i] }))).ToArray());
            return id;
        }

        public ushort Publish(string topic, byte[] message, byte qosLevel, bool retain)
        {
            ushort id = NextId();
            Send((byte)(0x30 | qosLevel << 1 | (retain ? 1 : 0)), Str(topic), qosLevel > 0 ? Id(id) : new byte[0], message);
            if (qosLevel == 0)
            {
                MqttMsgPublished?.Invoke(this, new MqttMsgPublishedEventArgs { MessageId = id, IsPublished = true });
            }
            return id;
        }

        public void Disconnect()
        {
            if (IsConnected)
            {
                Send(0xE0);
            }
            tcp.Close();
        }

        private void Receive()
        {
            try
            {
                while (true)
                {
                    byte header;
                    byte[] body = Read(out header);
                    ushort id = (ushort)(body[0] << 8 | body[1]); // in a PUBLISH, the topic's length
                    // Only PUBLISH, PUBREL and SUBACK are handled. Acks for this client's own QoS
                    // 1 or 2 publishes are dropped, so no PUBREL is sent and MqttMsgPublished is
                    // never raised for them, unlike M2Mqtt, which completes those exchanges and
                    // then raises it.
                    switch (header >> 4)
                    {
                        case 3:
                            int qos = header >> 1 & 3, start = 2 + id + (qos > 0 ? 2 : 0);
                            if (qos > 0)
                            {
                                Send(qos == 1 ? (byte)0x40 : (byte)0x50, body.Skip(start - 2).Take(2).ToArray());
                            }
                            MqttMsgPublishReceived?.Invoke(this, new MqttMsgPublishEventArgs { Topic = Encoding.UTF8.GetString(body, 2, id), Message = body.Skip(start).ToArray() });
                            break;
                        case 6:
                            Send(0x70, body);
                            break;
                        case 9:
                            MqttMsgSubscribed?.Invoke(this, new MqttMsgSubscribedEventArgs { MessageId = id });
                            break;
                    }
                }
            }
            catch (Exception)
            {
                IsConnected = false;
                ConnectionClosed?.Invoke(this, EventArgs.Empty);
            }
        }

        private byte[] Read(out byte header)
        {
            header = reader.ReadByte();
            int length = 0;
            for (int shift = 0, b = 128; (b & 128) != 0; shift += 7)
            {
                b = reader.ReadByte();
                length |= (b & 127) << shift;
            }
            byte[] body = reader.ReadBytes(length);
            if (body.Length < length)
            {
                throw new EndOfStreamException();
            }
            return body;
        }

        private void Send(byte header, params byte[][] parts)
        {
            byte[] body = parts.SelectMany(p => p).ToArray();
            var packet = new MemoryStream();
            packet.WriteByte(header);
            int length = body.Length;
            do
            {
                packet.WriteByte((byte)(length % 128 | (length > 127 ? 128 : 0)));
                length /= 128;
            } while (length > 0);
            packet.Write(body, 0, body.Length);
            lock (tcp)
            {
                packet.WriteTo(tcp.GetStream());
            }
        }

        private ushort NextId()
        {
            return lastId = (ushort)(lastId % 65535 + 1);
        }

        private static byte[] Id(int value)
        {
            return new[] { (byte)(value >> 8), (byte)value };
        }

        private static byte[] Str(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return Id(bytes.Length).Concat(bytes).ToArray();
        }
    }
}
