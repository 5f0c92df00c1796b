using System.Collections.Generic;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Models.Request;

namespace Com.Brimedor.Domains.Models.Request;

/// <summary>
/// Creation adds the notification type and read flag to the fields of NotificationRequest.
/// </summary>
public class CreateNotificationRequest : NotificationRequest
{
    public NotificationType Type { get; set; }

    public bool Read { get; set; }
}

/// <summary>
/// Status is validated against the Status enum only on update.
/// </summary>
public class UpdateNotificationRequest : NotificationRequest
{
    /// <inheritdoc cref="Status" />
    [EnumValuesValidation(typeof(Status))]
    public string Status { get; set; }
}

public class NotificationRequest 
{    
    /// <summary>
    /// Id is non-nullable, so an omitted value binds as 0.
    /// </summary>
    public long Id { get; set; }

    /// <inheritdoc cref="Subject" />
    public string Subject { get; set; }

    /// <inheritdoc cref="Content" />
    public string Content { get; set; }

    /// <inheritdoc cref="Category" />
    public NotificationCategory? Category { get; set; }

    /// <inheritdoc cref="ArticleId" />
    public long? ArticleId { get; set; }

    /// <inheritdoc cref="ProjectId" />
    public long? ProjectId { get; set; }

    /// <inheritdoc cref="SenderId" />
    public string SenderId { get; set; }
    
    /// <inheritdoc cref="ReceiverId" />
    public string ReceiverId { get; set; }
}

/// <summary>
/// Each category string must match a NotificationCategory member.
/// </summary>
public class ListNotificationRequest : PaginationRequest
{
    /// <inheritdoc cref="Category" />
    [EnumValuesValidation(typeof(NotificationCategory))]
    public List<string> Category { get; set; }

    /// <summary>
    /// Nullable flags, so null means the filter is not applied, unlike false.
    /// </summary>
    public bool? OnlyProjectNotifications { get; set; }
    
    public bool? IsRead { get; set; }
}
