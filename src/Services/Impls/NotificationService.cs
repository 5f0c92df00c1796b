/*
 * Stores, lists and marks read the in-app notifications of a user. Save and SaveRange copy request
 * fields onto Notification entities, with ReceiverId becoming UserId. GetAllAsync passes the
 * caller and the filter request to the repository and wraps the page, mapping each item with
 * NotificationMapper.Map. ToggleRead only ever moves a notification from unread to read.
 */
#pragma warning disable

using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Exceptions;
using Com.Brimedor.Domains.Mapping;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Dtos;
using AutoMapper;

namespace Com.Brimedor.Services.Impls
{
    public partial class NotificationService : INotificationService
    {
        public async Task Save(CreateNotificationRequest request)
        {
            await NotificationRepository.AddAsync(new Notification
            {
                Content = request.Content,
                IsRead = request.Read,
                Type = request.Type,
                UserId = request.ReceiverId
            });
        }

        public async Task SaveRange(List<CreateNotificationRequest> request)
        {
            // Each request is mapped field by field the same way as in Save. An empty list passes
            // an empty sequence to AddRangeAsync.
            await NotificationRepository.AddRangeAsync(request.Select(notifRequest => new Notification
            {
                Content = notifRequest.Content,
                IsRead = notifRequest.Read,
                Type = notifRequest.Type,
                UserId = notifRequest.ReceiverId
            }));
        }

        public async Task<PaginationResult<NotificationDto>> GetAllAsync
            (UserIdentity user, ListNotificationRequest request)
        {
            var notificationsResult = await NotificationRepository.GetAllAsync(user, request);

            return new PaginationResult<NotificationDto>(
                notificationsResult,
                NotificationMapper.Map
                );
        }

        public async Task<NotificationDto> ToggleRead (UserIdentity user, long id)
        {
            // Matching on both id and owner means another user's notification is reported as not
            // found instead of being changed.
            var notification = await NotificationRepository.FindFirst(n => n.Id == id && n.UserId == user.Id);

            if (notification is null) throw new NotFoundException(nameof(Notification));

            // Despite the method's name, a notification that is already read is rejected with a
            // validation error rather than set back to unread.
            if (notification.IsRead) throw new FieldsValidationException(
                    "Cette notification est déjà lue !"
                );

            notification.IsRead = true;

            await NotificationRepository.UpdateAsync(notification);

            // The mapped result reflects the updated IsRead value.
            return notification.Map();

        }

    }

}
