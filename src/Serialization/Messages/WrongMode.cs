/*
 * Warning message with the given mode text as its only parameter, coded 2 under module 211,
 * submodule 4. These are the numbers SerializeMessageHandler's handler is created with.
 */
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandlerInterfaces;

namespace torneTec.HostCoreServer.Serialization.Messages
{
    public class WrongMode : BaseMessage
    {
        /// <summary>
		/// Creates a message object.
        /// </summary>
		/// <param name="Mode">Not translated.</param>
        public WrongMode(string Mode)
            : base(Severity.SV_WARNING)
        {
            this.ModuleName = "Serialization";
            this.MainModuleNumber = 211;
            this.SubModuleNumber = 4;
            this.MessageCode = 2;
            this.DialogFormat = DialogFormat.Both;
            this.AddParameter(Mode); //0
        } 
    }
}
