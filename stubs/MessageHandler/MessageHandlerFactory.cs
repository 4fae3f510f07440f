// Stand-in for the handler factory of the maker's message-handler library: the handler turns a
// submitted message into its text, naming the module, its numbers, the code and the parameters.
using torneTec.Common.MessageHandlerInterfaces;

namespace torneTec.Common.MessageHandler
{
    public static class MessageHandlerFactory
    {
        public static IMessageHandler CreateMessageHandler(int mainModuleNumber, int subModuleNumber, string moduleName)
        {
            return new MessageHandler(moduleName);
        }

        private class MessageHandler : IMessageHandler
        {
            private readonly string moduleName;

            public MessageHandler(string moduleName)
            {
                this.moduleName = moduleName;
            }

            public IMessage SubmitMessage(BaseMessage message, object sender, object context)
            {
                return new Message(string.Format("{0}: {1} in {2} ({3}.{4}), message {5}: {6}",
                    this.moduleName, message.Severity, message.ModuleName,
                    message.MainModuleNumber, message.SubModuleNumber, message.MessageCode,
                    string.Join("; ", message.Parameters)));
            }
        }

        private class Message : IMessage
        {
            public Message(string text)
            {
                this.Text = text;
            }

            public string Text { get; private set; }
        }
    }
}
