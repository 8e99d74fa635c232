// Stand-in for the application server: works around three faults of Mono's WCF dispatcher.
// Its formatters ignore [ServiceKnownType], so object[] inside object fails; a FaultException
// thrown by an operation reaches the error path wrapped, so the client gets no fault; and its TCP
// listener forgets a client that connects while a closed channel still holds a disposed socket.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace AppServer
{
    public class MonoDispatchBehavior : IEndpointBehavior, IErrorHandler
    {
        #region IEndpointBehavior

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                endpointDispatcher.DispatchRuntime.Operations[operation.Name].Formatter = new Formatter(operation);
            }
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(this);
            // The TCP listener under the transaction listener drops its channels when they start closing.
            object listener = endpointDispatcher.ChannelDispatcher.Listener;
            listener = listener.GetType().GetField("inner_listener", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(listener);
            listener.GetType().GetField("accepted_channels", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(listener, new AcceptedChannels());
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        #endregion

        #region IErrorHandler

        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            Exception cause = (error is TargetInvocationException && error.InnerException != null) ? error.InnerException : error;
            MessageFault messageFault = MessageFault.CreateFault(new FaultCode("Sender"), cause.Message);
            fault = Message.CreateMessage(version, messageFault, "http://www.w3.org/2005/08/addressing/soap/fault");
            // Without RelatesTo the client drops the session.
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        #endregion

        #region AcceptedChannels

        /// <summary>
        /// The listener's accepted channels, each of them removed before its socket is closed.
        /// </summary>
        private class AcceptedChannels : SynchronizedCollection<IDuplexSessionChannel>
        {
            protected override void InsertItem(int index, IDuplexSessionChannel item)
            {
                item.Closing += delegate { Remove(item); };
                base.InsertItem(index, item);
            }
        }

        #endregion

        #region Formatter

        /// <summary>
        /// Reads and writes each part with a DataContractSerializer that knows the operation's types.
        /// </summary>
        private class Formatter : IDispatchMessageFormatter
        {
            private readonly OperationDescription operation;

            public Formatter(OperationDescription operation)
            {
                this.operation = operation;
            }

            private DataContractSerializer Serializer(MessagePartDescription part)
            {
                return new DataContractSerializer(part.Type, part.Name, part.Namespace, operation.KnownTypes);
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                XmlDictionaryReader reader = message.GetReaderAtBodyContents();
                if (reader.IsEmptyElement)
                {
                    return;
                }
                reader.ReadStartElement();
                foreach (MessagePartDescription part in operation.Messages[0].Body.Parts)
                {
                    reader.MoveToContent();
                    if (reader.IsStartElement(part.Name, part.Namespace))
                    {
                        parameters[part.Index] = Serializer(part).ReadObject(reader);
                    }
                }
            }

            public Message SerializeReply(MessageVersion version, object[] parameters, object result)
            {
                MessageDescription reply = operation.Messages[1];
                return Message.CreateMessage(version, reply.Action, new ReplyWriter(this, reply.Body, parameters, result));
            }

            private class ReplyWriter : BodyWriter
            {
                private readonly Formatter formatter;
                private readonly MessageBodyDescription body;
                private readonly object[] parameters;
                private readonly object result;

                public ReplyWriter(Formatter formatter, MessageBodyDescription body, object[] parameters, object result) : base(true)
                {
                    this.formatter = formatter;
                    this.body = body;
                    this.parameters = parameters;
                    this.result = result;
                }

                protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
                {
                    writer.WriteStartElement(body.WrapperName, body.WrapperNamespace);
                    if (body.ReturnValue != null && body.ReturnValue.Type != typeof(void))
                    {
                        formatter.Serializer(body.ReturnValue).WriteObject(writer, result);
                    }
                    foreach (MessagePartDescription part in body.Parts)
                    {
                        formatter.Serializer(part).WriteObject(writer, parameters[part.Index]);
                    }
                    writer.WriteEndElement();
                }
            }
        }

        #endregion
    }
}
