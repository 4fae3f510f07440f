// Stand-in for the message base class of the maker's message-handler library.
using System.Collections.Generic;
using torneTec.Common.MessageHandlerInterfaces;

namespace torneTec.Common.MessageHandler
{
    public class BaseMessage
    {
        private readonly List<string> parameters = new List<string>();

        public BaseMessage(Severity severity)
        {
            this.Severity = severity;
        }

        public Severity Severity { get; private set; }
        public string ModuleName { get; set; }
        public int MainModuleNumber { get; set; }
        public int SubModuleNumber { get; set; }
        public int MessageCode { get; set; }
        public DialogFormat DialogFormat { get; set; }

        public IList<string> Parameters
        {
            get { return this.parameters; }
        }

        public void AddParameter(string parameter)
        {
            this.parameters.Add(parameter);
        }
    }
}
