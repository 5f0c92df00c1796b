/*
 * Stores the BrimedorContext and the AutoMapper mapper that the rest of AnnotationService works
 * with.
 */
using AutoMapper;
using Com.Brimedor.Entities;

namespace Com.Brimedor.Services.Impls
{
	public partial class AnnotationService
	{
		private readonly BrimedorContext _db;
		private readonly IMapper _mapper;

		public AnnotationService(BrimedorContext db, IMapper mapper)
		{
			_db = db;
			_mapper = mapper;
		}
	}
}
