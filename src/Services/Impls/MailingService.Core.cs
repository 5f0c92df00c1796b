/*
 * Gives MailingService the mail queue through its unit of work, so the mails it queues share that
 * unit's context.
 */
using Com.Brimedor.Repositories;

namespace Com.Brimedor.Services.Impls
{
    public partial class MailingService
    {
        private readonly UnitOfWork _unitOfWork;

        public MailingService(UnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        private ScheduledMailRepository ScheduledMailRepository => _unitOfWork.ScheduledMailRepository;
    }
}
