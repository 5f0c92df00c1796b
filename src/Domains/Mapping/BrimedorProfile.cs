using AutoMapper;
using Com.Brimedor.Domains.DTOs.Assemblers;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Mapping
{
    /// <summary>
    /// The AutoMapper maps the services ask for. Where an assembler converts a type, the map hands
    /// on to it.
    /// </summary>
    public class BrimedorProfile : Profile
    {
        public BrimedorProfile()
        {
            // Assemblers
            CreateMap<Article, ArticleDto>().ConvertUsing((s, _) => s.ToArticleDto());
            CreateMap<Article, ArticleLightDto>().ConvertUsing((s, _) => s.ToArticleLightDto());
            CreateMap<Comment, CommentDto>().ConvertUsing((s, _) => s.ToCommentDto());
            CreateMap<Theme, ThemeDto>().ConvertUsing((s, _) => s.ToThemeDto());
            CreateMap<Contributor, ContributorDto>().ConvertUsing((s, _) => s.ToContributorDto());
            CreateMap<Contributor, ContributorLightDto>().ConvertUsing((s, _) => s.ToContributorLightDto());
            CreateMap<Annotation, AnnotationDto>().ConvertUsing((s, _) => s.ToAnnotationDto());

            // Requests onto articles: the tags and documents are handled by ArticleService.
            CreateMap<CreateArticleRequest, Article>()
                .ForMember(d => d.Tags, o => o.Ignore())
                .ForMember(d => d.ArticleDocuments, o => o.MapFrom(_ => new List<Document>()));
            CreateMap<UpdateArticleRequest, Article>()
                .ForMember(d => d.Tags, o => o.Ignore())
                .ForMember(d => d.ArticleDocuments, o => o.Ignore())
                .ForMember(d => d.Status, o =>
                {
                    o.PreCondition(s => !string.IsNullOrEmpty(s.Status));
                    o.MapFrom(s => Enum.Parse<Status>(s.Status, true));
                });

            // The pushed notification of an article carries the article as JSON in data.
            CreateMap<ArticleDto, NotifContentDto>()
                .ForMember(d => d.Subject, o => o.MapFrom(s => s.Title))
                .ForMember(d => d.Content, o => o.Ignore())
                .ForMember(d => d.data, o => o.MapFrom(s => JsonConvert.SerializeObject(s)));
        }
    }
}
