// Stand-in for the M2Mqtt package's event arguments (not served by any registry).
using System;

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    /// <summary>
    /// Carries only topic and payload; M2Mqtt's class also has DupFlag, QosLevel and Retain.
    /// </summary>
    public class MqttMsgPublishEventArgs : EventArgs
    {
        public MqttMsgPublishEventArgs(string topic, byte[] message)
        {
            Topic = topic;
            Message = message;
        }

        public string Topic { get; }

        public byte[] Message { get; }
    }

    public class MqttMsgPublishedEventArgs : EventArgs
    {
        public MqttMsgPublishedEventArgs(ushort messageId, bool isPublished)
        {
            MessageId = messageId;
            IsPublished = isPublished;
        }

        public ushort MessageId { get; }

        public bool IsPublished { get; }
    }
}
