/*
 * Gives CommonService the resource and document repositories, read from the injected UnitOfWork on
 * each access so that both share its context.
 */
using Com.Brimedor.Repositories;

namespace Com.Brimedor.Services.Impls
{
    public partial class CommonService
    {
        private readonly UnitOfWork _unitOfWork;

        public CommonService(UnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        private ResourceRepository ResourceRepository => _unitOfWork.ResourceRepository;
        private DocumentRepository DocumentRepository => _unitOfWork.DocumentRepository;
    }
}
