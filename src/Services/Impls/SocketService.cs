/*
 * Holds one static, process-wide map from connection id to user id.
 */
#pragma warning disable

using System.Collections.Generic;
using System.Net.WebSockets;

namespace Com.Brimedor.Services.Impls
{
    public class SocketService
    {
        //Socket id -> User id
        public static Dictionary<string, string> Sockets { get; } = new();
    }
}
