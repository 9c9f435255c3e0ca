// Stands in for the M2Mqtt library's message types that MQTTHandler uses.
using System;

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    public class MqttMsgBase
    {
        /// <summary>
        /// M2Mqtt also defines QOS_LEVEL_AT_LEAST_ONCE (1); this stub does not.
        /// </summary>
        public const byte QOS_LEVEL_AT_MOST_ONCE = 0;
        public const byte QOS_LEVEL_EXACTLY_ONCE = 2;
    }

    public class MqttMsgPublishEventArgs : EventArgs
    {
        public string Topic { get; set; }
        public byte[] Message { get; set; }
    }

    public class MqttMsgPublishedEventArgs : EventArgs
    {
        public ushort MessageId { get; set; }
        public bool IsPublished { get; set; }
    }

    public class MqttMsgSubscribedEventArgs : EventArgs
    {
        public ushort MessageId { get; set; }
    }
}
