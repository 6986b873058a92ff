/*
 * Converts short, int, long and uint values between host and network byte order through IPAddress.
 * The uint overloads reinterpret the bits as int first, because IPAddress offers only signed
 * overloads.
 */
using UnityEngine;
using System.Net;

public class ByteOrderConverter
{
    //这些和原系统中实现可能有些出入，比如有可能原系统中的htons实际上是一个高整形字节数转化到低整形，这里我采用了微软的标准：http://msdn.microsoft.com/en-us/library/system.net.ipaddress.networktohostorder.aspx
    public static short HostToNetworkOrder(short val)
    {
        return IPAddress.HostToNetworkOrder(val);
    }

    public static short NetworkToHostOrder(short val)
    {
        return IPAddress.NetworkToHostOrder(val);
    }

    public static int HostToNetworkOrder(int val)
    {
        return IPAddress.HostToNetworkOrder(val);
    }

    public static int NetworkToHostOrder(int val)
    {
        return IPAddress.NetworkToHostOrder(val);
    }

    public static long HostToNetworkOrder(long val)
    {
        return IPAddress.HostToNetworkOrder(val);
    }

    public static long NetworkToHostOrder(long val)
    {
        return IPAddress.NetworkToHostOrder(val);
    }

    /// <summary>
    /// The uint's bytes are reinterpreted as an int unchanged, swapped by the int overload when the
    /// host is little-endian, and then reinterpreted back. For example, 0x00000001 becomes
    /// 0x01000000 on a little-endian host.
    /// </summary>
    public static uint HostToNetworkOrder(uint val)
    {
        byte[] bytes = System.BitConverter.GetBytes(val);
        int tmp = System.BitConverter.ToInt32(bytes, 0);
        tmp = IPAddress.HostToNetworkOrder(tmp);
        bytes = System.BitConverter.GetBytes(tmp);
        return System.BitConverter.ToUInt32(bytes, 0);
    }

    /// <summary>
    /// Uses the same bit reinterpretation; the swap is its own inverse, so this gives the same
    /// bytes as the host-to-network overload.
    /// </summary>
    public static uint NetworkToHostOrder(uint val)
    {
        byte[] bytes = System.BitConverter.GetBytes(val);
        int tmp = System.BitConverter.ToInt32(bytes, 0);
        tmp = IPAddress.NetworkToHostOrder(tmp);
        bytes = System.BitConverter.GetBytes(tmp);
        return System.BitConverter.ToUInt32(bytes, 0);
    }
}
