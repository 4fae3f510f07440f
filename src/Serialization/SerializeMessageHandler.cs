/*
 * Holds the message handler for module 211, submodule 4. The static constructor creates it once,
 * before the class is first used, and also subscribes DomainUnload. Submit hands a message to that
 * handler with both extra arguments null and returns its result.
 */
using System;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandlerInterfaces;
using Messages = torneTec.HostCoreServer.Serialization.Messages;

namespace torneTec.HostCoreServer.Serialization
{
    internal static class SerializeMessageHandler
    {
        static SerializeMessageHandler()
        {
            AppDomain.CurrentDomain.DomainUnload += new EventHandler(DomainUnload);
            Handler = MessageHandlerFactory.CreateMessageHandler(211, 4, "CoreSerializeLib");
        }
        public static IMessageHandler Handler
        { get; private set; }

        public static IMessage Submit(BaseMessage message)
        {
            return Handler.SubmitMessage(message, null, null);
        }

        static void DomainUnload(object sender, EventArgs e)
        {
        }
    }
}
