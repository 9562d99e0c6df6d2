using System;
using System.Text;
using PConnecter;

namespace ExamplePlugin
{
    /**
     * An example plugin. It defines the command "message" with the attribute "text", prints every
     * message that the phone sends with it and answers through the phone's own command "message".
     * Usage: ExamplePlugin.exe ConnId DeviceId
     */
    class Program
    {
        static void Main(string[] args)
        {
            PConnector.Initialise("ExamplePlugin", int.Parse(args[0]), int.Parse(args[1]));
            PConnector.Connect();
            CommandDef message = new CommandDef("message", new string[] { "text" });
            message.EventCommandReceived += new onCommandReceived(onMessage);
            CommandLibrary.addCommandDef(message);
            PConnector.PublishLibrary();
            Console.WriteLine("Waiting for the phone; press Enter to stop.");
            Console.ReadLine();
            Environment.Exit(0);
        }

        /**
         * Prints the received text and sends it back to the phone.
         */
        static void onMessage(Object o, onCommandReceivedEventArgs e)
        {
            string text = Encoding.UTF8.GetString(e.remoteMessage.getAttributeValue("text"));
            Console.WriteLine("Received: " + text);
            try
            {
                RemoteMessage answer = new RemoteMessage("message", 1);
                answer.putAttribute("text", Encoding.UTF8.GetBytes("Received: " + text));
                PConnector.sendMessage(answer);
            }
            catch (Exception ex)
            {
                Console.WriteLine("The phone's library has no command \"message\": " + ex.Message);
            }
        }
    }
}
