using AutoMapper;

using Com.Brimedor.Domains;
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
        public async Task<bool> Comment(UserIdentity user, long id, CommentRequest request)
        {
            Comment? cm = null!;
            if (request.ParentId != null)
            {
                cm = await _commentRepository.GetAsync(x => x.Id == request.ParentId, false);
                if (cm == null)
                    throw new ApplicationEx("Le commentaire fournie en tant que parent n\'existe pas.");
            }

            NotifContentDto notifContent = new()
            {
                type = NotificationType.Commentaire,
                message = $"Votre {user.Profil.TerminologyPremium} à publié un nouveau commentaire sur le projet N°{id} que vous suivez.",
                titre = EnumHelpers.GetEnumDescription(NotificationType.Commentaire),
                to = user.Id,
                emailFrom = CommonConstants.EmailExpediteur
            };

            var comment = new Comment
            {
                Content = request.Content!,
                UserId = user.Id,
                ArticleId = id,
                CreatedBy = user.Id,
                Parent = cm
            };
            _commentRepository.Add(comment);

            if (request.Documents != null && request.Documents!.Any())
            {
                foreach (var d in request.Documents)
                {
                    if (!FilesHelper.IsValidBase64(d.Source))
                        throw new ApplicationEx($"Le fichier envoyé ({d.Reference}) n\'est pas valide.");
                    var document = new Document
                    {
                        Source = await _filesService.UploadImageToCloudinary(d.Source, "comment"),
                        Reference = d.Reference,
                        Type = d.Type,
                    };
                    _documentRepository.Add(document);
                    comment.Documents!.Add(document);
                }
            }

            await _unitOfWork.SaveChangesAsync();

            if (!request.IsStatique)
            {
                await _hubContext.Clients.All.SendAsync("notif", notifContent);
            }

            return true;
        }
        public async Task<ArticleDto> Create(UserIdentity user, CreateArticleRequest request)
        {
            var article = _mapper.Map<Article>(request);
            if (user != null)
                article.UserId = user.Id;
            _articleRepository.Add(article);

            foreach (var tagName in request.Tags!)
            {
                var tag = await _tagRepository.GetAsync(x => x.Name == tagName, false);
                if (tag is null)
                    tag = _tagRepository.Add(new Tag() { Name = tagName, CreatedBy = user?.Id });

                tag.NbrArticle = tag.NbrArticle == null ? 1 : tag.NbrArticle + 1;

                _articleTagRepository.Add(new ArticleTag
                {
                    Article = article,
                    Tag = tag,
                    CreatedBy = user?.Id
                });
            }

            if (request.Documents != null && request.Documents!.Any())
            {
                foreach (var d in request.Documents)
                {
                    if (!FilesHelper.IsValidBase64(d.Source))
                        throw new ApplicationEx($"Le fichier envoyé ({d.Reference}) n\'est pas valide.");
                    var document = new Document
                    {
                        Source = await _filesService.UploadImageToCloudinary(d.Source, "article"),
                        Reference = d.Reference,
                        Type = d.Type,
                    };
                    _documentRepository.Add(document);
                    article.Documents!.Add(document);
                }
            }

            await _unitOfWork.SaveChangesAsync();
            var fileBinaryDto = ArticleHasNoFile(article);

            MailContentDto mailContent = new()
            {
                to = user.Mail!,
                expediteur = CommonConstants.EmailExpediteur,
                sujet = $"PASS - Confirmation de publication d\'un nouveau {user.Profil.TerminologyPremium}",
                body = "Votre demande a été soumise avec succès et est en attente de validation. ",
            };
            if (fileBinaryDto?.isListOfBinary ?? false)
            {
                mailContent.body += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(article.Id))}\">Voir la publications;</a>";
            }
            else
            {
                mailContent.body += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(article.Id))}\">Voir la publications;</a>";
            }
            ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
            await _scheduledMailRepository.AddSync(scheduledMail);

            NotifContentDto notifContent = new()
            {
                type = NotificationType.MiseAJour,
                message = $"L\'équipe {CommonConstants.EmailExpediteur} vous souhaite la Bienvenue. Votre {user.Profil.TerminologyPremium} a été enregistré.",
                titre = "Confirmation d\'envoi.",
                to =  user.Id,
                emailFrom = CommonConstants.EmailExpediteur
            };

            #region send notification to all users
            var users = await _userRepository.GetAllAsync(null, false, 0, 0);

            foreach (User us in users.AsEnumerable())
            {
                if (us.Status == Com.Brimedor.Domains.Enums.Status.Activer)
                {
                    var mailBodyToAdminOrPorteur = $"Une nouvelle {user.Profil.TerminologyPremium} de {article.Category} a été publié.<br>";
                    _ = await EmailHelper.GetCmpAsync(MailService.GetMail(us.Mail!, CommonConstants.EmailExpediteur,
                        $"PASS-Publication d\'une {user.Profil.TerminologyPremium}",
                        mailBodyToAdminOrPorteur, article, fileBinaryDto?.Data!));

                    await _userNotificationService.CreateUserNotification(NotificationType.MiseAJour, mailBodyToAdminOrPorteur, us.Id);
                }
            }
            #endregion

            ArticleDto articleDto = _mapper.Map<ArticleDto>(article);
            var notif = _mapper.Map<NotifContentDto>(articleDto);
            notif.message = notifContent.message;
            notif.titre = notifContent.titre;
            notif.to = user.Id;
            notif.emailFrom = CommonConstants.EmailExpediteur;

            notif.data = FileHelperExtension.RemoveLargeBase64Strings(notif.data);

            await _hubContext.Clients.All.SendAsync("notif", notif);
            await _userNotificationService.CreateUserNotification(NotificationType.MiseAJour, notifContent.message, notifContent.to);

            return articleDto;
        }
        public async Task<bool> Upload(UserIdentity user, long id, UploadFilesRequest request)
        {
            if (request.Files == null || request.Files.Count == 0)
                throw new ApplicationEx("Aucun fichier envoyé.");
            foreach (var file in request.Files)
            {
                if (!FilesHelper.IsValidBase64(file.Source))
                    throw new ApplicationEx($"Le fichier envoyé ({file.Reference}) n\'est pas valide.");

                var source = await _filesService.UploadImageToCloudinary(file.Source, file.Reference);
                var document = _documentRepository.Add(new Document
                {
                    Source = source,
                    Reference = file.Reference,
                    Type = file.Extension,
                    IdArticle = id,
                    CreatedBy = user.Id,
                });
                await _unitOfWork.SaveChangesAsync();
            }
            switch (request.UploadType)
            {
                case UploadType.CreateProject:
                    {
                        MailContentDto mailContent = new()
                        {
                            to = user.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            sujet = $"PASS - Confirmation de publication d\'un nouveau {user.Profil.TerminologyPremium}",
                            body = "Votre demande a été soumise avec succès et est en attente de validation. ",
                        };
                        var fileBinaryDto = ArticleHasNoFile(id);
                        if ((bool)fileBinaryDto.isListOfBinary!)
                        {
                            mailContent.body += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                            $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(id))}\">Voir la publications;</a>";
                        }
                        else
                        {
                            mailContent.body += "Vous pouvez télécharger le document en vous cliquant sur le lien suivant : " +
                            $"<a href=\"{fileBinaryDto.Data}\"> téléchargement du {user.Profil.TerminologyPremium};</a><br>";
                        }
                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);
                        break;
                    }

                case UploadType.CreateContribution:
                    {
                        string? emailCreator = _articleRepository.GetByIncludes(x => x.Id == id,
                                query =>
                                    query.Include(x => x.User!)
                            ).User!.Mail;
                        var fileBinaryDto = ArticleHasNoFile(id);
                        MailContentDto mailContent = new()
                        {
                            to = emailCreator!,
                            expediteur = CommonConstants.EmailExpediteur,
                            sujet = $"PASS - Nouvelle demande de contribution au {user.Profil.TerminologyPremium} {id} que vous avez publié",
                            body = $"{_userRepository.Get(x => x.Mail == user.Mail).Informations!.FirstName + ' ' + _userRepository.Get(x => x.Mail == user.Mail).Informations!.LastName}" +
                            $" demande à contribuer au {user.Profil.TerminologyPremium} {id}<br>",
                        };

                        if ((bool)fileBinaryDto.isListOfBinary!)
                        {
                            mailContent.body += "Vous pouvez télécharger le document en vous cliquant sur le lien suivant : " +
                                $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(id))}\">Voir la demande de contribution;</a>";
                        }
                        else
                        {
                            mailContent.body += "Vous pouvez télécharger le document en vous cliquant sur le lien suivant : " +
                                $"<a href=\"{fileBinaryDto.Data}\">Voir la demande de contribution;</a>";
                        }

                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);
                        break;
                    }

                default:
                    throw new ApplicationEx("Type de fichier inconnu.");

            }

            return true;
        }
        public async Task<bool> UploadBypart(UserIdentity user, long id, UploadArticleFilesByPartRequest request)
        {
            foreach (string idUser in request.FollowerIds!)
            {
                #region send notification to all users
                string mailBodyToAdminOrPorteur = $"Tous les fichers {request.DocumentReferences} du \'{user.Profil.TerminologyPremium}\' {id} partagé par votre Abonnée a été publié.<br>";

                User contributeur = await _userRepository.GetByIncludesAsync(x => x.Id == idUser,
                            null,
                         false);
                if (contributeur is not null)
                {
                    ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(
                        MailService.GetMail(contributeur.Mail!, CommonConstants.EmailExpediteur,
                        $"PASS-Publication d\'une {user.Profil.TerminologyPremium}",
                        mailBodyToAdminOrPorteur, new ArticleDto()));
                    await _scheduledMailRepository.AddSync(scheduledMail);
                }


                await _userNotificationService.CreateUserNotification(NotificationType.MiseAJour, mailBodyToAdminOrPorteur, idUser);
                #endregion
            }
            return true;
        }
        public async Task<bool> ConcatFile(UserIdentity user, long id, ConcatFileRequest request)
        {
            var article = await _articleRepository.GetAsync(x => x.Id == id);
            List<string> blocks = new();
            for (var count = 0; count < request.PartCount; count++)
            {
                var name = $"{request.BlobReference}_{count + 1}";
                var trustedFileNameForFileStorage = Path.GetFileName(name);
                var fileToUpload = Path.Combine(_hostingEnvironment.WebRootPath, trustedFileNameForFileStorage);
                var fileText = await File.ReadAllTextAsync(fileToUpload);
                var uploadedNewFile = await _filesService.UploadImageToCloudinary(fileText, request.FileReference!);
                var contributor = _documentRepository.Add(new Document()
                {
                    Source = uploadedNewFile,
                    Reference = request.FileReference,
                    CreatedBy = user.Id,
                    IdArticle = id,
                    LastModifiedBy = user.Id,
                    Type = "Pdf",
                });
                await _unitOfWork.SaveChangesAsync();
            }


            MailContentDto mailContent = new()
            {
                to = user.Mail!,
                expediteur = CommonConstants.EmailExpediteur,
                sujet = $"PASS - Confirmation de publication d\'un nouveau {user.Profil.TerminologyPremium}",
                body = "Votre demande a été soumise avec succès et est en attente de validation. ",
            };
            var fileBinaryDto = ArticleHasNoFile(id);

            if ((bool)fileBinaryDto.isListOfBinary!)
            {
                foreach (var document in article.Documents!.Where(d => d.Type!.Contains("listOfImage")))
                {
                    mailContent.body += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                        $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(article.Id))}\"> Voir la publications;</a>";
                }
            }
            else
            {
                mailContent.body += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                    $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(article.Id))}\"> Voir la publications;</a>";
            }
            ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
            await _scheduledMailRepository.AddSync(scheduledMail);
            return true;
        }
        public async Task<bool> Delete(long id)
        {
            var article = await _articleRepository.GetAsync(x => x.Id == id);
            _articleRepository.Remove(article);
            await _unitOfWork.SaveChangesAsync();
            return true;
        }
        public async Task<bool> ToggleFollow(UserIdentity user, long id)
        {
            var follower = await _followerRepository.GetAsync(x => x.ArticleId == id && x.CreatedBy == user.Id);
            if (follower is not null)
                _followerRepository.Remove(follower);
            else
                _followerRepository.Add(new Follower() { ArticleId = id, CreatedBy = user.Id, UserId = user.Id });

            await _unitOfWork.SaveChangesAsync();

            return true;
        }
        public async Task<ArticleDto?> Get(UserIdentity user, long id)
        {
            var article = await _articleRepository.GetByIncludes(x => x.Id == id,
                query => query.Include(x => x.Supporters!),
                query => query.Include(x => x.User!).ThenInclude(x => x.Informations!),
                query => query.Include(x => x.Tags!).ThenInclude(x => x.Tag),
                query => query.Include(x => x.Documents!),
                query => query.Include(x => x.Followers!),
                query => query.Include(x => x.Comments!),
                query => query.Include(x => x.Votes!),
                query => query.Include(x => x.Contributors!)
                );

            var dto = _mapper.Map<ArticleDto>(article);
            if (dto == null)
                throw new ApplicationEx("Elément introuvable...");

            if (dto.Comments != null)
            {
                foreach(var element in dto.Comments)
                {
                    element.Documents =  await _documentRepository.GetAllAsync(x => x.CommentId == element.Id, null, false, 1);
                }
            }

            dto.AmountSupported = await _supporterRepository.GetAll(x => x.ArticleId == id).SumAsync(x => x.Amount);

            if (user is not null)
            {
                dto.IsFollowed = _followerRepository.Get(x => x.CreatedBy == user.Id && x.ArticleId == id) is not null;
                if (article.Contributors != null) dto.IsContributed = article.Contributors.Any(x => x.CreatedBy == user.Id);
                if (article.LikeCommentaire != null) dto.HasLikedTheProject = article.LikeCommentaire.Any(x => x.CreatedBy == user.Id);
            }

            return dto;
        }
        public async Task<PaginationResult<ArticleLightDto>> GetAll(UserIdentity? user, ListArticleRequest request)
        {
            var criteria = DynamicHelper.CreateFilterExpression<Article, ListArticleRequest>(request);

            Func<IQueryable<Article>, IIncludableQueryable<Article,object?>>? query =
                query => query.Include(x => x.User!).ThenInclude(x => x.Informations)
                .Include(x => x.Contributors!)
                .Include(x => x.Followers!)
                .Include(x => x.Votes!)
                .Include(x => x.Tags!).ThenInclude(x => x.Tag)
                .Include(x => x.Documents!)
                .Include(x => x.Supporters!)
                .Include(x => x.Comments!).ThenInclude(x => x.User!).ThenInclude(x => x.Informations!)
                .Include(x => x.Comments!).ThenInclude(x => x.Documents!)
                .Include(x => x.Comments!).ThenInclude(x => x.Replies!).ThenInclude(x => x.Documents!);


            var result = await _articleRepository.GetByIncludeWithPaginationAsync(
                criteria,
                query,
                request.IsDescOrder,
                request.Page,
                request.PerPage
            );

            var items = _mapper.Map<IEnumerable<ArticleLightDto>>(result.Items);
            foreach (var element in items)
            {
                element.User!.Photo = await FilesHelper.ConvertHttpToByte(element.User!.Photo ?? "");
                element.IsFollowed = user != null && element.Followers!.Any(x => x.CreatedBy == user.Id);
                element.Documents = await _documentRepository.GetAllAsync(x => x.IdArticle == element.Id && x.CommentId == null, null, false, 2);
                element.ImageHeader = element!.Documents!.FirstOrDefault(x => x.ChampsReference == "emailHeader")?.Source ?? null;
                element.AmountSupported = (double)(await _supporterRepository.GetAll(x => x.ArticleId == element.Id).SumAsync(x => x.Amount)!);
            }

            return new PaginationResult<ArticleLightDto>(items, result.Count);
        }
        public async Task<IEnumerable<CommentDto>> GetAllComment(UserIdentity? userIdentity, long id)
        {
            var comments = await _commentRepository.GetAllAsync(
                x => x.ArticleId == id,
                query => query.Include(x => x.Documents!)
                .Include(x => x.Replies!).ThenInclude(x => x.Documents)
                .Include(x => x.Replies!).ThenInclude(x => x.User!)
                );

            var rslt = _mapper.Map<IEnumerable<CommentDto>>(comments);
            return rslt;
        }
        public async Task<bool> Update(UserIdentity user, long id, UpdateArticleRequest request)
        {
            var article = await _articleRepository.GetByIncludes(x => x.Id == id, query => query.Include(x => x.Tags!)) ?? throw new ApplicationEx("Elément introuvable");
            Status previousStatus = article.Status;
            bool isAlreadyReject = article.IsReject;
            _mapper.Map(request, article);
            article.Tags!.Clear();
            article.LastModifiedBy = user.Id;
            _articleRepository.Update(article);
            await _unitOfWork.SaveChangesAsync();

            foreach (var tagName in request.Tags!)
            {
                var tag = await _tagRepository.GetAsync(x => x.Name!.ToLower() == tagName.ToLower(), false);
                if (tag is null)
                    tag = _tagRepository.Add(new() { Name = tagName, CreatedBy = user.Id });
                _articleTagRepository.Add(new()
                {
                    ArticleId = id,
                    TagId = tag.Id,
                    CreatedBy = user.Id
                });
                await _unitOfWork.SaveChangesAsync();
            }
            if (request.Documents != null)
                foreach (var document in request.Documents)
                {
                    if (!await _documentRepository.ExistsAsync(x => x.IdArticle == id && x.Id == document.Id))
                    {
                        if (FilesHelper.IsValidBase64(document.Source))
                        {
                            var newSource = await _filesService.UploadImageToCloudinary(document.Source ?? "", "article");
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


                    var article1 = await _articleRepository.GetByIncludes(n => n.Id == id, query => query.Include(x => x.Documents!));
                    var currentDoc = article1!.Documents!.FirstOrDefault(n => n.Id == document.Id);
                    if (!document.oldDocument)
                    {
                        article1.Documents.Remove(currentDoc!);
                        var newDoc = _documentRepository.Add(new()
                        {
                            Reference = document.Reference,
                            Source = await _filesService.UploadImageToCloudinary(document.Source ?? "", "article"),
                            Type = document.Type,
                            CreatedBy = user.Id
                        });
                        article1.Documents.Add(newDoc);
                    }
                    else
                    {
                        string txt = document.Source!;
                        if (txt.Contains("http:"))
                        {
                            document.Source = Regex.Replace(txt, @"http://res.cloudinary.com/brimedor/raw/upload/.*?" +
                                @"v1/[0-9]+",
                                _configuration["appSettings:TargetCloudinaryUpload"] + "v1" + "/" + DateHelper.ToTimestamp(DateTime.Now));
                        }
                        if (txt.Contains("https:"))
                        {
                            document.Source = Regex.Replace(txt, @"https://res.cloudinary.com/brimedor/raw/upload/.*?" +
                                @"v1/[0-9]+",
                                _configuration["appSettings:TargetCloudinaryUpload"] + "v1" + "/" + DateHelper.ToTimestamp(DateTime.Now));
                        }

                        article1.Documents.Remove(currentDoc!);
                        var newDoc = _documentRepository.Add(new()
                        {
                            Reference = document.Reference,
                            Source = document.Source,
                            Type = document.Type,
                            CreatedBy = user.Id
                        });
                        article1.Documents.Add(newDoc);
                    }

                    _articleRepository.Update(article1);
                    await _unitOfWork.SaveChangesAsync();
                }

            if (article.Status == Status.NoValider && previousStatus == Status.Activer && isAlreadyReject)
            {
                NotifContentDto notifContent = new()
                {
                    type = NotificationType.MiseAJour,
                    message = $"Cher(e) {article.User!.Informations!.FirstName}, votre {user.Profil.TerminologyPremium} intitulé {article.Title} a été modifié avec succès. " +
                        $"Nous vous notifions que nos équipes procéderont à une nouvelle validation prochainement.",
                    titre = "Votre article a été modifié",
                    to = (string)article.UserId!,
                    emailFrom = CommonConstants.EmailExpediteur
                };

                #region SendNotification
                await _hubContext.Clients.All.SendAsync("notif", notifContent);
                await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.message, notifContent.to);
                #endregion
                return true;
            }

            if (article.Status != Status.NoValider)
            {


                #region SendMail
                if (article.Status == Status.Activer)
                {
                    string subject = $@"{CommonConstants.EmailExpediteur}-Publication Modifiée d'un Nouveau
                                '{user.Profil.TerminologyPremium}'";
                    var text = "modifiée";
                    ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(MailService.GetMail(article.User!.Mail!, CommonConstants.EmailExpediteur,
                        subject, $@"Votre {user.Profil.TerminologyPremium} concernant {article.Title} a été {text} avec succès - Nous vous notifions à nouveau des qu'il sera validé",
                        article));
                    await _scheduledMailRepository.AddSync(scheduledMail);
                }
                #endregion


                #region send notification to all users
                var users = await _userRepository.GetAllAsync(null, false, 0, 0);
                string mailBodyToAdminOrPorteur = $@"Nouvelle Publication d'un Nouveau
                                '{user.Profil.TerminologyPremium}'{article.Title} par {article.User!.Informations!.FirstName + " " + article.User.Informations.LastName}<br>";


                NotifContentDto notifContent = new()
                {
                    type = NotificationType.MiseAJour,
                    message = $"Cette {user.Profil.TerminologyPremium} {article.Title} a été modifiée. Vous pouvez y apporter votre expertise en vous Souscrivant à {_configuration["appShortName"]} svp. Merci",
                    titre = $"Nouvelle Modification",
                    to = "*",
                    emailFrom = CommonConstants.EmailExpediteur
                };

                #region SendNotification
                await _hubContext.Clients.All.SendAsync("notif", notifContent);
                await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.message, notifContent.to);
                #endregion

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
        public async Task<bool> FinanceArticle(UserIdentity user, long id, FinanceRequest request)
        {
            var article = await _articleRepository.GetByIncludes(x => x.Id == id, query => query.Include(x => x.User!).ThenInclude(x => x.Informations));


            string referenceTransaction = ObjectHelper.GenerateRefTransaction();

            PaymentIntent? result = PaymentIntent(user.Mail!, request.Amount, referenceTransaction);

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

            if (article.User!.Informations is not null)
            {
                MailContentDto mailContent = new()
                {
                    to = article.User!.Mail!,
                    expediteur = CommonConstants.EmailExpediteur,
                    sujet = $"Soutien de votre {user.Profil.TerminologyPremium}",
                    body = $"{user.Mail} apporte {article.Category}  à votre {user.Profil.TerminologyPremium} <br>",
                };

                var fileBinaryDto = ArticleHasNoFile(id);

                if (fileBinaryDto?.isListOfBinary ?? false)
                {
#if DEBUG
                    try
                    {
                        mailContent.body += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                        $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(article.Id))}\">Voir votre Article publié;</a>";
                    }
                    catch (Exception)
                    {

                    }
#endif
                }
                else
                {
                    mailContent.body += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                                        $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(article.Id))}\">Voir votre Article publié;</a>";

                }

                #region send notification

                ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                await _scheduledMailRepository.AddSync(scheduledMail);

                NotifContentDto notifContent = new()
                {
                    type = NotificationType.Financement,
                    message = $"{user.Mail} Vient d\'apporter son {article.Category}  à votre {user.Profil.TerminologyPremium}.Veuillez aller Vérifier.",
                    titre = EnumHelpers.GetEnumDescription(NotificationType.Financement),
                    to =  (string)article.UserId!,
                    emailFrom = CommonConstants.EmailExpediteur
                };

                await _hubContext.Clients.All.SendAsync("notif", notifContent);
                await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.message, notifContent.to);
                #endregion

            }

            return true;
        }

        private PaymentIntent PaymentIntent(string email, int totalAmount, string referenceTransaction)
        {
            try
            {
                StripeConfiguration.ApiKey = CommonConstants.StripeKey;
                var options = new PaymentIntentCreateOptions
                {
                    Amount = totalAmount,
                    Currency = "TRY",
                    PaymentMethodTypes = new List<string>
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
                var service = new PaymentIntentService();

                return service.Create(options);
            }
            catch (Exception ex)
            {
                throw new ApplicationEx($"Une erreur est survenue lors de la création du paiement.\n\r {ex.Message}");
            }

        }
        public async Task<PaymentIntent> VerifyPayment(string paymentIntentId)
        {
            try
            {
                StripeConfiguration.ApiKey = CommonConstants.StripeKey;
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
                CreatedBy = user.Id
            };
            if (request.Documents != null)
                foreach (var document in request.Documents)
                {
                    if (!FilesHelper.IsValidBase64(document.Source))
                        throw new ApplicationEx($"Le fichier envoyé ({document.Reference}) n\'est pas valide.");

                    string source = await _filesService.UploadImageToCloudinary(document.Source ?? "", "article");
                    contribution.Documents!.Add(new()
                    {
                        Reference = document.Reference,
                        Source = source!,
                        Type = document.Type,
                        CreatedBy = user.Id
                    });
                }


            var data = _contributionRepository.Add(contribution);
            await _unitOfWork.SaveChangesAsync();

            string? emailCreator = _articleRepository.GetByIncludes(x => x.Id == articleId,
                    query =>
                        query.Include(x => x.User!)
                ).User!.Mail;

            MailContentDto mailContent = new()
            {
                to = emailCreator!,
                expediteur = CommonConstants.EmailExpediteur,
                sujet = $@"{CommonConstants.EmailExpediteur}-Nouvelle demande
                            de contribution au '{user.Profil.TerminologyPremium}' {articleId} que vous avez publié",
                body = $"{_userRepository.Get(x => x.Mail == user.Mail).Informations!.FirstName + ' ' + _userRepository.Get(x => x.Mail == user.Mail).Informations!.LastName}" +
                $" demande à contribuer au {user.Profil.TerminologyPremium} {articleId}<br>",
            };
            var fileBinaryDto = ArticleHasNoFile(articleId);
            if (fileBinaryDto?.isListOfBinary ?? false)
            {
#if DEBUG
                try
                {
                    mailContent.body += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                    $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(articleId))}\">Voir la demande de contribution;</a>";
                }
                catch (Exception e)
                {

                }
#endif
            }
            else
            {
                mailContent.body += "Vous pouvez consulter cela en vous cliquant sur le lien suivant : " +
                                    $"<a href=\"{EmailHelper.BuildLinkCmp(TemplateMail.ArticleCreated(articleId))}\">Voir la demande de contribution;</a>";

            }
            ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
            await _scheduledMailRepository.AddSync(scheduledMail);

            return true;
        }
        public async Task<bool> UpdateContributionStatus(UserIdentity user, long contributionId, UpdateStatusRequest request)
        {
            Contributor contrbtr = await _contributionRepository.GetAsync(contributionId);

            contrbtr.Status = request.Status;
            _contributionRepository.Update(contrbtr);
            await _unitOfWork.SaveChangesAsync();
            if (request.Status == Status.Activer)
            {
                var contribut = await _articleRepository.GetByIncludes(x => x.Contributors!.Any(x => x.Id == contributionId)
                        , query => query.Include(x => x.User!).ThenInclude(x => x.Informations!));

                if (contribut.User!.Informations is not null)
                {
                    MailContentDto mailContent = new()
                    {
                        to = contribut.User!.Mail!,
                        expediteur = CommonConstants.EmailExpediteur,
                        sujet = $"Approbation de votre contribution au-près du {user.Profil.TerminologyPremium} concerné",
                        body = $"Votre Contribution au-près du {EnumHelpers.GetEnumDescription(contribut.Category)} " +
                        $"a été approuvée. Vous serez notifié à suivre l\'évolution de la réalisation du projet.<br>",
                    };

                    #region send notification

                    ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                    await _scheduledMailRepository.AddSync(scheduledMail);
                    NotifContentDto notifContent = new()
                    {
                        type = NotificationType.Contribution,
                        message = $"Votre contribution a été approuvée. Vous serez notifications à suivre l\'évolution du {user.Profil.TerminologyPremium}.",
                        titre = EnumHelpers.GetEnumDescription(NotificationType.Contribution),
                        to = (string)contribut.UserId!,
                        emailFrom = CommonConstants.EmailExpediteur
                    };

                    await _hubContext.Clients.All.SendAsync("notif", notifContent);
                    await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.message, notifContent.to);

                    #endregion

                }
            }

            return true;
        }
        #endregion

        #region CRUD THEME
        public async Task<IEnumerable<ThemeDto>> GetAllThemes()
        {
            var themes = await _themeRepository.GetAllAsync(null!, false, 0, 0);
            return _mapper.Map<IEnumerable<ThemeDto>>(themes);
        }
        #endregion

        #region Admin and Author management
        public async Task<bool> UpdateStatus(UserIdentity user, long id, UpdateStatusRequest request)
        {

            var article = await _articleRepository.GetByIncludes(x => x.Id == id, query => query.Include(x => x.Tags!)
            .Include(x => x.User!).ThenInclude(x => x.Informations!)
            .Include(x => x.Documents!)) ?? throw new ApplicationEx("Elément introuvable");
            switch (request.Status)
            {
                case Status.Activer:
                    {
                        article.Status = Status.Activer;


                        NotifContentDto notifPublishContent = new()
                        {
                            type = NotificationType.Publication,
                            message = $"Votre {user.Profil.TerminologyPremium} à été publié. Allez le vérifier",
                            titre = EnumHelpers.GetEnumDescription(NotificationType.Publication),
                            to = article.UserId!,
                            emailFrom = CommonConstants.EmailExpediteur
                        };


                        if (article.User!.Informations is not null)
                        {
                            #region SendMail
                            MailContentDto mailPublishContent = new()
                            {
                                to = (string)article.User!.Mail!,
                                expediteur = CommonConstants.EmailExpediteur,
                                sujet = $@"{CommonConstants.EmailExpediteur}-Nouvelle Publication
                                '{user.Profil.TerminologyPremium}'",
                                body = $"{request.Reason}<br>",
                            };

                            ScheduledMail? scheduledPublishMail = await EmailHelper.GetCmpAsync(mailPublishContent);
                            await _scheduledMailRepository.AddSync(scheduledPublishMail);

                            #endregion

                            #region SendSocketNotification

                            await _hubContext.Clients.All.SendAsync("notif", notifPublishContent);

                            #endregion
                        }

                        #region send notification to all users
                        IEnumerable<Follower> followers = await _followerRepository.GetAllAsync(x => x.ArticleId == id);
                        foreach (var follower in followers)
                        {
                            var mailBody = $"La publication àu-près du {user.Profil.TerminologyPremium} {article.Title} de {article.Category} décrit comme suit a été mis à jours.<br>";
                            foreach (Document document in article.Documents!)
                            {
                                document.Source = await FilesHelper.ConvertHttpToByte(document.Source);
                            }

                            ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(MailService.GetMail(follower.User!.Mail!, CommonConstants.EmailExpediteur,
                                $"PASS-Accord de réalisation du {user.Profil.TerminologyPremium} par l\'équipe {CommonConstants.EmailExpediteur}",
                                mailBody, article));
                            await _scheduledMailRepository.AddSync(scheduledMail);
                            await _userNotificationService.CreateUserNotification(NotificationType.Abonner, mailBody, follower.UserId!);
                        }
                        #endregion

                        break;
                    }

                case Status.Terminer:
                    {
                        article.Status = Status.Terminer;


                        #region SendMail
                        MailContentDto mailContent = new()
                        {
                            to = article.User!.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            sujet = $@"{CommonConstants.EmailExpediteur}-Clôture de la
                                {user.Profil.TerminologyPremium} {article.Title}",
                            body = $"Votre {user.Profil.TerminologyPremium}" +
                            $" s\'est bien terminée.<br>",
                        };

                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);

                        #endregion

                        NotifContentDto notifContent = new()
                        {
                            type = NotificationType.Cloture,
                            message = $"{request.Reason}<br>",
                            titre = EnumHelpers.GetEnumDescription(NotificationType.Cloture),
                            to =  (string)article.UserId!,
                            emailFrom = CommonConstants.EmailExpediteur
                        };

                        #region SendNotification
                        await _hubContext.Clients.All.SendAsync("notif", notifContent);
                        await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.message, notifContent.to);
                        #endregion

                        break;
                    }

                case Status.NoContinue:
                    {
                        article.Status = Status.NoContinue;


                        #region SendMail

                        MailContentDto mailContent = new()
                        {
                            to = (string)article.User!.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            sujet = $@"{CommonConstants.EmailExpediteur}-Clôture
                                                    de la {user.Profil.TerminologyPremium} '{article.Title}'",
                            body = $"Votre {user.Profil.TerminologyPremium}" +
                            $" est arrêtée.<br>",
                        };

                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);

                        #endregion


                        NotifContentDto notifContent = new()
                        {
                            type = NotificationType.Cloture,
                            message = $"{request.Reason}<br>",
                            titre = EnumHelpers.GetEnumDescription(NotificationType.Cloture),
                            to =  (string)article.UserId!,
                            emailFrom = CommonConstants.EmailExpediteur
                        };

                        #region SendNotification
                        await _hubContext.Clients.All.SendAsync("notif", notifContent);
                        await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.message, notifContent.to);
                        #endregion

                        break;
                    }

                case Status.NoValider:
                    {
                        article.Status = Status.NoValider;


                        #region SendMail
                        MailContentDto mailPublishContent = new()
                        {
                            to =  (string)article.User!.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            sujet = $"PASS-Non Validation du {user.Profil.TerminologyPremium} {article.Title}",
                            body = $"{request.Reason}<br>",
                        };

                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailPublishContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);

                        #endregion


                        NotifContentDto notifContent = new()
                        {
                            type = NotificationType.Informations,
                            message = $"Votre {user.Profil.TerminologyPremium} n'a pas pu être publié.<br>",
                            titre = "Non Validation",
                            to =  (string)article.UserId!,
                            emailFrom = CommonConstants.EmailExpediteur
                        };

                        #region SendNotification
                        await _hubContext.Clients.All.SendAsync("notif", notifContent);
                        await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.message, notifContent.to);
                        #endregion

                        break;
                    }
                case Status.Realiser:
                    {
                        article.Status = Status.Realiser;


                        #region SendMail
                        MailContentDto mailContent = new()
                        {
                            to = (string)article.User!.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            sujet = $"PASS-Fermeture de la {user.Profil.TerminologyPremium} '{article.Title}'",
                            body = $"Votre {user.Profil.TerminologyPremium} a été réalisée.<br>",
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
                                    sujet = $"PASS-Accord de réalisation de la {user.Profil.TerminologyPremium} '{article.Title}'",
                                    body = $"{request.Reason}<br>",
                                };

                                ScheduledMail? scheduledMailFollower = await EmailHelper.GetCmpAsync(mailFollowerContent);
                                await _scheduledMailRepository.AddSync(scheduledMailFollower);
                            }
                        }
                        #endregion


                        NotifContentDto notifContent = new()
                        {
                            type = NotificationType.Realiser,
                            message = $"La réalisation de votre {user.Profil.TerminologyPremium} a été valider Félicitations.",
                            titre = EnumHelpers.GetEnumDescription(NotificationType.Realiser),
                            to =  (string)article.UserId!,
                            emailFrom = CommonConstants.EmailExpediteur
                        };

                        #region SendNotification
                        await _hubContext.Clients.All.SendAsync("notif", notifContent);
                        await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.message, notifContent.to);
                        #endregion

                        break;
                    }
                case Status.Echouer:
                    {
                        article.Status = Status.Echouer;


                        #region SendMail

                        MailContentDto mailContent = new()
                        {
                            to =  (string)article.User!.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            sujet = $"PASS-Echec de la {user.Profil.TerminologyPremium} '{article.Title}'",
                            body = $"Votre {user.Profil.TerminologyPremium} n\'a malheureusement pas pu être réalisée.<br>",
                        };

                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);

                        #endregion

                        NotifContentDto notifContent = new()
                        {
                            type = NotificationType.Avancer,
                            message = $"Votre {user.Profil.TerminologyPremium} a été marqué échouée.",
                            titre = EnumHelpers.GetEnumDescription(NotificationType.Avancer),
                            to = (string)article.UserId!,
                            emailFrom = CommonConstants.EmailExpediteur
                        };

                        #region SendNotification
                        await _hubContext.Clients.All.SendAsync("notif", notifContent);
                        await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.message, notifContent.to);
                        #endregion

                        break;
                    }

                default:
                    throw new ApplicationEx("Permission non autorisé");
            }

            await _unitOfWork.SaveChangesAsync();
            return true;
        }
        #endregion

        #region Signalements

        #region CommentOrAnnotation
        public async Task<bool> SignalCommentOrAnnotation(UserIdentity user, long id, CreateSignalementRequest request, bool isComment = true)
        {
            Signalement? signalement;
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

            if (request.ParentId != null)
            {
                sig = await _signalementRepository.GetAsync(request.ParentId.Value);
                if (sig == null)
                    throw new ApplicationEx($"Le signalement de signaleur '{request.ParentId}' n'existe pas.");
            }

            Article article = await _articleRepository.GetByIncludes(x => x.Id == id,
                query => query.Include(x => x.User!)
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

            if (article.User!.Informations is not null)
            {
                #region SendMail
                MailContentDto mailContent = new()
                {
                    to = article.User!.Mail!,
                    expediteur = CommonConstants.EmailExpediteur,
                    sujet = $"A l'attention de 'Auteur du {user.Profil.TerminologyPremium} {id}'",
                    body = $"{user.Mail} a signalé un {request.AnnotationContent}" +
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
                    message = $"{user.Mail} a signalé un {request.AnnotationContent} " +
                    $"sur votre {user.Profil.TerminologyPremium}.<br>" +
                    $"Veuillez aller vérifier svp!",
                    titre = "Signalement",
                    to = (string)article.UserId!,
                    emailFrom = CommonConstants.EmailExpediteur,
                };

                #region SendNotification
                await _hubContext.Clients.All.SendAsync("notif", notifContent);
                await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.message, notifContent.to);

                #endregion
            }

            await _unitOfWork.SaveChangesAsync();
            return true;
        }
        #endregion

        #region RECLAMATION
        public async Task<bool> ApproveOrRejectSignalement(UserIdentity user, long idSignalement, bool approve = true)
        {
            var signalement = await _signalementRepository.GetAsync(idSignalement, false)
                ?? throw new ApplicationEx("Cet objet signalé est introuvable");
            signalement.State = approve ? EtatSignalement.Approuver : EtatSignalement.Rejeter;
            signalement.Contenu = await GetSignalementContent(signalement);
            switch (approve)
            {
                case true:
                    {
                        if (signalement.CommentId != null)
                        {
                            Comment comment = await _commentRepository.GetAsync(x => x.Id == signalement.CommentId);
                            Article article = await _articleRepository.GetByIncludes(x => x.Id == signalement.ArticleId,
                                query => query.Include(x => x.User!)
                                .ThenInclude(x => x.Informations)) ?? throw new ApplicationEx("Elément introuvable");

                            if (comment != null)
                                _commentRepository.Remove(comment);

                            MailContentDto mailContent = new()
                            {
                                to = article.User!.Mail!,
                                expediteur = CommonConstants.EmailExpediteur,
                                sujet = $"PASS-Suppression de votre commentaire dans un {user.Profil.TerminologyPremium} '{article.Title}'",
                                body = $"Bjr cher(e) {article.User.Informations!.FirstName},<br> votre commentaire dans un {user.Profil.TerminologyPremium} a été supprimé suite à un signalement émis par un autre utilisateur.<br>" +
                                $"Le motif est : '{signalement.Motif}'. <br> Nous ne prenons pas en compte les signalements anonymes.",
                            };
                            ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                            await _scheduledMailRepository.AddSync(scheduledMail);
                            await _userNotificationService.CreateUserNotification(NotificationType.Informations, mailContent.body, article.User!.Informations!.UserId!);
                        }

                        if (signalement.AnnotationId != null)
                        {
                            Annotation annotation = await _annotationRepository.GetAsync(x => x.Id == signalement.AnnotationId);
                            Article article = await _articleRepository.GetByIncludes(x => x.Id == signalement.ArticleId,
                                query => query.Include(x => x.User!)
                                .ThenInclude(x => x.Informations!)) ?? throw new ApplicationEx("Elément introuvable");


                            if (annotation != null)
                                _annotationRepository.Remove(annotation);

                            MailContentDto mailContent = new()
                            {
                                to = article.User!.Mail!,
                                expediteur = CommonConstants.EmailExpediteur,
                                sujet = $"PASS-Suppression de votre commentaire dans un {user.Profil.TerminologyPremium} '{article.Title}'",
                                body = $"Bjr cher(e) {article.User.Informations!.FirstName},<br> votre commentaire dans un {user.Profil.TerminologyPremium} a été supprimé suite à un signalement émis par un autre utilisateur.<br>" +
                                $"Le motif est : '{signalement.Motif}'.<br> Nous ne prenons pas en compte les signalements anonymes.",
                            };
                            ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                            await _scheduledMailRepository.AddSync(scheduledMail);
                            await _userNotificationService.CreateUserNotification(NotificationType.Informations, mailContent.body,
                                article.User!.Informations!.UserId!);
                        }
                        break;
                    }
                case false:
                    {
                        Article article = await _articleRepository.GetByIncludes(x => x.Id == signalement.ArticleId,
                                query => query.Include(x => x.User!)
                                .ThenInclude(x => x.Informations!)) ?? throw new ApplicationEx("Elément introuvable");

                        MailContentDto mailContent = new()
                        {
                            to = article.User!.Mail!,
                            expediteur = CommonConstants.EmailExpediteur,
                            sujet = $"PASS-Signalement sur votre {user.Profil.TerminologyPremium} '{article.Title}'",
                            body = $"Votre commentaire a été signalé mais nous vous assurons qu'il respecte nos conditions d'utilisations.<br>" +
                            $"Le motif est : '{signalement.Motif}'. <br> Nous ne prenons pas en compte les signalements anonymes.",
                        };
                        ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                        await _scheduledMailRepository.AddSync(scheduledMail);
                        await _userNotificationService.CreateUserNotification(NotificationType.Informations, mailContent.body, article.User!.Informations!.UserId!);
                        break;
                    }
                default: break;
            }
            _signalementRepository.Update(signalement);
            await _unitOfWork.SaveChangesAsync();

            return true;
        }
        #endregion

        #endregion

        #region Vote and management comment
        public async Task<PaginationResult<ContributorLightDto>> GetAllContribution(UserIdentity user, ListContributionRequest request)
        {
            var criteria = DynamicHelper.CreateFilterExpression<Contributor, ListContributionRequest>(request);

            Func<IQueryable<Contributor>, IIncludableQueryable<Contributor, object?>>? query =
                query => query.Include(x => x.User!).ThenInclude(x => x.Informations!)
                .Include(x => x.Documents!).Include(x => x.Article);


            var result = await _contributionRepository.GetByIncludeWithPaginationAsync(
                criteria,
                query,
                false,
                request.Page,
                request.PerPage
            );

            var items = _mapper.Map<IEnumerable<ContributorLightDto>>(result.Items);

            return new PaginationResult<ContributorLightDto>(items, result.Count);
        }
        public async Task<ContributorDto> GetContribution(UserIdentity userIdentity, long id)
        {
            var result = await _contributionRepository.GetByIncludes(x => x.Id == id,
                query => query.Include(x => x.User!).ThenInclude(x => x.Informations!),
                query => query.Include(x => x.Documents!));


            var items = _mapper.Map<ContributorDto>(result);

            return items;
        }
        public async Task<bool> LikeOrDislikeCommentaire(UserIdentity user, long comId, bool like = true)
        {
            if (!await _commentRepository.ExistsAsync(x => x.Id == comId))
                throw new ApplicationEx($"Ce commentaire introuvable.");

            LikeCommentaire? lc = await _likeRepository.GetAsync(x => x.CreatedBy == user.Id && x.CommentId == comId, false);

            if (lc == null)
            {
                _likeRepository.Add(new LikeCommentaire
                {
                    CreatedBy = user.Id,
                    CommentId = comId,
                    AddMyLike = like,
                    AddMyDisLike = false,
                });
            }
            else
            {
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

            await _unitOfWork.SaveChangesAsync();

            return true;
        }
        #endregion




        #region Voting Activing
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

            if (article.IsReadyForVoting == false)
            {
                VotingSessionDto? activ = await _votingSessionService.ActiveSession(user, false);

                if (activ is null)
                {
                    VotingSessionRequest request = new()
                    {
                        Duration = 7,
                        StartDate = DateTime.Now.AddDays(7),
                        EndDate = DateTime.Now.AddDays(14)
                    };
                    activ = await _votingSessionService.CreateProjectVotingSession(request);
                }
                article.IdSession = activ!.Id;
                _articleRepository.Update(article);
            }

            await _unitOfWork.SaveChangesAsync();
            return true;

        }
        public async Task UpdateProjectStatusAfter7Days()
        {
            var articles = await _articleRepository.GetAllAsync(
                x => x.Status == Status.Activer && x.CreatedAt < DateTime.Now.AddDays(-7), null, false, 0);

            if (articles is null) return;

            foreach (Article article in articles)
            {
                article.IsReadyForVoting = true;

                _articleRepository.Update(article);
                await _unitOfWork.SaveChangesAsync();

            }


        }

        #region deleteComment
        public async Task<bool> DeleteComment(UserIdentity user, long id)
        {
            var comment = await _commentRepository.GetAsync(x => x.Id == id)
                ?? throw new ApplicationEx("Elément introuvable.");
            IEnumerable<Signalement> signalements = await _signalementRepository.GetAllAsync(x => x.CommentId == comment.Id,
                    query => query.Include(x => x.Article!).ThenInclude(x => x.User!));
            foreach (Signalement sig in signalements)
            {
                sig.CommentId = null;
                sig.Contenu = comment.Content;
                sig.LastModifiedBy = user.Id;
                _signalementRepository.Update(sig);
            }
            _commentRepository.Remove(comment);
            await _unitOfWork.SaveChangesAsync();

            return true;
        }

        public async Task<bool> DeleteSignal(UserIdentity user, long idSignal)
        {
            var signal = await _signalementRepository.GetAsync(x => x.Id == idSignal)
                ?? throw new ApplicationEx("Elément introuvable.");

            if (signal.State == EtatSignalement.Approuver)
            {
                if (signal.CommentId != null)
                {
                    ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(MailService.GetMail($"{signal.Article!.User!.Mail}",
                        CommonConstants.EmailExpediteur,
                        $"PASS-Suppression de vôtre commentaire dans le {signal.Article.User!.Profil!.TerminologyPremium} {signal.ArticleId}",
                        $"Votre commentaire dans {signal.Article.User.Profil.TerminologyPremium} a été approuvé puis supprimée.<br>"));
                    await _scheduledMailRepository.AddSync(scheduledMail);

                }
                else
                {
                    ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(MailService.GetMail($"{signal.Article!.User!.Mail}",
                        CommonConstants.EmailExpediteur,
                        $"PASS-Suppression de vôtre annotation dans le {signal.Article.User!.Profil!.TerminologyPremium} {signal.ArticleId}",
                        $"Votre annotation dans {signal.Article.User.Profil.TerminologyPremium} a été approuvée puis supprimée.<br>"));
                    await _scheduledMailRepository.AddSync(scheduledMail);
                }

                NotifContentDto notifContent = new()
                {
                    type = NotificationType.Suppression,
                    message = $"Le contenu de votre signalement a bien ete supprimé suite a son approbation.",
                    titre = EnumHelpers.GetEnumDescription(NotificationType.Suppression),
                    to = signal.Signaleur,
                    emailFrom = CommonConstants.EmailExpediteur
                };
                #region SendNotification
                await _hubContext.Clients.All.SendAsync("notif", notifContent);
                await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.message, notifContent.to);
                #endregion
            }

            _signalementRepository.Remove(signal);
            await _unitOfWork.SaveChangesAsync();
            return true;
        }
        #endregion



        #endregion


        #region private method
        public async Task CreateVotingReminderNotification()
        {
            var articles = await _articleRepository.GetAllAsync(
                x => x.Status == Status.Activer && x.Votes!.Count() > 3, null!, false, 0);
            if (articles is null || !articles.Any()) return;

            NotifContentDto notifContent = new()
            {
                type = NotificationType.MiseAJour,
                message = $"Le délai de 7 jours est franchi dans vos projets{CommonConstants.EmailExpediteur} Vote du public ouvert avec succès dans un nouveau {MiscConstants.VotingSession}. ",
                titre = $"Votref {MiscConstants.VotingSession} a été Activée",
                emailFrom = CommonConstants.EmailExpediteur
            };

            foreach (Article article in articles)
            {
                if (article.User is null) continue;


                MailContentDto mailContent = new MailContentDto()
                {
                    to = article.User!.Mail!,
                    expediteur = CommonConstants.EmailExpediteur,
                    sujet = $"Le délai de 7 jours est franchi dans votre projet {CommonConstants.EmailExpediteur} ",
                    body = $"Votre {MiscConstants.VotingSession} a été démarré pour ce projet",
                };

                ScheduledMail? scheduledMail = await EmailHelper.GetCmpAsync(mailContent);
                await _scheduledMailRepository.AddSync(scheduledMail);

                await _userNotificationService.CreateUserNotification(notifContent.type, notifContent.message, notifContent.to);
                await _hubContext.Clients.All.SendAsync("notif", notifContent);
            }

        }
        private async Task<string> GetSignalementContent(Signalement signl)
        {
            string? ret = null;
            if (signl.CommentId != null)
            {
                Comment comment = await _commentRepository.GetAsync(signl.CommentId.Value);
                if (comment != null)
                    ret = comment.Content;
            }

            if (signl.AnnotationId != null)
            {
                Annotation annotation = await _annotationRepository.GetAsync(signl.AnnotationId.Value);
                if (annotation != null)
                    ret = annotation.Content;
            }

            if (string.IsNullOrEmpty(ret))
                return signl.Contenu!;
            return ret;
        }

        private FileBinaryDto? ArticleHasNoFile(Article article)
        {
            foreach (Document document in article.Documents!)
            {
                try
                {
                    if (File.Exists(document.Source))
                        return new(document.Source!, false);
                    return new(document.Source!, true);
                }
                catch (Exception)
                {
                    document.Source = null;
                }
            }
            return null;
        }
        private FileBinaryDto? ArticleHasNoFile(long id)
        {
            var article = _articleRepository.GetByIncludes(x => x.Id == id, include => include.Include(x => x.Documents!));
            foreach (Document document in article.Documents!)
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
