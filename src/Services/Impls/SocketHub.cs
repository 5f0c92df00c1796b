/*
 * SignalR hub that sends each new connection its own connection id and removes that id from the
 * shared SocketService.Sockets map when the connection closes.
 */
#pragma warning disable

using Com.Brimedor.Services.Interfaces;
using AutoWrapper.Filters;
using Microsoft.AspNetCore.SignalR;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Com.Brimedor.Services.Impls
{
    [AutoWrapIgnore]
    public partial class SocketHub : Hub<ISocketHub>
    {
        public override Task OnConnectedAsync()
        {
            string socketId = Context.ConnectionId;

            // Only the connecting client gets this message, and the send is not awaited before the
            // base method runs.
            Clients.Client(socketId).ReceiveMessage($"Votre socketId : {socketId}");
            System.Diagnostics.Debug.WriteLine($"Votre socketId : {socketId}");

            return base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            string socketId = Context.ConnectionId;

            // When the id was found in the map, the disconnect exception is dropped by passing
            // null. Otherwise the original exception is passed through.
            return base.OnDisconnectedAsync(
                SocketService.Sockets.Remove(socketId) ? null: exception
            );
        }
    }
}
