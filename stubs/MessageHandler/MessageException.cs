// Stand-in for the exception wrapper of the maker's message-handler library.
using System;
using torneTec.Common.MessageHandlerInterfaces;

namespace torneTec.Common.MessageHandler.MessageWrapper
{
    public class MessageException : Exception
    {
        public MessageException(IMessage message)
            : base(message.Text)
        {
        }
    }
}
