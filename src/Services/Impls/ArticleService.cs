
using AutoMapper;
using Com.Brimedor.Domains;
using Com.Brimedor.Domains.DTOs.Assemblers;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Enums;
using Com.Brimedor.Models.Requests;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Repositories.Interfaces;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Utilities.Common;
using Com.Brimedor.Utilities.Constants;
using Com.Brimedor.Utilities.Helpers;
using static Com.Brimedor.Utilities.Constants.CommonConstants;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using Stripe;
using System.Text.Json;

using System.Text.RegularExpressions;

using PaymentStatus = Com.Brimedor.Domains.Enums.PaymentStatus;
using PaymentMethod = Com.Brimedor.Domains.Enums.PaymentMethod;
using EtatSignalement = Com.Brimedor.Domains.Enums.EtatSignalement;
using NotificationType = Com.Brimedor.Domains.Enums.NotificationType;
using File = System.IO.File;
using Com.Brimedor.Domains.Dtos.Common;
using System.Web;
using Com.Brimedor.Entities;
using NCrontab;

namespace Com.Brimedor.Services.Impls
{
    public partial class ArticleService : IArticleService
    {
        /// <summary>
        /// Adds a comment, or a reply when request.ParentId is set, to article id, together with
        /// any attached source files, then optionally broadcasts a notification. It returns true on
        /// success and signals every failure by throwing.
        /// </summary>
        public async Task<bool> Comment(UserIdentity user, long id, CommentRequest request)
        {
            // Stays null for a top-level comment, so ParentId below becomes null.
            Comment? cm = null!;
            if (request.ParentId != null)
            {
                // The parent is looked up only to confirm it exists and to take its Id; the false
                // argument is passed through unchanged to the repository.
                cm = await _commentRepository.GetAsync(x => x.Id == request.ParentId, false);
                // A ParentId that matches no comment stops the call before anything is added, so
                // no orphan reply can be created.
                if (cm == null)
                    throw new ApplicationEx("Le commentaire fournie en tant que parent n\'existe pas.");
            }

            // Built before the save, but only sent at the end and only when request.IsStatique is
            // false; its recipient is the commenting user's own id.
            NotifContentDto notifContent = new()
            {
                type = NotificationType.Commentaire,
                Content = $"Votre {user.Profil.TerminologyPremium} à publié un nouveau commentaire sur le projet N°{id} que vous suivez.",
                Subject = EnumHelpers.GetEnumDescription(NotificationType.Commentaire),
                to = user.Id,
                emailFrom = CommonConstants.EmailExpediteur
            };

            // Content uses the null-forgiving operator, so request.Comment is expected to be set
            // by the caller's validation.
            var comment = new Comment
            {
                Content = request.Comment!,
                UserId = user.Id,
                ArticleId = id,
                ParentId = cm?.Id
            };
            // The comment is only staged here; it is written in the single save after the
            // attachments are staged, so comment and documents are committed together.
            _commentRepository.Add(comment);

            // An empty or null Sources list skips the upload loop entirely and the comment is
            // stored without documents.
            if (request.Sources != null && request.Sources!.Any())
            {
                foreach (var d in request.Sources)
                {
                    // The first invalid entry throws before SaveChangesAsync is reached, so
                    // neither the comment nor any of its documents reaches the database.
                    if (!FilesHelper.IsValidBase64(d.ContentBase64))
                        throw new ApplicationEx($"Le fichier envoyé ({d.Reference}) n\'est pas valide.");
                    // Source holds whatever string the upload service returns for the base64
                    // content; "comment" is passed as its second argument.
                    var document = new Document
                    {
                        Source = await _filesService.UploadImageToCloudinary(d.ContentBase64, "comment"),
                        Reference = d.Reference,
                        Type = d.Type,
                    };
                    _documentRepository.Add(document);
                    // Adding the document to the comment's CommentDocuments collection is what
                    // links the two; the Document itself carries no comment key here.
                    comment.CommentDocuments!.Add(document);
                }
            }

            // One commit for the comment and all its staged documents.
            await _unitOfWork.SaveChangesAsync();

            if (!request.IsStatique)
            {
                // Clients.All sends the message to every connected SignalR client; filtering by
                // the to field is left to whoever receives it.
                await _hubContext.Clients.All.SendAsync("notif", notifContent);
            }

            return true;
        }
        /// <summary>
        /// Creates an article for the user from the request, links its tags and uploaded documents,
        /// commits, then queues a confirmation mail, notifies active users and broadcasts a
        /// notification built from the mapped ArticleDto, which it returns.
        /// </summary>
        public async Task<ArticleDto> Create(UserIdentity user, CreateArticleRequest request)
        {
            // AutoMapper builds the entity from the request; OwnerId is filled afterwards only
            // when a user is given.
            var article = _mapper.Map<Article>(request);
            if (user != null)
                article.OwnerId = user.Id;
            _articleRepository.Add(article);

            // request.Tags is dereferenced with the null-forgiving operator, so the request must
            // carry a tag list, possibly empty.
            foreach (var tagName in request.Tags!)
            {
                // Looks the tag up by exact name; a name not yet stored becomes a new Tag staged
                // in the same unit of work.
                var tag = await _tagRepository.GetAsync(x => x.Name == tagName);
                if (tag is null)
                    tag = _tagRepository.Add(new Tag() { Name = tagName, CreatedBy = user?.Id });

                // Keeps a running article count per tag: a new tag whose NbrArticle is null gets
                // 1, an existing tag with 4 becomes 5.
                tag.NbrArticle = tag.NbrArticle == null ? 1 : tag.NbrArticle + 1;

                // The join row references the article and tag objects rather than ids, because
                // neither has a database id before the save.
                _articleTagRepository.Add(new ArticleTag
                {
                    Article = article,
                    Tag = tag,
                    CreatedBy = user?.Id
                });
            }

            // Documents follow the same rule as comment sources: each must be valid base64, and
            // the first invalid one throws before anything is saved.
            if (request.Documents != null && request.Documents!.Any())
            {
                foreach (var d in request.Documents)
                {
                    if (!FilesHelper.IsValidBase64(d.ContentBase64))
                        throw new ApplicationEx($"Le fichier envoyé ({d.Reference}) n\'est pas valide.");
                    var document = new Document
                    {
                        Source = await _filesService.UploadImageToCloudinary(d.ContentBase64, "article"),
                        Reference = d.Reference,
                        Type = d.Type,
                    };
                    _documentRepository.Add(document);
                    article.ArticleDocuments!.Add(document);
                }
            }

            // Commits article, tags, join rows and documents together; article.Id is only known
            // after this point and is used in the mail links below.
            await _unitOfWork.SaveChangesAsync();
            // Works on the in-memory ArticleDocuments just added, so no extra query is needed; the
            // result is null when the article has no documents.
            var fileBinaryDto = ArticleHasNoFile(article);

            MailContentDto mailContent = new()
            {
                to = user.Mail!,
                expediteur = CommonConstants.EmailExpediteur,
                Subject = $"PASS - Confirmation de publication d\'un nouveau {user.Profil.TerminologyPremium}",
                Content = "Votre demande a été soumise avec succès et est en attente de validation. ",
            };
            // A null result counts as false; either branch appends a link to the article page
            // built from article.Id.
            if (fileBinaryDto?.isListOfBinary ?? false)
            {
                mailContent.Content += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(article.Id))}\">Voir la publications;</a>";
            }
            else
            {
                mailContent.Content += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(article.Id))}\">Voir la publications;</a>";
            }
            // Builds the scheduled mail from the content and stores it, so sending happens later
            // through the scheduled-mail store rather than inside this request.
            ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
            await _scheduledMailRepository.AddSync(scheduledMail);

            NotifContentDto notifContent = new()
            {
                type = NotificationType.MiseAJour,
                Content = $"L\'équipe {CommonConstants.EmailExpediteur} vous souhaite la Bienvenue. Votre {user.Profil.TerminologyPremium} a été enregistré.",
                Subject = "Confirmation d\'envoi.",
                to =  user.Id,
                emailFrom = CommonConstants.EmailExpediteur
            };

            #region send notification to all users
            // Loads users with no filter; the 0, 0 arguments are passed as is to the repository.
            var users = await _userRepository.GetAllAsync(null, false, 0, 0);

            foreach (User us in users.AsEnumerable())
            {
                // Only users whose Status is Activer are contacted; others are skipped.
                if (us.Status == Com.Brimedor.Domains.Enums.Status.Activer)
                {
                    var mailBodyToAdminOrPorteur = $"Une nouvelle {user.Profil.TerminologyPremium} de {article.Category} a été publié.<br>";
                    // The mail is built with the article and the document data found above, if
                    // any.
                    _ = await EmailHelper.GetCmpAsync(MailService.GetMail(us.Mail!, CommonConstants.EmailExpediteur,
                        $"PASS-Publication d\'une {user.Profil.TerminologyPremium}",
                        mailBodyToAdminOrPorteur, article, fileBinaryDto?.Data!));

                    // Every active user also gets a stored MiseAJour notification with the same
                    // HTML text as the mail body.
                    await _userNotificationService.CreateUserNotification(NotificationType.MiseAJour, mailBodyToAdminOrPorteur, us.Id);
                }
            }
            #endregion

            // The returned DTO comes from the saved entity, so it carries the database-generated
            // Id.
            ArticleDto articleDto = _mapper.Map<ArticleDto>(article);
            // The notification starts as a mapping of the article DTO and then has its text,
            // subject, recipient and sender overwritten.
            var notif = _mapper.Map<NotifContentDto>(articleDto);
            notif.Content = notifContent.Content;
            notif.Subject = notifContent.Subject;
            notif.to = user.Id;
            notif.emailFrom = CommonConstants.EmailExpediteur;

            // Strips large base64 strings from the payload so embedded file contents are not
            // pushed to every SignalR client.
            notif.data = FileHelperExtension.RemoveLargeBase64Strings(notif.data);

            await _hubContext.Clients.All.SendAsync("notif", notif);
            // Stores a personal notification for the creator in addition to the broadcast.
            await _userNotificationService.CreateUserNotification(NotificationType.MiseAJour, notifContent.Content, notifContent.to);

            return articleDto;
        }
        /// <summary>
        /// Uploads extra files for article id, stores one Document per file, then queues a mail
        /// whose kind depends on request.UploadType.
        /// </summary>
        public async Task<bool> Upload(UserIdentity user, long id, UploadFilesRequest request)
        {
            // A null or empty file list is rejected before any upload.
            if (request.Files == null || request.Files.Count == 0)
                throw new ApplicationEx("Aucun fichier envoyé.");
            foreach (var file in request.Files)
            {
                // Validation runs per file inside the loop, so files before an invalid one have
                // already been uploaded and saved when it throws.
                if (!FilesHelper.IsValidBase64(file.Source))
                    throw new ApplicationEx($"Le fichier envoyé ({file.Reference}) n\'est pas valide.");

                // The file's Reference is passed as the second argument to the upload service,
                // where Create and Comment pass a fixed word.
                var source = await _filesService.UploadImageToCloudinary(file.Source, file.Reference);
                // Document.Type comes from file.Extension and IdArticle links the row directly to
                // the article.
                _documentRepository.Add(new Document
                {
                    Source = source,
                    Reference = file.Reference,
                    Type = file.Extension,
                    IdArticle = id,
                    CreatedBy = user.Id,
                });
                // Saving after each file commits them one by one rather than as a batch.
                await _unitOfWork.SaveChangesAsync();
            }
            // The mail is chosen only after every document is saved, so an unknown upload type
            // throws with the files already stored.
            switch (request.UploadType)
            {
                case UploadType.CreateProject:
                    {
                        MailContentDto mailContent = new()
                        {
                            to = user.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            Subject = $"PASS - Confirmation de publication d\'un nouveau {user.Profil.TerminologyPremium}",
                            Content = "Votre demande a été soumise avec succès et est en attente de validation. ",
                        };
                        // Reloads the article's documents, which now include the files saved
                        // above, to pick the link wording.
                        var fileBinaryDto = await ArticleHasNoFile(id);
                        // When the flag is true the mail links to the article page; when false it
                        // links directly to the Data string of the first document.
                        if ((bool)fileBinaryDto.isListOfBinary!)
                        {
                            mailContent.Content += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                            $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(id))}\">Voir la publications;</a>";
                        }
                        else
                        {
                            mailContent.Content += "Vous pouvez télécharger le document en vous cliquant sur le lien suivant : " +
                            $"<a href=\"{fileBinaryDto.Data}\"> téléchargement du {user.Profil.TerminologyPremium};</a><br>";
                        }
                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);
                        break;
                    }

                // Tells the article's owner that the current user asks to contribute.
                case UploadType.CreateContribution:
                    {
                        // The owner is loaded only to read its mail address; the article and its
                        // Owner are expected to exist.
                        string? emailCreator = (await _articleRepository.GetByIncludes(x => x.Id == id,
                                query =>
                                    query.Include(x => x.Owner!)
                            )).Owner!.Mail;
                        var fileBinaryDto = await ArticleHasNoFile(id);
                        // The requester's display name is read from the first user whose Mail
                        // matches the current user's mail.
                        MailContentDto mailContent = new()
                        {
                            to = emailCreator!,
                            expediteur = CommonConstants.EmailExpediteur,
                            Subject = $"PASS - Nouvelle demande de contribution au {user.Profil.TerminologyPremium} {id} que vous avez publié",
                            Content = $"{_userRepository.GetAll(x => x.Mail == user.Mail).Select(x => x.Informations!.FirstName + " " + x.Informations.LastName).FirstOrDefault()}" +
                            $" demande à contribuer au {user.Profil.TerminologyPremium} {id}<br>",
                        };

                        if ((bool)fileBinaryDto.isListOfBinary!)
                        {
                            mailContent.Content += "Vous pouvez télécharger le document en vous cliquant sur le lien suivant : " +
                                $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(id))}\">Voir la demande de contribution;</a>";
                        }
                        else
                        {
                            mailContent.Content += "Vous pouvez télécharger le document en vous cliquant sur le lien suivant : " +
                                $"<a href=\"{fileBinaryDto.Data}\">Voir la demande de contribution;</a>";
                        }

                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);
                        break;
                    }

                // Any other UploadType value ends the call with an exception.
                default:
                    throw new ApplicationEx("Type de fichier inconnu.");

            }

            return true;
        }
        /// <summary>
        /// Stores one numbered chunk of a large file in the web root, then mails and notifies each
        /// follower listed in the request; ConcatFile later joins the chunks.
        /// </summary>
        public async Task<bool> UploadBypart(UserIdentity user, long id, UploadArticleFilesByPartRequest request)
        {
            // Path.GetFileName keeps only the text after the last directory separator, so the
            // chunk is written directly in WebRootPath under "{Key}_{Part}".
            await Infrastructure.Helpers.FileManager.Upload(request.File, _hostingEnvironment.WebRootPath,
                Path.GetFileName($"{request.FileInstanceDocument!.Key}_{request.Part}"));
            // A null FollowerIds list is treated as empty, so the method then only stores the
            // chunk.
            foreach (string idUser in request.FollowerIds ?? new())
            {
                #region send notification to all users
                // The same body serves as mail text and as stored notification text.
                string mailBodyToAdminOrPorteur = $"Tous les fichers {request.DocumentReferences} du \'{user.Profil.TerminologyPremium}\' {id} partagé par votre Abonnée a été publié.<br>";

                // A follower id that matches no user gets no mail, but still receives the stored
                // notification below.
                User contributeur = await _userRepository.GetByIncludesAsync(x => x.Id == idUser,
                            null,
                         false);
                if (contributeur is not null)
                {
                    // An empty ArticleDto is passed to GetMail, so no article data is added to
                    // this mail.
                    ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(
                        MailService.GetMail(contributeur.Mail!, CommonConstants.EmailExpediteur,
                        $"PASS-Publication d\'une {user.Profil.TerminologyPremium}",
                        mailBodyToAdminOrPorteur, new ArticleDto()));
                    await _scheduledMailRepository.AddSync(scheduledMail);
                }


                // Created for every listed id, whether or not the user was found.
                await _userNotificationService.CreateUserNotification(NotificationType.MiseAJour, mailBodyToAdminOrPorteur, idUser);
                #endregion
            }
            return true;
        }
        /// <summary>
        /// Joins the chunks stored by UploadBypart into one upload, records it as a document of
        /// article id, then mails the user a confirmation.
        /// </summary>
        public async Task<bool> ConcatFile(UserIdentity user, long id, ConcatFileRequest request)
        {
            // Fetched at the start; its ArticleDocuments are read later when choosing the mail
            // links.
            var article = await _articleRepository.GetAsync(x => x.Id == id);
            List<string> blocks = new();
            // Chunk names are numbered from 1: with PartCount 3 the files read are
            // "{BlobReference}_1", "_2" and "_3", in that order.
            for (var count = 0; count < request.PartCount; count++)
            {
                var name = $"{request.BlobReference}_{count + 1}";
                var trustedFileNameForFileStorage = Path.GetFileName(name);
                var fileToUpload = Path.Combine(_hostingEnvironment.WebRootPath, trustedFileNameForFileStorage);
                // Each chunk is read as text, so the parts must be text fragments whose
                // concatenation in part order forms the content passed to the upload service.
                blocks.Add(await File.ReadAllTextAsync(fileToUpload));
            }
                // The joined text goes to the same upload call that other methods feed with base64
                // content.
                var uploadedNewFile = await _filesService.UploadImageToCloudinary(string.Concat(blocks), request.FileReference!);
                // Type is fixed to "Pdf" for every concatenated upload.
                _documentRepository.Add(new Document()
                {
                    Source = uploadedNewFile,
                    Reference = request.FileReference,
                    CreatedBy = user.Id,
                    IdArticle = id,
                    LastModifiedBy = user.Id,
                    Type = "Pdf",
                });
                await _unitOfWork.SaveChangesAsync();


            MailContentDto mailContent = new()
            {
                to = user.Mail!,
                expediteur = CommonConstants.EmailExpediteur,
                Subject = $"PASS - Confirmation de publication d\'un nouveau {user.Profil.TerminologyPremium}",
                Content = "Votre demande a été soumise avec succès et est en attente de validation. ",
            };
            // Reloads the documents, including the one just saved, to choose the link wording.
            var fileBinaryDto = await ArticleHasNoFile(id);

            if ((bool)fileBinaryDto.isListOfBinary!)
            {
                // The link is appended once per document whose Type contains "listOfImage": two
                // such documents put it in the mail twice, none adds nothing.
                foreach (var document in article.ArticleDocuments!.Where(d => d.Type!.Contains("listOfImage")))
                {
                    mailContent.Content += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                        $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(article.Id))}\"> Voir la publications;</a>";
                }
            }
            else
            {
                mailContent.Content += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                    $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(article.Id))}\"> Voir la publications;</a>";
            }
            ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
            await _scheduledMailRepository.AddSync(scheduledMail);
            return true;
        }
        /// <summary>
        /// Removes article id and commits; the repository's Remove receives whatever GetAsync
        /// returned.
        /// </summary>
        public async Task<bool> Delete(long id)
        {
            var article = await _articleRepository.GetAsync(x => x.Id == id);
            _articleRepository.Remove(article);
            await _unitOfWork.SaveChangesAsync();
            return true;
        }
        /// <summary>
        /// Toggles whether the user follows article id: the first call adds a Follower row, the
        /// next removes it, and so on.
        /// </summary>
        public async Task<bool> ToggleFollow(UserIdentity user, long id)
        {
            // The match uses CreatedBy, while UserId is set to the same value when a row is added.
            var follower = await _followerRepository.GetAsync(x => x.ArticleId == id && x.CreatedBy == user.Id);
            if (follower is not null)
                _followerRepository.Remove(follower);
            else
                _followerRepository.Add(new Follower() { ArticleId = id, CreatedBy = user.Id, UserId = user.Id });

            await _unitOfWork.SaveChangesAsync();

            return true;
        }
        /// <summary>
        /// Returns one article as an ArticleDto with its related data, comment sources, total
        /// support amount and user-specific flags.
        /// </summary>
        public async Task<ArticleDto?> Get(UserIdentity user, long id)
        {
            // Each include loads a relation that the mapping to ArticleDto reads; comment likes
            // come in through ThenInclude.
            var article = await _articleRepository.GetByIncludes(x => x.Id == id,
                query => query.Include(x => x.Supporters!),
                query => query.Include(x => x.Theme!),
                query => query.Include(x => x.Owner!).ThenInclude(x => x.Informations!),
                query => query.Include(x => x.Tags!).ThenInclude(x => x.Tag),
                query => query.Include(x => x.ArticleDocuments!),
                query => query.Include(x => x.Followers!),
                query => query.Include(x => x.Comments!).ThenInclude(x => x.LikeCommentaires!),
                query => query.Include(x => x.Votes!),
                query => query.Include(x => x.Contributors!)
                );

            var dto = _mapper.Map<ArticleDto>(article);
            // An id that matches no article yields a null DTO from the mapper, which becomes an
            // exception here.
            if (dto == null)
                throw new ApplicationEx("Elément introuvable...");

            if (dto.Comments != null)
            {
                foreach(var element in dto.Comments)
                {
                    // Sources are reloaded per comment by finding documents linked to that
                    // comment, so an article with N comments costs N extra queries.
                    element.Sources = (await _documentRepository.GetAllAsync(x => x.Comments.Any(c => c.Id == element.Id), null, false, 1)).ToDocumentDto().ToList();
                }
            }

            // Sums Amount over every Supporter row of the article, whatever its payment status.
            dto.AmountSupported = await _supporterRepository.GetAll(x => x.ArticleId == id).SumAsync(x => x.Amount);

            // For an anonymous caller the three flags keep their default values.
            if (user is not null)
            {
                // Checks for a Follower row created by the user, the same key ToggleFollow uses.
                dto.IsFollowed = _followerRepository.Get(x => x.CreatedBy == user.Id && x.ArticleId == id) is not null;
                if (article.Contributors != null) dto.IsContributed = article.Contributors.Any(x => x.UserId == user.Id);
                if (article.LikeCommentaire != null) dto.HasLikedTheProject = article.LikeCommentaire.Any(x => x.CreatedBy == user.Id);
            }

            return dto;
        }
        /// <summary>
        /// Returns one page of articles matching the filters built from the request, enriched per
        /// item with avatar, documents, header image, follow flag and support total.
        /// </summary>
        public async Task<PaginationResult<ArticleLightDto>> GetAll(UserIdentity? user, ListArticleRequest request)
        {
            // DynamicHelper turns the request's filter values into a predicate on Article.
            var criteria = DynamicHelper.CreateFilterExpression<Article, ListArticleRequest>(request);

            // Include chain for everything the light DTO mapping reads, including comments with
            // their authors, documents and replies' documents.
            Func<IQueryable<Article>, IIncludableQueryable<Article,object?>>? query =
                query => query.Include(x => x.Owner!).ThenInclude(x => x.Informations)
                .Include(x => x.Theme!)
                .Include(x => x.Contributors!)
                .Include(x => x.Followers!)
                .Include(x => x.Votes!)
                .Include(x => x.Tags!).ThenInclude(x => x.Tag)
                .Include(x => x.ArticleDocuments!)
                .Include(x => x.Supporters!)
                .Include(x => x.Comments!).ThenInclude(x => x.User!).ThenInclude(x => x.Informations!)
                .Include(x => x.Comments!).ThenInclude(x => x.CommentDocuments!)
                .Include(x => x.Comments!).ThenInclude(x => x.Replies!).ThenInclude(x => x.CommentDocuments!);


            // Paging and sort direction come straight from the request; TotalRowCount counts all
            // matching rows, not only this page.
            var result = await _articleRepository.GetByIncludeWithPaginationAsync(
                criteria,
                query,
                request.IsDescOrder,
                request.Page,
                request.PerPage
            );

            var items = _mapper.Map<IEnumerable<ArticleLightDto>>(result.Rows);
            foreach (var element in items)
            {
                // Replaces the owner's Avatar with what FilesHelper.ConvertHttpToByte returns for
                // it; a null avatar is passed as an empty string.
                element.Owner!.Avatar = await FilesHelper.ConvertHttpToByte(element.Owner!.Avatar ?? "");
                // IsFollowed is false for anonymous callers and otherwise checks the loaded
                // Followers for a row created by the user.
                element.IsFollowed = user != null && element.Followers!.Any(x => x.CreatedBy == user.Id);
                // Reloads only documents of the article that belong to no comment, so comment
                // attachments are not listed as article documents.
                element.Documents = (await _documentRepository.GetAllAsync(x => x.IdArticle == element.Id && !x.Comments.Any(), null, false, 2)).ToDocumentDto().ToList();
                // The header image is the Source of the first document whose ChampsReference is
                // "emailHeader", or null if there is none.
                element.ImageHeader = element!.Documents!.FirstOrDefault(x => x.ChampsReference == "emailHeader")?.Source ?? null;
                // Each item runs its own sum query, so a page of N items adds N of these on top of
                // the document queries.
                element.AmountSupported = await _supporterRepository.GetAll(x => x.ArticleId == element.Id).SumAsync(x => x.Amount);
            }

            return new PaginationResult<ArticleLightDto>(items, result.TotalRowCount);
        }
        /// <summary>
        /// Returns the top-level comments of article id, each with its documents, author, likes and
        /// one level of replies with their documents and authors.
        /// </summary>
        public async Task<IEnumerable<CommentDto>> GetAllComment(UserIdentity? userIdentity, long id)
        {
            // ParentId == null keeps replies out of the root list; they appear only inside their
            // parent's Replies.
            var comments = await _commentRepository.GetAllAsync(
                x => x.ArticleId == id && x.ParentId == null,
                query => query.Include(x => x.CommentDocuments!)
                .Include(x => x.User!)
                .Include(x => x.LikeCommentaires!)
                .Include(x => x.Replies!).ThenInclude(x => x.CommentDocuments)
                .Include(x => x.Replies!).ThenInclude(x => x.User!)
                );

            return _mapper.Map<IEnumerable<CommentDto>>(comments);
        }
        /// <summary>
        /// Applies the request to article id, rebuilds its tags, adds or replaces documents, then
        /// sends notifications whose audience depends on the new status.
        /// </summary>
        public async Task<bool> Update(UserIdentity user, long id, UpdateArticleRequest request)
        {
            // Tags are included so Clear below removes the loaded join rows, and the owner's
            // Informations are included for the notification texts.
            var article = await _articleRepository.GetByIncludes(x => x.Id == id, query => query.Include(x => x.Tags!), query => query.Include(x => x.Owner!).ThenInclude(x => x.Informations!)) ?? throw new ApplicationEx("Elément introuvable");
            // Status and IsReject are read before the mapping because _mapper.Map overwrites the
            // entity with the request values.
            Status previousStatus = article.Status;
            bool isAlreadyReject = article.IsReject;
            _mapper.Map(request, article);
            // Clearing the loaded tag links and saving before the loop means the request's tag
            // list fully replaces the old one.
            article.Tags!.Clear();
            article.LastModifiedBy = user.Id;
            _articleRepository.Update(article);
            await _unitOfWork.SaveChangesAsync();

            foreach (var tagName in request.Tags!)
            {
                // Tag names match case-insensitively here: a request tag "Energie" reuses a stored
                // tag "energie".
                var tag = await _tagRepository.GetAsync(x => x.Name!.ToLower() == tagName.ToLower());
                if (tag is null)
                    tag = _tagRepository.Add(new() { Name = tagName, CreatedBy = user.Id });
                _articleTagRepository.Add(new()
                {
                    ArticleId = id,
                    Tag = tag,
                    CreatedBy = user.Id
                });
                // Saving inside the loop commits each new tag and link as it is created.
                await _unitOfWork.SaveChangesAsync();
            }
            if (request.Documents != null)
                foreach (var document in request.Documents)
                {
                    // A document id not attached to this article is treated as new content and
                    // uploaded.
                    if (!await _documentRepository.ExistsAsync(x => x.IdArticle == id && x.Id == document.Id))
                    {
                        // An invalid base64 value skips that document without an error.
                        if (FilesHelper.IsValidBase64(document.ContentBase64))
                        {
                            var newSource = await _filesService.UploadImageToCloudinary(document.ContentBase64 ?? "", "article");
                            _documentRepository.Add(new()
                            {
                                Reference = document.Reference,
                                Source = newSource,
                                Type = document.Type,
                                IdArticle = id,
                                CreatedBy = user.Id
                            });
                            await _unitOfWork.SaveChangesAsync();
                        }
                        continue;
                    }


                    // Reloads the article with its documents to replace the existing one.
                    var articleWithDocuments = await _articleRepository.GetByIncludes(n => n.Id == id, query => query.Include(x => x.ArticleDocuments!));
                    var currentDoc = articleWithDocuments!.ArticleDocuments!.FirstOrDefault(n => n.Id == document.Id);
                    // A document not flagged oldDocument gets fresh content: the current document
                    // is detached and a newly uploaded one is attached.
                    if (!document.oldDocument)
                    {
                        articleWithDocuments.ArticleDocuments.Remove(currentDoc!);
                        var newDoc = _documentRepository.Add(new()
                        {
                            Reference = document.Reference,
                            Source = await _filesService.UploadImageToCloudinary(document.ContentBase64 ?? "", "article"),
                            Type = document.Type,
                            CreatedBy = user.Id
                        });
                        // The new document is linked by adding it to ArticleDocuments rather than
                        // by setting IdArticle.
                        articleWithDocuments.ArticleDocuments.Add(newDoc);
                    }
                    else
                    {
                        // An old document keeps its stored file but its URL is rewritten before a
                        // new Document row replaces the current one.
                        string txt = document.SourceUrl!;
                        if (txt.Contains("http:"))
                        {
                            // The pattern matches from the start of the stored URL through "v1/"
                            // and its digits; that part becomes the configured
                            // TargetCloudinaryUpload value plus "v1/" and the current timestamp,
                            // and the rest of the URL is kept.
                            document.SourceUrl = Regex.Replace(txt, @"http://res.cloudinary.com/brimedor/raw/upload/.*?" +
                                @"v1/[0-9]+",
                                _configuration["appSettings:TargetCloudinaryUpload"] + "v1" + "/" + DateHelper.ToTimestamp(DateTime.Now));
                        }
                        // Both checks test the original string txt, so each pattern is applied to
                        // the unmodified URL.
                        if (txt.Contains("https:"))
                        {
                            document.SourceUrl = Regex.Replace(txt, @"https://res.cloudinary.com/brimedor/raw/upload/.*?" +
                                @"v1/[0-9]+",
                                _configuration["appSettings:TargetCloudinaryUpload"] + "v1" + "/" + DateHelper.ToTimestamp(DateTime.Now));
                        }

                        articleWithDocuments.ArticleDocuments.Remove(currentDoc!);
                        var newDoc = _documentRepository.Add(new()
                        {
                            Reference = document.Reference,
                            Source = document.SourceUrl,
                            Type = document.Type,
                            CreatedBy = user.Id
                        });
                        articleWithDocuments.ArticleDocuments.Add(newDoc);
                    }

                    // Each replaced document is committed on its own.
                    _articleRepository.Update(articleWithDocuments);
                    await _unitOfWork.SaveChangesAsync();
                }

            // Covers an article that was active and already rejected and whose status is now
            // NoValider: the owner is told a new validation follows, and the method returns
            // without the wider notices below.
            if (article.Status == Status.NoValider && previousStatus == Status.Activer && isAlreadyReject)
            {
                NotifContentDto notifContent = new()
                {
                    type = NotificationType.MiseAJour,
                    Content = $"Cher(e) {article.Owner!.Informations!.FirstName}, votre {user.Profil.TerminologyPremium} intitulé {article.Title} a été modifié avec succès. " +
                        $"Nous vous notifions que nos équipes procéderont à une nouvelle validation prochainement.",
                    Subject = "Votre article a été modifié",
                    to = article.OwnerId!,
                    emailFrom = CommonConstants.EmailExpediteur
                };

                #region SendNotification
                await _hubContext.Clients.All.SendAsync("notif", notifContent);
                await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.Content, notifContent.to);
                #endregion
                return true;
            }

            // A NoValider status outside that case sends nothing; every other status continues to
            // the owner mail and the broadcasts.
            if (article.Status != Status.NoValider)
            {


                #region SendMail
                // Only an active article gets the owner mail announcing that it was changed.
                if (article.Status == Status.Activer)
                {
                    string subject = $@"{CommonConstants.EmailExpediteur}-Publication Modifiée d'un Nouveau
                                '{user.Profil.TerminologyPremium}'";
                    var text = "modifiée";
                    ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(MailService.GetMail(article.Owner!.Mail!, CommonConstants.EmailExpediteur,
                        subject, $@"Votre {user.Profil.TerminologyPremium} concernant {article.Title} a été {text} avec succès - Nous vous notifions à nouveau des qu'il sera validé",
                        article));
                    await _scheduledMailRepository.AddSync(scheduledMail);
                }
                #endregion


                #region send notification to all users
                // Every user is loaded here; only active ones are mailed in the loop below.
                var users = await _userRepository.GetAllAsync(null, false, 0, 0);
                string mailBodyToAdminOrPorteur = $@"Nouvelle Publication d'un Nouveau
                                '{user.Profil.TerminologyPremium}'{article.Title} par {article.Owner!.Informations!.FirstName + " " + article.Owner.Informations.LastName}<br>";


                // The recipient "*" is stored as the notification's to value for this announcement
                // to everyone.
                NotifContentDto notifContent = new()
                {
                    type = NotificationType.MiseAJour,
                    Content = $"Cette {user.Profil.TerminologyPremium} {article.Title} a été modifiée. Vous pouvez y apporter votre expertise en vous Souscrivant à {_configuration["appShortName"]} svp. Merci",
                    Subject = $"Nouvelle Modification",
                    to = "*",
                    emailFrom = CommonConstants.EmailExpediteur
                };

                #region SendNotification
                await _hubContext.Clients.All.SendAsync("notif", notifContent);
                await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.Content, notifContent.to);
                #endregion

                // Queues one scheduled mail per active user, with isAddSellaviaHeader set to true.
                foreach (User us in users.AsEnumerable())
                {
                    if (us.Status == Com.Brimedor.Domains.Enums.Status.Activer)
                    {
                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(MailService.GetMail(us.Mail!, CommonConstants.EmailExpediteur,
                            $"PASS-Modification d\'une {user.Profil.TerminologyPremium}",
                            mailBodyToAdminOrPorteur, article, isAddSellaviaHeader: true));
                        await _scheduledMailRepository.AddSync(scheduledMail);
                    }
                }
                #endregion
            }
            return true;
        }

        #region finance

        #region PaymentIntent
        /// <summary>
        /// Records a financing attempt on article id: creates a Stripe payment intent, stores an
        /// unpaid Supporter row linked to it, then mails and notifies the owner.
        /// </summary>
        public async Task<bool> FinanceArticle(UserIdentity user, long id, FinanceRequest request)
        {
            // The owner and its Informations are loaded for the check and mail below.
            var article = await _articleRepository.GetByIncludes(x => x.Id == id, query => query.Include(x => x.Owner!).ThenInclude(x => x.Informations));


            // The generated reference goes into the payment intent's description and metadata.
            string referenceTransaction = ObjectHelper.GenerateRefTransaction();

            // The intent is created before anything is stored, so a Stripe error throws an
            // ApplicationEx and no Supporter row is written.
            PaymentIntent? result = PaymentIntent(user.Mail!, request.Amount, referenceTransaction);

            // PaymentId keeps the intent's id so VerifyPayment can fetch its state later.
            var supporter = new Supporter
            {
                CreatedBy = user.Id,
                ArticleId = id,
                PaymentId = result.Id,
                PaymentMethode = request.PaymentProvider is not null ? (PaymentMethod)request.PaymentProvider : PaymentMethod.Plan_Card,
                PaymentStatus = PaymentStatus.Not_Paid,
                PaymentType = request.PaymentType,
                PaymentCurrency = request.Currency!,
                Amount = request.Amount/100,
            };

            _supporterRepository.Add(supporter);
            await _unitOfWork.SaveChangesAsync();

            // Without owner Informations the method returns after saving and sends no mail or
            // notification.
            if (article.Owner!.Informations is not null)
            {
                MailContentDto mailContent = new()
                {
                    to = article.Owner!.Mail!,
                    expediteur = CommonConstants.EmailExpediteur,
                    Subject = $"Soutien de votre {user.Profil.TerminologyPremium}",
                    Content = $"{user.Mail} apporte {article.Category}  à votre {user.Profil.TerminologyPremium} <br>",
                };

                var fileBinaryDto = await ArticleHasNoFile(id);

                // A null result counts as false; both branches add a link to the article page.
                if (fileBinaryDto?.isListOfBinary ?? false)
                {
                    try
                    {
                        mailContent.Content += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                        $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(article.Id))}\">Voir votre Article publié;</a>";
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                {
                    mailContent.Content += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                                        $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(article.Id))}\">Voir votre Article publié;</a>";

                }

                #region send notification

                ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                await _scheduledMailRepository.AddSync(scheduledMail);

                NotifContentDto notifContent = new()
                {
                    type = NotificationType.Financement,
                    Content = $"{user.Mail} Vient d\'apporter son {article.Category}  à votre {user.Profil.TerminologyPremium}.Veuillez aller Vérifier.",
                    Subject = EnumHelpers.GetEnumDescription(NotificationType.Financement),
                    to =  article.OwnerId!,
                    emailFrom = CommonConstants.EmailExpediteur
                };

                // Broadcast to all SignalR clients, addressed to the owner through the to field.
                await _hubContext.Clients.All.SendAsync("notif", notifContent);
                await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.Content, notifContent.to);
                #endregion

            }

            return true;
        }

        /// <summary>
        /// Builds and creates a card-only Stripe PaymentIntent for the amount, with a receipt mail
        /// and the transaction reference in description and metadata.
        /// </summary>
        private PaymentIntent PaymentIntent(string email, int totalAmount, string referenceTransaction)
        {
            try
            {
                // Amount is passed to Stripe as is, which takes it in the currency's smallest
                // unit.
                var options = new PaymentIntentCreateOptions
                {
                    Amount = totalAmount,
                    Currency = "TRY",
                    AllowedPaymentMethodTypes = new List<string>
                    {
                        "card"
                    },

                    ReceiptEmail = email,
                    Description = $"{CommonConstants.EmailExpediteur}--{referenceTransaction}",
                    Metadata = new Dictionary<string, string>()
                    {
                        { "Ref transaction",$"{referenceTransaction}" }
                    }
                };
                // No client is passed, so the service uses the global StripeConfiguration
                // settings.
                var service = new PaymentIntentService();

                return service.Create(options);
            }
            catch (Exception ex)
            {
                // Any Stripe or network error becomes an ApplicationEx carrying the original
                // message.
                throw new ApplicationEx($"Une erreur est survenue lors de la création du paiement.\n\r {ex.Message}");
            }

        }
        /// <summary>
        /// Fetches the current state of a payment intent by id; failures are wrapped in
        /// ApplicationEx like creation errors.
        /// </summary>
        public async Task<PaymentIntent> VerifyPayment(string paymentIntentId)
        {
            try
            {
                var service = new PaymentIntentService();
                return await service.GetAsync(paymentIntentId);
            }
            catch (Exception ex)
            {
                throw new ApplicationEx($"Une erreur est survenue lors de la création du paiement.\n\r {ex.Message}");
            }
        }
        #endregion
        #endregion

        #region target contribution

        //contribution
        public async Task<bool> SendRequestContribution(UserIdentity user, long articleId, ContributionRequest request)
        {
            // a controller il ne faut pas fournir l'utilisateur via le champ CreatedBy de l'object
            //request que l'utilisateur modifie via postman
            var contribution = new Contributor()
            {
                ArticleId = articleId,
                UserId = user.Id,
                Resource = request.Resource,
                Fullname = request.Fullname,
                Email = request.Email,
                Links = request.Links
            };
            // Documents are uploaded and added to ContributorDocuments before the contribution is
            // staged, so they are saved together with it.
            if (request.Documents != null)
                foreach (var document in request.Documents)
                {
                    // The first invalid file throws before SaveChangesAsync, so no contribution is
                    // stored.
                    if (!FilesHelper.IsValidBase64(document.ContentBase64))
                        throw new ApplicationEx($"Le fichier envoyé ({document.Reference}) n\'est pas valide.");

                    string source = await _filesService.UploadImageToCloudinary(document.ContentBase64 ?? "", "article");
                    contribution.ContributorDocuments!.Add(new()
                    {
                        Reference = document.Reference,
                        Source = source!,
                        Type = document.Type,
                        CreatedBy = user.Id
                    });
                }


            // Contribution and documents are committed in one save before the owner is notified.
            _contributionRepository.Add(contribution);
            await _unitOfWork.SaveChangesAsync();

            // Reads the article owner's mail address; the article is expected to exist.
            string? emailCreator = (await _articleRepository.GetByIncludes(x => x.Id == articleId,
                    query =>
                        query.Include(x => x.Owner!)
                )).Owner!.Mail;

            // The requester's name comes from the first user whose Mail equals the caller's mail.
            MailContentDto mailContent = new()
            {
                to = emailCreator!,
                expediteur = CommonConstants.EmailExpediteur,
                Subject = $@"{CommonConstants.EmailExpediteur}-Nouvelle demande
                            de contribution au '{user.Profil.TerminologyPremium}' {articleId} que vous avez publié",
                Content = $"{_userRepository.GetAll(x => x.Mail == user.Mail).Select(x => x.Informations!.FirstName + " " + x.Informations.LastName).FirstOrDefault()}" +
                $" demande à contribuer au {user.Profil.TerminologyPremium} {articleId}<br>",
            };
            // A null result counts as false; either branch links to the article page.
            var fileBinaryDto = await ArticleHasNoFile(articleId);
            if (fileBinaryDto?.isListOfBinary ?? false)
            {
                try
                {
                    mailContent.Content += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                    $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(articleId))}\">Voir la demande de contribution;</a>";
                }
                catch (Exception e)
                {

                }
            }
            else
            {
                mailContent.Content += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                                    $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(articleId))}\">Voir la demande de contribution;</a>";

            }
            // Queued like other mails; no SignalR notification is sent for a request.
            ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
            await _scheduledMailRepository.AddSync(scheduledMail);

            return true;
        }
        /// <summary>
        /// Sets the status of contribution contributionId from a text value and, when it becomes
        /// Activer, mails the contributor and notifies their account.
        /// </summary>
        public async Task<bool> UpdateContributionStatus(UserIdentity user, long contributionId, UpdateStatusRequest request)
        {
            Contributor contribution = await _contributionRepository.GetAsync(contributionId);

            // Parsing ignores case and Enum.IsDefined rejects numbers outside the enum: "activer"
            // gives Activer, while "99" parses to a value that is not defined and throws.
            contribution.Status = Enum.TryParse<Status>(request.Status, true, out var status) && Enum.IsDefined(status) ? status : throw new ApplicationEx("Statut inconnu.");
            _contributionRepository.Update(contribution);
            // The new status is committed before any mail, so a mail failure does not undo it.
            await _unitOfWork.SaveChangesAsync();
            if (contribution.Status == Status.Activer)
            {
                // Finds the article through its Contributors collection to reach the owner.
                var article = await _articleRepository.GetByIncludes(x => x.Contributors!.Any(x => x.Id == contributionId)
                        , query => query.Include(x => x.Owner!).ThenInclude(x => x.Informations!));

                // Mail and notification are sent only when the owner has Informations.
                if (article.Owner!.Informations is not null)
                {
                    // The mail goes to the address given in the contribution request, not to the
                    // account's mail.
                    MailContentDto mailContent = new()
                    {
                        to = contribution.Email!,
                        expediteur = CommonConstants.EmailExpediteur,
                        Subject = $"Approbation de votre contribution au-près du {user.Profil.TerminologyPremium} concerné",
                        Content = $"Votre Contribution au-près du {EnumHelpers.GetEnumDescription(article.Category)} " +
                        $"a été approuvée. Vous serez notifié à suivre l\'évolution de la réalisation du projet.<br>",
                    };

                    #region send notification

                    ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                    await _scheduledMailRepository.AddSync(scheduledMail);
                    // Addressed to the contributor's user id.
                    NotifContentDto notifContent = new()
                    {
                        type = NotificationType.Contribution,
                        Content = $"Votre contribution a été approuvée. Vous serez notifications à suivre l\'évolution du {user.Profil.TerminologyPremium}.",
                        Subject = EnumHelpers.GetEnumDescription(NotificationType.Contribution),
                        to = contribution.UserId!,
                        emailFrom = CommonConstants.EmailExpediteur
                    };

                    await _hubContext.Clients.All.SendAsync("notif", notifContent);
                    await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.Content, notifContent.to);

                    #endregion

                }
            }

            return true;
        }
        #endregion

        #region CRUD THEME
        /// <summary>
        /// Returns every theme mapped to ThemeDto; the filter is passed as null.
        /// </summary>
        public async Task<IEnumerable<ThemeDto>> GetAllThemes()
        {
            var themes = await _themeRepository.GetAllAsync(null!, false, 0, 0);
            return _mapper.Map<IEnumerable<ThemeDto>>(themes);
        }
        #endregion

        #region Admin and Author management
        /// <summary>
        /// Applies an administrator status change to article id, queues the mails and notifications
        /// for that status, and commits everything in one save at the end.
        /// </summary>
        public async Task<bool> UpdateStatus(UserIdentity user, long id, UpdateStatusRequest request)
        {

            // Loads tags, owner details and documents; a missing article throws before parsing the
            // status.
            var article = await _articleRepository.GetByIncludes(x => x.Id == id, query => query.Include(x => x.Tags!)
            .Include(x => x.Owner!).ThenInclude(x => x.Informations!)
            .Include(x => x.ArticleDocuments!)) ?? throw new ApplicationEx("Elément introuvable");
            // Same parsing as in UpdateContributionStatus: case-insensitive name, defined values
            // only, otherwise an exception.
            switch (Enum.TryParse<Status>(request.Status, true, out var status) && Enum.IsDefined(status) ? status : throw new ApplicationEx("Statut inconnu."))
            {
                // Activer publishes the article: the owner gets request.Reason by mail and a
                // broadcast, and each follower gets a mail and a stored Abonner notification.
                case Status.Activer:
                    {
                        article.Status = Status.Activer;


                        NotifContentDto notifPublishContent = new()
                        {
                            type = NotificationType.Publication,
                            Content = $"Votre {user.Profil.TerminologyPremium} à été publié. Allez le vérifier",
                            Subject = EnumHelpers.GetEnumDescription(NotificationType.Publication),
                            to = article.OwnerId!,
                            emailFrom = CommonConstants.EmailExpediteur
                        };


                        // Owner mail and broadcast are skipped when the owner has no Informations;
                        // followers are notified in either case.
                        if (article.Owner!.Informations is not null)
                        {
                            #region SendMail
                            MailContentDto mailPublishContent = new()
                            {
                                to = article.Owner!.Mail!,
                                expediteur = CommonConstants.EmailExpediteur,
                                Subject = $@"{CommonConstants.EmailExpediteur}-Nouvelle Publication
                                '{user.Profil.TerminologyPremium}'",
                                Content = $"{request.Reason}<br>",
                            };

                            ScheduledMail? scheduledPublishMail = await EmailHelper.GetCmpAsync(mailPublishContent);
                            await _scheduledMailRepository.AddSync(scheduledPublishMail);

                            #endregion

                            #region SendSocketNotification

                            await _hubContext.Clients.All.SendAsync("notif", notifPublishContent);

                            #endregion
                        }

                        #region send notification to all users
                        // Followers are loaded with their User for the mail address.
                        IEnumerable<Follower> followers = await _followerRepository.GetAllAsync(x => x.ArticleId == id, query => query.Include(x => x.User!));
                        foreach (var follower in followers)
                        {
                            var mailBody = $"La publication àu-près du {user.Profil.TerminologyPremium} {article.Title} de {article.Category} décrit comme suit a été mis à jours.<br>";

                            ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(MailService.GetMail(follower.User!.Mail!, CommonConstants.EmailExpediteur,
                                $"PASS-Accord de réalisation du {user.Profil.TerminologyPremium} par l\'équipe {CommonConstants.EmailExpediteur}",
                                mailBody, article));
                            await _scheduledMailRepository.AddSync(scheduledMail);
                            await _userNotificationService.CreateUserNotification(NotificationType.Abonner, mailBody, follower.UserId!);
                        }
                        #endregion

                        break;
                    }

                // Terminer closes the article: the owner gets a fixed mail and a Cloture
                // notification carrying request.Reason.
                case Status.Terminer:
                    {
                        article.Status = Status.Terminer;


                        #region SendMail
                        MailContentDto mailContent = new()
                        {
                            to = article.Owner!.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            Subject = $@"{CommonConstants.EmailExpediteur}-Clôture de la
                                {user.Profil.TerminologyPremium} {article.Title}",
                            Content = $"Votre {user.Profil.TerminologyPremium}" +
                            $" s\'est bien terminée.<br>",
                        };

                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);

                        #endregion

                        NotifContentDto notifContent = new()
                        {
                            type = NotificationType.Cloture,
                            Content = $"{request.Reason}<br>",
                            Subject = EnumHelpers.GetEnumDescription(NotificationType.Cloture),
                            to =  article.OwnerId!,
                            emailFrom = CommonConstants.EmailExpediteur
                        };

                        #region SendNotification
                        await _hubContext.Clients.All.SendAsync("notif", notifContent);
                        await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.Content, notifContent.to);
                        #endregion

                        break;
                    }

                // NoContinue works like Terminer with a different mail text.
                case Status.NoContinue:
                    {
                        article.Status = Status.NoContinue;


                        #region SendMail

                        MailContentDto mailContent = new()
                        {
                            to = article.Owner!.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            Subject = $@"{CommonConstants.EmailExpediteur}-Clôture
                                                    de la {user.Profil.TerminologyPremium} '{article.Title}'",
                            Content = $"Votre {user.Profil.TerminologyPremium}" +
                            $" est arrêtée.<br>",
                        };

                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);

                        #endregion


                        NotifContentDto notifContent = new()
                        {
                            type = NotificationType.Cloture,
                            Content = $"{request.Reason}<br>",
                            Subject = EnumHelpers.GetEnumDescription(NotificationType.Cloture),
                            to =  article.OwnerId!,
                            emailFrom = CommonConstants.EmailExpediteur
                        };

                        #region SendNotification
                        await _hubContext.Clients.All.SendAsync("notif", notifContent);
                        await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.Content, notifContent.to);
                        #endregion

                        break;
                    }

                // NoValider sends request.Reason by mail and a fixed Informations notification to
                // the owner.
                case Status.NoValider:
                    {
                        article.Status = Status.NoValider;


                        #region SendMail
                        MailContentDto mailPublishContent = new()
                        {
                            to =  article.Owner!.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            Subject = $"PASS-Non Validation du {user.Profil.TerminologyPremium} {article.Title}",
                            Content = $"{request.Reason}<br>",
                        };

                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailPublishContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);

                        #endregion


                        NotifContentDto notifContent = new()
                        {
                            type = NotificationType.Informations,
                            Content = $"Votre {user.Profil.TerminologyPremium} n'a pas pu être publié.<br>",
                            Subject = "Non Validation",
                            to =  article.OwnerId!,
                            emailFrom = CommonConstants.EmailExpediteur
                        };

                        #region SendNotification
                        await _hubContext.Clients.All.SendAsync("notif", notifContent);
                        await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.Content, notifContent.to);
                        #endregion

                        break;
                    }
                // Realiser mails the owner and each follower whose user has Informations, then
                // notifies the owner.
                case Status.Realiser:
                    {
                        article.Status = Status.Realiser;


                        #region SendMail
                        MailContentDto mailContent = new()
                        {
                            to = article.Owner!.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            Subject = $"PASS-Fermeture de la {user.Profil.TerminologyPremium} '{article.Title}'",
                            Content = $"Votre {user.Profil.TerminologyPremium} a été réalisée.<br>",
                        };
                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);

                        #endregion

                        #region send notification to all users
                        IEnumerable<Follower> followers = await _followerRepository.GetAllAsync(x => x.ArticleId == id, query => query.Include(x => x.User!)
                            .ThenInclude(x => x.Informations));

                        foreach (Follower follower in followers.AsEnumerable())
                        {
                            if (follower.User!.Informations is not null)
                            {
                                MailContentDto mailFollowerContent = new()
                                {
                                    to = follower.User.Mail!,
                                    expediteur = CommonConstants.EmailExpediteur,
                                    Subject = $"PASS-Accord de réalisation de la {user.Profil.TerminologyPremium} '{article.Title}'",
                                    Content = $"{request.Reason}<br>",
                                };

                                ScheduledMail? scheduledMailFollower = await EmailHelper.GetCmpAsync(mailFollowerContent);
                                await _scheduledMailRepository.AddSync(scheduledMailFollower);
                            }
                        }
                        #endregion


                        NotifContentDto notifContent = new()
                        {
                            type = NotificationType.Realiser,
                            Content = $"La réalisation de votre {user.Profil.TerminologyPremium} a été valider Félicitations.",
                            Subject = EnumHelpers.GetEnumDescription(NotificationType.Realiser),
                            to =  article.OwnerId!,
                            emailFrom = CommonConstants.EmailExpediteur
                        };

                        #region SendNotification
                        await _hubContext.Clients.All.SendAsync("notif", notifContent);
                        await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.Content, notifContent.to);
                        #endregion

                        break;
                    }
                // Echouer mails the owner and sends an Avancer notification.
                case Status.Echouer:
                    {
                        article.Status = Status.Echouer;


                        #region SendMail

                        MailContentDto mailContent = new()
                        {
                            to =  article.Owner!.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            Subject = $"PASS-Echec de la {user.Profil.TerminologyPremium} '{article.Title}'",
                            Content = $"Votre {user.Profil.TerminologyPremium} n\'a malheureusement pas pu être réalisée.<br>",
                        };

                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);

                        #endregion

                        NotifContentDto notifContent = new()
                        {
                            type = NotificationType.Avancer,
                            Content = $"Votre {user.Profil.TerminologyPremium} a été marqué échouée.",
                            Subject = EnumHelpers.GetEnumDescription(NotificationType.Avancer),
                            to = article.OwnerId!,
                            emailFrom = CommonConstants.EmailExpediteur
                        };

                        #region SendNotification
                        await _hubContext.Clients.All.SendAsync("notif", notifContent);
                        await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.Content, notifContent.to);
                        #endregion

                        break;
                    }

                default:
                    // Defined statuses without a case above end here, and the status change is not
                    // saved.
                    throw new ApplicationEx("Permission non autorisé");
            }

            // Commits the new status; mails and notifications above have already been queued or
            // sent before this point.
            await _unitOfWork.SaveChangesAsync();
            return true;
        }
        #endregion

        #region Signalements

        #region CommentOrAnnotation
        /// <summary>
        /// Records a report from the user on a comment, or on an annotation when isComment is
        /// false, for article id, then warns the article owner.
        /// </summary>
        public async Task<bool> SignalCommentOrAnnotation(UserIdentity user, long id, CreateSignalementRequest request, bool isComment = true)
        {
            Signalement? signalement;
            // A user can report a given comment or annotation only once; the lookup checks the
            // target id and the reporting user.
            if (isComment)
            {
                signalement = await _signalementRepository.GetAsync(x => x.CommentId == request.CommentOrAnnotationId
                        && x.Signaleur == user.Id, false);
            }
            else
            {
                signalement = await _signalementRepository.GetAsync(x => x.AnnotationId == request.CommentOrAnnotationId
                        && x.Signaleur == user.Id, false);
            }

            if (signalement is not null)
                throw new ApplicationEx("Vous avez déjà signalé ce commentaire");

            Signalement? sig = null;

            // A ParentId links this report to an existing one; an unknown id throws.
            if (request.ParentId != null)
            {
                sig = await _signalementRepository.GetAsync(request.ParentId.Value);
                if (sig == null)
                    throw new ApplicationEx($"Le signalement de signaleur '{request.ParentId}' n'existe pas.");
            }

            // The article must exist; its owner is needed for the warning.
            Article article = await _articleRepository.GetByIncludes(x => x.Id == id,
                query => query.Include(x => x.Owner!)
                .ThenInclude(x => x.Informations)) ?? throw new ApplicationEx("Elément introuvable");

            _signalementRepository.Add(new Signalement
            {
                Signaleur = user.Id,
                Motif = request.Motif,
                ArticleId = id,
                CommentId = isComment ? request.CommentOrAnnotationId : null,
                AnnotationId = isComment ? null : request.CommentOrAnnotationId,
                CreatedBy = user.Id,
                ParentId = sig == null ? null : sig.Id
            });

            // Mail and notification go out only when the owner has Informations; the report is
            // saved in either case.
            if (article.Owner!.Informations is not null)
            {
                #region SendMail
                MailContentDto mailContent = new()
                {
                    to = article.Owner!.Mail!,
                    expediteur = CommonConstants.EmailExpediteur,
                    Subject = $"A l'attention de 'Auteur du {user.Profil.TerminologyPremium} {id}'",
                    Content = $"{user.Mail} a signalé un {request.AnnotationContent}" +
                    $" sur votre {user.Profil.TerminologyPremium} {id}.<br>" +
                    $"Le motif est :'{request.Motif}'<br>" +
                    $"Veuillez aller vérifier svp!",
                };
                ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                await _scheduledMailRepository.AddSync(scheduledMail);

                #endregion

                NotifContentDto notifContent = new()
                {
                    type = NotificationType.Signalement,
                    Content = $"{user.Mail} a signalé un {request.AnnotationContent} " +
                    $"sur votre {user.Profil.TerminologyPremium}.<br>" +
                    $"Veuillez aller vérifier svp!",
                    Subject = "Signalement",
                    to = article.OwnerId!,
                    emailFrom = CommonConstants.EmailExpediteur,
                };

                #region SendNotification
                await _hubContext.Clients.All.SendAsync("notif", notifContent);
                await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.Content, notifContent.to);

                #endregion
            }

            // The report is committed only after the notices, so an exception in them leaves it
            // unsaved.
            await _unitOfWork.SaveChangesAsync();
            return true;
        }
        #endregion

        #region RECLAMATION
        /// <summary>
        /// Decides a report: approving deletes the reported comment or annotation and tells its
        /// author, rejecting tells the article owner the content stays.
        /// </summary>
        public async Task<bool> ApproveOrRejectSignalement(UserIdentity user, long idSignalement, bool approve = true)
        {
            var signalement = await _signalementRepository.GetAsync(idSignalement)
                ?? throw new ApplicationEx("Cet objet signalé est introuvable");
            // State and content are set before the branches so the update at the end stores both.
            signalement.State = approve ? EtatSignalement.Approuver : EtatSignalement.Rejeter;
            // The reported text is copied into Contenu before anything is deleted, so the report
            // keeps it after removal.
            signalement.Contenu = await GetSignalementContent(signalement);
            switch (approve)
            {
                case true:
                    {
                        // The comment branch removes the comment and clears CommentId so the
                        // report no longer points at a deleted row.
                        if (signalement.CommentId != null)
                        {
                            Comment comment = await _commentRepository.GetByIncludes(x => x.Id == signalement.CommentId,
                                query => query.Include(x => x.User!).ThenInclude(x => x.Informations));
                            Article article = await _articleRepository.GetByIncludes(x => x.Id == signalement.ArticleId,
                                query => query.Include(x => x.Owner!)
                                .ThenInclude(x => x.Informations)) ?? throw new ApplicationEx("Elément introuvable");

                            if (comment != null)
                                _commentRepository.Remove(comment);
                            signalement.CommentId = null;
                            // The mail goes to the comment's author, or to the article owner when
                            // the comment no longer exists.
                            User author = comment?.User ?? article.Owner!;

                            MailContentDto mailContent = new()
                            {
                                to = author.Mail!,
                                expediteur = CommonConstants.EmailExpediteur,
                                Subject = $"PASS-Suppression de votre commentaire dans un {user.Profil.TerminologyPremium} '{article.Title}'",
                                Content = $"Bjr cher(e) {author.Informations!.FirstName},<br> votre commentaire dans un {user.Profil.TerminologyPremium} a été supprimé suite à un signalement émis par un autre utilisateur.<br>" +
                                $"Le motif est : '{signalement.Motif}'. <br> Nous ne prenons pas en compte les signalements anonymes.",
                            };
                            ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                            await _scheduledMailRepository.AddSync(scheduledMail);
                            await _userNotificationService.CreateUserNotification(NotificationType.Informations, mailContent.Content, author.Informations!.UserId!);
                        }

                        // The annotation branch removes the annotation and notifies the article
                        // owner.
                        if (signalement.AnnotationId != null)
                        {
                            AnnotationItem annotation = await _annotationItemRepository.GetAsync(x => x.Id == signalement.AnnotationId);
                            Article article = await _articleRepository.GetByIncludes(x => x.Id == signalement.ArticleId,
                                query => query.Include(x => x.Owner!)
                                .ThenInclude(x => x.Informations!)) ?? throw new ApplicationEx("Elément introuvable");


                            if (annotation != null)
                                _annotationItemRepository.Remove(annotation);
                            signalement.AnnotationId = null;

                            MailContentDto mailContent = new()
                            {
                                to = article.Owner!.Mail!,
                                expediteur = CommonConstants.EmailExpediteur,
                                Subject = $"PASS-Suppression de votre commentaire dans un {user.Profil.TerminologyPremium} '{article.Title}'",
                                Content = $"Bjr cher(e) {article.Owner.Informations!.FirstName},<br> votre commentaire dans un {user.Profil.TerminologyPremium} a été supprimé suite à un signalement émis par un autre utilisateur.<br>" +
                                $"Le motif est : '{signalement.Motif}'.<br> Nous ne prenons pas en compte les signalements anonymes.",
                            };
                            ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                            await _scheduledMailRepository.AddSync(scheduledMail);
                            await _userNotificationService.CreateUserNotification(NotificationType.Informations, mailContent.Content,
                                article.Owner!.Informations!.UserId!);
                        }
                        break;
                    }
                // Rejection leaves the content in place and only informs the owner.
                case false:
                    {
                        Article article = await _articleRepository.GetByIncludes(x => x.Id == signalement.ArticleId,
                                query => query.Include(x => x.Owner!)
                                .ThenInclude(x => x.Informations!)) ?? throw new ApplicationEx("Elément introuvable");

                        MailContentDto mailContent = new()
                        {
                            to = article.Owner!.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            Subject = $"PASS-Signalement sur votre {user.Profil.TerminologyPremium} '{article.Title}'",
                            Content = $"Votre commentaire a été signalé mais nous vous assurons qu'il respecte nos conditions d'utilisations.<br>" +
                            $"Le motif est : '{signalement.Motif}'. <br> Nous ne prenons pas en compte les signalements anonymes.",
                        };
                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);
                        await _userNotificationService.CreateUserNotification(NotificationType.Informations, mailContent.Content, article.Owner!.Informations!.UserId!);
                        break;
                    }
                // Never reached for a bool; it only completes the switch.
                default: break;
            }
            // One save commits the report's new state together with any removal above.
            _signalementRepository.Update(signalement);
            await _unitOfWork.SaveChangesAsync();

            return true;
        }
        #endregion

        #endregion

        #region Vote and management comment
        /// <summary>
        /// Returns one page of contributions matching the request filters, with user details,
        /// documents and article, sorted with the descending flag set to false.
        /// </summary>
        public async Task<PaginationResult<ContributorLightDto>> GetAllContribution(UserIdentity user, ListContributionRequest request)
        {
            var criteria = DynamicHelper.CreateFilterExpression<Contributor, ListContributionRequest>(request);

            Func<IQueryable<Contributor>, IIncludableQueryable<Contributor, object?>>? query =
                query => query.Include(x => x.User!).ThenInclude(x => x.Informations!)
                .Include(x => x.ContributorDocuments!).Include(x => x.Article);


            var result = await _contributionRepository.GetByIncludeWithPaginationAsync(
                criteria,
                query,
                false,
                request.Page,
                request.PerPage
            );

            var items = _mapper.Map<IEnumerable<ContributorLightDto>>(result.Rows);

            return new PaginationResult<ContributorLightDto>(items, result.TotalRowCount);
        }
        /// <summary>
        /// Returns one contribution with its user details and documents, mapped to ContributorDto.
        /// </summary>
        public async Task<ContributorDto> GetContribution(UserIdentity userIdentity, long id)
        {
            var result = await _contributionRepository.GetByIncludes(x => x.Id == id,
                query => query.Include(x => x.User!).ThenInclude(x => x.Informations!),
                query => query.Include(x => x.ContributorDocuments!));


            return _mapper.Map<ContributorDto>(result);
        }
        /// <summary>
        /// Toggles the user's like or dislike on comment comId with one LikeCommentaire row per
        /// user and comment.
        /// </summary>
        public async Task<bool> LikeOrDislikeCommentaire(UserIdentity user, long comId, bool like = true)
        {
            if (!await _commentRepository.ExistsAsync(x => x.Id == comId))
                throw new ApplicationEx($"Ce commentaire introuvable.");

            LikeCommentaire? lc = await _likeRepository.GetAsync(x => x.CreatedBy == user.Id && x.CommentId == comId, false);

            // No row yet: a row is created with only the chosen flag set.
            if (lc == null)
            {
                _likeRepository.Add(new LikeCommentaire
                {
                    CreatedBy = user.Id,
                    CommentId = comId,
                    AddMyLike = like,
                    AddMyDisLike = !like,
                });
            }
            else
            {
                // Repeating the same action removes the row, and the opposite action flips both
                // flags: like then like leaves nothing, like then dislike leaves a dislike.
                if (like)
                {
                    if (lc.AddMyLike)
                    {
                        _likeRepository.Remove(lc);
                    }
                    else
                    {
                        lc.AddMyDisLike = false;
                        lc.AddMyLike = true;
                        _likeRepository.Update(lc);
                    }
                }
                else
                {
                    if (lc.AddMyDisLike)
                    {
                        _likeRepository.Remove(lc);
                    }
                    else
                    {
                        lc.AddMyDisLike = true;
                        lc.AddMyLike = false;
                        _likeRepository.Update(lc);
                    }

                }

            }

            // One save commits the add, update or removal.
            await _unitOfWork.SaveChangesAsync();

            return true;
        }
        #endregion




        #region Voting Activing
        /// <summary>
        /// Records the user's vote on articleId and, while the article is not ready for voting,
        /// attaches it to the active voting session, creating one if needed.
        /// </summary>
        public async Task<bool> VoteProject(UserIdentity user, long articleId, bool aproved, string comment)
        {
            Article article = await _articleRepository.GetAsync(x => x.Id == articleId, false);

            Vote vote = new()
            {
                CausesId = articleId,
                Aproved = aproved,
                Comment = comment,
                UserId = user.Id,
                CreatedBy = user.Id,
            };
            _voteRepository.Add(vote);

            // Only articles not yet ready for voting are linked to a session here.
            if (article.IsReadyForVoting == false)
            {
                VotingSessionDto? session = await _votingSessionService.ActiveSession(user, false);

                if (session is null)
                {
                    // A new session starts 7 days from now and ends 7 days later, with Duration 7.
                    VotingSessionRequest request = new()
                    {
                        Duration = 7,
                        StartDate = DateTime.Now.AddDays(7),
                        EndDate = DateTime.Now.AddDays(14)
                    };
                    session = await _votingSessionService.CreateProjectVotingSession(request);
                }
                // The article keeps the session id and is committed together with the vote.
                article.IdSession = session!.Id;
                _articleRepository.Update(article);
            }

            await _unitOfWork.SaveChangesAsync();
            return true;

        }
        /// <summary>
        /// Marks active articles created more than 7 days ago and not yet ready for voting as ready
        /// for voting.
        /// </summary>
        public async Task UpdateProjectStatusAfter7Days()
        {
            var articles = await _articleRepository.GetAllAsync(
                x => x.Status == Status.Activer && !x.IsReadyForVoting && x.CreatedAt < DateTime.Now.AddDays(-7), null, false, 0);

            if (articles is null) return;

            foreach (Article article in articles)
            {
                article.IsReadyForVoting = true;

                _articleRepository.Update(article);
                // Each article is saved on its own, so those processed before an error stay
                // updated.
                await _unitOfWork.SaveChangesAsync();

            }


        }

        #region deleteComment
        /// <summary>
        /// Deletes comment id after detaching every report on it, copying the comment text into
        /// each report so they keep the reported content.
        /// </summary>
        public async Task<bool> DeleteComment(UserIdentity user, long id)
        {
            var comment = await _commentRepository.GetAsync(x => x.Id == id)
                ?? throw new ApplicationEx("Elément introuvable.");
            IEnumerable<Signalement> signalements = await _signalementRepository.GetAllAsync(x => x.CommentId == comment.Id,
                    query => query.Include(x => x.Article!).ThenInclude(x => x.Owner!));
            // Clearing CommentId before the removal keeps the reports from referencing the deleted
            // comment.
            foreach (Signalement sig in signalements)
            {
                sig.CommentId = null;
                sig.Contenu = comment.Content;
                sig.LastModifiedBy = user.Id;
                _signalementRepository.Update(sig);
            }
            // Reports and deletion are committed together.
            _commentRepository.Remove(comment);
            await _unitOfWork.SaveChangesAsync();

            return true;
        }

        /// <summary>
        /// Deletes report idSignal; when the report was approved, it first mails the article owner
        /// and notifies the reporter.
        /// </summary>
        public async Task<bool> DeleteSignal(UserIdentity user, long idSignal)
        {
            // Loads the article owner with its Profil, which the mail texts read.
            var signal = await _signalementRepository.GetByIncludes(x => x.Id == idSignal, query => query.Include(x => x.Article!).ThenInclude(x => x.Owner!).ThenInclude(x => x.Profil!))
                ?? throw new ApplicationEx("Elément introuvable.");

            if (signal.State == EtatSignalement.Approuver)
            {
                // A report with CommentId set gets the comment wording; any other report gets the
                // annotation wording.
                if (signal.CommentId != null)
                {
                    ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(MailService.GetMail($"{signal.Article!.Owner!.Mail}",
                        CommonConstants.EmailExpediteur,
                        $"PASS-Suppression de vôtre commentaire dans le {signal.Article.Owner!.Profil!.TerminologyPremium} {signal.ArticleId}",
                        $"Votre commentaire dans {signal.Article.Owner.Profil.TerminologyPremium} a été approuvé puis supprimée.<br>"));
                    await _scheduledMailRepository.AddSync(scheduledMail);

                }
                else
                {
                    ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(MailService.GetMail($"{signal.Article!.Owner!.Mail}",
                        CommonConstants.EmailExpediteur,
                        $"PASS-Suppression de vôtre annotation dans le {signal.Article.Owner!.Profil!.TerminologyPremium} {signal.ArticleId}",
                        $"Votre annotation dans {signal.Article.Owner.Profil.TerminologyPremium} a été approuvée puis supprimée.<br>"));
                    await _scheduledMailRepository.AddSync(scheduledMail);
                }

                NotifContentDto notifContent = new()
                {
                    type = NotificationType.Suppression,
                    Content = $"Le contenu de votre signalement a bien ete supprimé suite a son approbation.",
                    Subject = EnumHelpers.GetEnumDescription(NotificationType.Suppression),
                    to = signal.Signaleur,
                    emailFrom = CommonConstants.EmailExpediteur
                };
                #region SendNotification
                await _hubContext.Clients.All.SendAsync("notif", notifContent);
                await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.Content, notifContent.to);
                #endregion
            }

            // The report is removed whatever its state.
            _signalementRepository.Remove(signal);
            await _unitOfWork.SaveChangesAsync();
            return true;
        }
        #endregion



        #endregion


        #region private method
        /// <summary>
        /// Sends a one-time voting reminder for active articles with more than 3 votes whose
        /// reminder flag is not set, then sets the flag.
        /// </summary>
        public async Task CreateVotingReminderNotification()
        {
            var articles = await _articleRepository.GetAllAsync(
                x => x.Status == Status.Activer && x.Votes!.Count() > 3 && !x.RemindVotingSent, query => query.Include(x => x.Owner!), true, 0);
            if (articles is null || !articles.Any()) return;

            // One notification object is reused, with its recipient changed for each article.
            NotifContentDto notifContent = new()
            {
                type = NotificationType.MiseAJour,
                Content = $"Le délai de 7 jours est franchi dans vos projets{CommonConstants.EmailExpediteur} Vote du public ouvert avec succès dans un nouveau {MiscConstants.VotingSession}. ",
                Subject = $"Votref {MiscConstants.VotingSession} a été Activée",
                emailFrom = CommonConstants.EmailExpediteur
            };

            foreach (Article article in articles)
            {
                // Articles without a loaded owner are skipped and keep their flag unset.
                if (article.Owner is null) continue;
                notifContent.to = article.OwnerId;

                MailContentDto mailContent = new MailContentDto()
                {
                    to = article.Owner!.Mail!,
                    expediteur = CommonConstants.EmailExpediteur,
                    Subject = $"Le délai de 7 jours est franchi dans votre projet {CommonConstants.EmailExpediteur} ",
                    Content = $"Votre {MiscConstants.VotingSession} a été démarré pour ce projet",
                };

                ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                await _scheduledMailRepository.AddSync(scheduledMail);

                await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.Content, notifContent.to);
                await _hubContext.Clients.All.SendAsync("notif", notifContent);
                // Setting RemindVotingSent keeps the article out of later runs once the save below
                // succeeds.
                article.RemindVotingSent = true;
            }
            // All flags are committed in a single save after the loop.
            await _unitOfWork.SaveChangesAsync();
        }
        /// <summary>
        /// Returns the current text of the reported comment or annotation, or the report's stored
        /// Contenu when none is found.
        /// </summary>
        private async Task<string> GetSignalementContent(Signalement signalement)
        {
            string? ret = null;
            if (signalement.CommentId != null)
            {
                Comment comment = await _commentRepository.GetAsync(signalement.CommentId.Value);
                if (comment != null)
                    ret = comment.Content;
            }

            // Checked after the comment, so if both ids are set the annotation text wins.
            if (signalement.AnnotationId != null)
            {
                AnnotationItem annotation = await _annotationItemRepository.GetAsync(signalement.AnnotationId.Value);
                if (annotation != null)
                    ret = annotation.Content;
            }

            // An empty result falls back to Contenu, such as text that DeleteComment already
            // copied into the report.
            if (string.IsNullOrEmpty(ret))
                return signalement.Contenu!;
            return ret;
        }

        /// <summary>
        /// Checks the in-memory documents of an article: the first one decides, with a flag that is
        /// false when its Source is an existing local file and true otherwise; with no documents it
        /// returns null.
        /// </summary>
        private FileBinaryDto? ArticleHasNoFile(Article article)
        {
            foreach (Document document in article.ArticleDocuments!)
            {
                try
                {
                    if (File.Exists(document.Source))
                        return new(document.Source!, false);
                    return new(document.Source!, true);
                }
                catch (Exception)
                {
                    // When the check throws, that document's Source is cleared and the next
                    // document is tried.
                    document.Source = null;
                }
            }
            return null;
        }
        /// <summary>
        /// Database version: loads the article's documents, skips those with a blank Source, and
        /// lets the first remaining one decide as above; null when none has a Source.
        /// </summary>
        private async Task<FileBinaryDto?> ArticleHasNoFile(long id)
        {
            var article = await _articleRepository.GetByIncludes(x => x.Id == id, include => include.Include(x => x.ArticleDocuments!));
            foreach (Document document in article.ArticleDocuments!)
            {
                if (!string.IsNullOrWhiteSpace(document.Source))
                {
                    if (File.Exists(document.Source))
                        return new(document.Source!, false);
                    return new(document.Source!, true);
                }
            }
            return null;
        }

        #endregion

    }

}
