using System.Net;
using System.Text;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Utilities.Constants;
using Com.Brimedor.Utilities.Helpers;

namespace Com.Brimedor.Utilities.Common
{
    /// <summary>
    /// Builds the content of the mails sent about an article: the given body, then the article's
    /// title, description and link, then a link to the attached document (data) when there is one.
    /// </summary>
    public static class MailService
    {
        public static MailContentDto GetMail(string to, string from, string subject, string body,
            Article article = null, string data = null, bool isAddSellaviaHeader = false)
            => Build(to, from, subject, body, article?.Id ?? 0, article?.Title, article?.Description,
                article?.CoverImage, data, isAddSellaviaHeader);

        public static MailContentDto GetMail(string to, string from, string subject, string body,
            ArticleDto article, string data = null, bool isAddSellaviaHeader = false)
            => Build(to, from, subject, body, article?.Id ?? 0, article?.Title, article?.Description,
                article?.CoverImage, data, isAddSellaviaHeader);

        /// <summary>
        /// The header (isAddSellaviaHeader) is the article's cover image; an article without id
        /// (not stored) adds no article part.
        /// </summary>
        private static MailContentDto Build(string to, string from, string subject, string body,
            long articleId, string title, string description, string cover, string data, bool withHeader)
        {
            var content = new StringBuilder();
            if (withHeader && !string.IsNullOrWhiteSpace(cover))
                content.Append($"<div><img src=\"{WebUtility.HtmlEncode(cover)}\" alt=\"{WebUtility.HtmlEncode(title)}\" style=\"max-width:100%\"/></div>");

            content.Append(body);

            if (articleId > 0)
            {
                content.Append($"<h3>{WebUtility.HtmlEncode(title)}</h3>");
                if (!string.IsNullOrWhiteSpace(description))
                    content.Append($"<p>{WebUtility.HtmlEncode(description)}</p>");
                content.Append($"<p><a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(articleId))}\">Voir la publication</a></p>");
            }

            if (!string.IsNullOrWhiteSpace(data))
                content.Append($"<p><a href=\"{WebUtility.HtmlEncode(data)}\">Télécharger le document</a></p>");

            return new MailContentDto
            {
                to = to,
                expediteur = from,
                Subject = subject,
                Content = content.ToString()
            };
        }
    }
}
