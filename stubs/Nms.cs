// Stand-in for the Apache.NMS and Apache.NMS.ActiveMQ client libraries, which no registry serves here:
// only the members that Facade.NotifyCustomerChanged calls. It speaks STOMP 1.2 to the real broker at
// the factory URI's host and port, and sends each text message to /queue/NAME, waiting for the RECEIPT.
namespace Apache.NMS
{
    using System;

    public enum MsgDeliveryMode
    {
        Persistent,
        NonPersistent
    }

    public interface IDestination
    {
        string PhysicalName { get; }
    }

    public interface ITextMessage
    {
        string Text { get; }
    }

    public interface IMessageProducer : IDisposable
    {
        MsgDeliveryMode DeliveryMode { get; set; }

        void Send(ITextMessage message);
    }

    public interface ISession : IDisposable
    {
        IMessageProducer CreateProducer(IDestination destination);

        ITextMessage CreateTextMessage(string text);
    }

    public interface IConnection : IDisposable
    {
        ISession CreateSession();
    }
}

namespace Apache.NMS.Util
{
    using Apache.NMS.ActiveMQ;

    public class SessionUtil
    {
        /// <summary>
        /// "queue://NAME" names the queue NAME, "topic://NAME" the topic.
        /// </summary>
        public static IDestination GetDestination(ISession session, string destinationName)
        {
            return new Destination("/" + destinationName.Replace("://", "/"));
        }
    }
}

namespace Apache.NMS.ActiveMQ
{
    using System;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;

    public class ConnectionFactory
    {
        private Uri brokerUri;

        public ConnectionFactory(string brokerUri)
        {
            this.brokerUri = new Uri(brokerUri);
        }

        public IConnection CreateConnection()
        {
            return new Connection(this.brokerUri);
        }
    }

    public class Connection : IConnection, ISession
    {
        private TcpClient client;

        public Connection(Uri brokerUri)
        {
            this.client = new TcpClient(brokerUri.Host, brokerUri.Port);
            this.Call("CONNECT\naccept-version:1.2\nhost:" + brokerUri.Host + "\n\n", "CONNECTED");
        }

        public ISession CreateSession()
        {
            // Returns the connection itself as the session, unlike Apache.NMS, where CreateSession
            // gives a separate session object.
            return this;
        }

        public IMessageProducer CreateProducer(IDestination destination)
        {
            return new MessageProducer(this, destination);
        }

        public ITextMessage CreateTextMessage(string text)
        {
            return new TextMessage { Text = text };
        }

        /// <summary>
        /// Writes one frame and reads the broker's answer, which must be the expected command.
        /// </summary>
        internal void Call(string frame, string expected)
        {
            NetworkStream stream = this.client.GetStream();
            byte[] data = Encoding.UTF8.GetBytes(frame + "\0");
            stream.Write(data, 0, data.Length);
            var answer = new MemoryStream();
            for (int b = stream.ReadByte(); b != 0; b = stream.ReadByte())
            {
                if (b < 0)
                {
                    throw new IOException("The broker closed the connection");
                }
                if (b != '\n' || answer.Length > 0)
                {
                    answer.WriteByte((byte)b);
                }
            }
            string text = Encoding.UTF8.GetString(answer.ToArray());
            if (!text.StartsWith(expected + "\n"))
            {
                throw new IOException("The broker answered " + text);
            }
        }

        public void Dispose()
        {
            this.client.Close();
        }
    }

    public class MessageProducer : IMessageProducer
    {
        private Connection connection;
        private IDestination destination;

        public MessageProducer(Connection connection, IDestination destination)
        {
            this.connection = connection;
            this.destination = destination;
        }

        public MsgDeliveryMode DeliveryMode { get; set; }

        public void Send(ITextMessage message)
        {
            bool persistent = this.DeliveryMode == MsgDeliveryMode.Persistent;
            this.connection.Call("SEND\ndestination:" + this.destination.PhysicalName + "\npersistent:" + persistent.ToString().ToLower()
                + "\nreceipt:1\n\n" + message.Text, "RECEIPT");
        }

        /// <summary>
        /// Does nothing in this stub, whereas disposing a producer in Apache.NMS closes it.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class Destination : IDestination
    {
        public Destination(string physicalName)
        {
            this.PhysicalName = physicalName;
        }

        public string PhysicalName { get; private set; }
    }

    public class TextMessage : ITextMessage
    {
        public string Text { get; set; }
    }
}
