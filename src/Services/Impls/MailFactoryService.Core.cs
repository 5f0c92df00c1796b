using Com.Brimedor.Repositories;

namespace Com.Brimedor.Services.Impls
{
    public partial class MailFactoryService
    {
        private readonly UnitOfWork _unitOfWork;
        private readonly IConfiguration _configuration;

        public MailFactoryService(UnitOfWork unitOfWork, IConfiguration configuration)
        {
            _unitOfWork = unitOfWork;
            _configuration = configuration;
        }

        private ScheduledMailRepository ScheduledMailRepository => _unitOfWork.ScheduledMailRepository;
    }
}
