/*
 * Warning message for data that can't be read, coded 1 under module 211, submodule 4. These are
 * the same module numbers SerializeMessageHandler creates its handler with. It takes a file name
 * and a reason as its parameters.
 */
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandlerInterfaces;

namespace torneTec.HostCoreServer.Serialization.Messages
{
    public class CannotReadData : BaseMessage
    {
        /// <summary>
		/// Creates a message object.
        /// </summary>
		/// <param name="Filename">Not translated.</param>
		/// <param name="Reason">Not translated.</param>
        public CannotReadData(string Filename, string Reason)
            : base(Severity.SV_WARNING)
        {
            this.ModuleName = "Serialization";
            this.MainModuleNumber = 211;
            this.SubModuleNumber = 4;
            this.MessageCode = 1;
            this.DialogFormat = DialogFormat.Both;
            this.AddParameter(Filename); //0
            this.AddParameter(Reason); //1
        } 
    }
}
