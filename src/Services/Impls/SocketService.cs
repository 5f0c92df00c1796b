#pragma warning disable

using System.Collections.Generic;

namespace Com.Brimedor.Services.Impls
{
    public class SocketService
    {
        //Socket id -> User id
        public static Dictionary<string, string> Sockets { get; } = new();
    }
}
