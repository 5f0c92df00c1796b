namespace Com.Brimedor.Services.Interfaces
{
    /// <summary>
    /// Client methods of SocketHub.
    /// </summary>
    public interface ISocketHub
    {
        Task ReceiveMessage(string message);
    }
}
