// Stand-in for the interfaces and enums of the maker's message-handler library; only the members
// that CoreSerializeLib uses.
using torneTec.Common.MessageHandler;

namespace torneTec.Common.MessageHandlerInterfaces
{
    public enum Severity
    {
        SV_WARNING,
    }

    public enum DialogFormat
    {
        Both,
    }

    /// <summary>
    /// A submitted message, with the text built from it.
    /// </summary>
    public interface IMessage
    {
        string Text
        { get; }
    }

    public interface IMessageHandler
    {
        IMessage SubmitMessage(BaseMessage message, object sender, object context);
    }
}
