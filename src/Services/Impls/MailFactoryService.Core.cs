/*
 * Holds the unit of work, configuration and logger with which MailFactoryService sends queued
 * mails.
 */
using Com.Brimedor.Repositories;

namespace Com.Brimedor.Services.Impls
{
    public partial class MailFactoryService
    {
        private readonly UnitOfWork _unitOfWork;
        private readonly IConfiguration _configuration;
        private readonly ILogger<MailFactoryService> _logger;

        public MailFactoryService(UnitOfWork unitOfWork, IConfiguration configuration, ILogger<MailFactoryService> logger)
        {
            _unitOfWork = unitOfWork;
            _configuration = configuration;
            _logger = logger;
        }

        /// <summary>
        /// Read through the unit on each access; the mails it returns are tracked, so the unit's
        /// save writes any changes made to them.
        /// </summary>
        private ScheduledMailRepository ScheduledMailRepository => _unitOfWork.ScheduledMailRepository;
    }
}
