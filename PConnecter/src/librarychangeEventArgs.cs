using System;

namespace PConnecter
{
    /**
     * This particular class is an encapsustation of an event that can be fired whenever there is a
     * change to the command library.
     */
    public class librarychangeEventArgs:EventArgs
    {
        /// <summary>
        /// The definition that was added; PConnector serialises it and sends it to the peer as
        /// addCommand.
        /// </summary>
        public CommandDef commandDef;
         
        public librarychangeEventArgs(CommandDef commandDef)
        {
            this.commandDef = commandDef;
        }
    }
}
