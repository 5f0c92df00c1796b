namespace Com.Brimedor.Services.Interfaces
{
    /// <summary>
    /// Sends the queued mails, run by ScheduleService.
    /// </summary>
    public interface IMailFactoryService
    {
        Task BulkSendMails();
    }
}
