/*
 * Defines four exception types, each with a fixed message. The string overloads append the given
 * detail in parentheses; for example, new TCPACKException("NAK") produces a message ending in
 * "invalid (NAK)".
 */
using System;

namespace GALTETIX.DEBUG.EXCEPTIONS
{
  public class NoDisplaysDetectedException : Exception
  {
    public NoDisplaysDetectedException() : base("No displays detected upon enumeration.") {}
  }
  public class TCPACKException : Exception
  {
    public TCPACKException() : base("TCP Message received did not start with ACK, and was thus invalid") {}
    public TCPACKException(string msg) : base("TCP Message received did not start with ACK, and was thus invalid ("+msg+")") {}
  }
  public class TCPNoBytesException : Exception
  {
    public TCPNoBytesException() : base("No bytes received via TCP connection. Check PipeMode") {}
    public TCPNoBytesException(string msg) : base("No bytes received via TCP connection. Check PipeMode (" + msg + ")") {}
  }
  public class NoUpdatesException : Exception
  {
    public NoUpdatesException() : base("No update packages were found connected to the system.") { }
    public NoUpdatesException(string msg) : base("No update packages were found connected to the system (" + msg + ")") { }
  }
}
