using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Meltenex.DRADARIO_S.TCP
{
    static class STATICS
    {
        /// <summary>
        /// Builds COMMAND|P1|...|PN followed by a NUL, upper-cased and ASCII-encoded. Example:
        /// ("set", {1, "a"}) gives "SET|1|A\0".
        /// </summary>
        public static List<byte> createDRADARIOMessage(string command, List<object> parameters)
        {
            //DRADARIO_ESTABLISH_CONNECTION<NULL>
            //DRADARIO_SET_VALUE|VALUE1|VALUE2|VALUE 3|…|VALUEN<NULL>

            string message = "";

            message += command.ToUpper() + '|';

            foreach (var p in parameters)
            {
                message += p.ToString().ToUpper() + '|';
            }


            // Drops the trailing '|'. With no parameters the result is "COMMAND\0".
            message = message.Remove(message.Length - 1) + '\0';



            // ASCIIEncoding replaces characters outside ASCII with '?'.
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            return encoding.GetBytes(message).ToList();
        }

        public static bool receiveDRADARIOMessage(Meltenex.GenericTCP.TCPCommunicator tcpC, out List<string> message)
        {
            string messageRecievedSoFar = tcpC.unreadMessages;

            int numBytes;
            List<byte> buffer;
            System.Text.ASCIIEncoding encoding;
            // Reads until a NUL arrives, starting from what an earlier read brought after its
            // message. A zero-byte read returns false with a null message, drops that text and
            // clears connectionMade.
            while (!(messageRecievedSoFar.Contains('\0')))
            {
                numBytes = 0;
                buffer = new List<byte>();
              tcpC.listen_readFromStream(buffer, ref numBytes);
                if (numBytes == 0)
                {
                    message = null;
                    tcpC.unreadMessages = "";
                    tcpC.connectionMade = false;
                    return false;
                }
                else
                {
                    encoding = new System.Text.ASCIIEncoding();
                    messageRecievedSoFar += encoding.GetString(buffer.ToArray());
                }
            }

            // Text after the first NUL, such as the next message read in the same chunk, is kept
            // for the next call.
            tcpC.unreadMessages = messageRecievedSoFar.Substring(messageRecievedSoFar.IndexOf('\0') + 1);
            message = messageRecievedSoFar.ToUpper().Split('\0').First().Split('|').ToList();  return true;
        }
        
        public static List<string> parseDRADARIOMessage(List<byte> messageBytes)
        {
            
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            var s = encoding.GetString(messageBytes.ToArray());

            // Same rule as the network read: upper-case, keep text up to the first NUL, split on
            // '|'.
            return s.ToUpper().Split('\0').First().Split('|').ToList();
        }

        public static List<string> parseDRADARIOMessage(string s)
        { return s.ToUpper().Split('\0').First().Split('|').ToList(); }
    }
}
