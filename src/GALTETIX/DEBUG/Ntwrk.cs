/*
 * Looks up and caches this machine's IPv4 address by resolving its own host name through DNS. The
 * lookup runs once, on first use of the class, and the cached value stays until RefreshIPV4
 * repeats it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Meltenex.GenericTCP;
using static GALTETIX.ENUMS.DEVICES;

namespace GALTETIX.DEBUG
{
  public static class Ntwrk
  {
    private static IPAddress _IPV4_ADR;
    /// <summary>
    /// Returns "?" when no IPv4 address was found or the lookup failed.
    /// </summary>
    public static string IPV4_ADDR { 
      get 
      {
        if(_IPV4_ADR != null)
          return _IPV4_ADR.ToString();
        else
          return "?";
      } 
    }

    static Ntwrk() {
      _IPV4_ADR = FindIPV4();
    }

    /// <summary>
    /// Returns the first InterNetwork address in the host entry's order and skips IPv6 entries. If
    /// the DNS lookup fails, the error is logged and null is returned.
    /// </summary>
    private static IPAddress FindIPV4() 
    {
      try {
        IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
        foreach(IPAddress ip in host.AddressList) {
          if(ip.AddressFamily == AddressFamily.InterNetwork) {
            return ip;
          }
        }
      }
      catch(Exception e) {
        ELog.SaveException(e, "Failed to get host. (Disconnected from network?)");
      }
      return null;
    }

    /// <summary>
    /// Replaces the cached address and returns its text form, or "?" when none was found.
    /// </summary>
    public static string RefreshIPV4() 
    {
      _IPV4_ADR = FindIPV4();
      return IPV4_ADDR;
    }

    public static List<IPAddress> FindDevices(DEVICE d) {
      List<IPAddress> found = new List<IPAddress>();
      IPHostEntry host;
      TCPCommunicator tcp;
      try {
        host = Dns.GetHostEntry(Dns.GetHostName());
        foreach(IPAddress ip in host.AddressList) {
        }
      }
      catch{}
      return found;
    }
  }
}
