using System.Reflection;
using Com.Brimedor.Domains.DTOs.Assemblers;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;

namespace Com.Brimedor.Domains.Mapping
{
    /// <summary>
    /// Fills mail and notification contents from any object, and converts notifications.
    /// </summary>
    public static class NotificationMapper
    {
        /// <summary>
        /// Copies each non-null property of src into the property of the mail content with the same
        /// name (case ignored) when the value fits its type.
        /// </summary>
        public static void Map<T>(T src, MailContentDto mailContent) => CopyProperties(src, mailContent);

        /// <summary>
        /// Copies each non-null property of src into the property of the notification content with
        /// the same name (case ignored) when the value fits its type.
        /// </summary>
        public static void Map<T>(T src, NotifContentDto notifContent) => CopyProperties(src, notifContent);

        /// <summary>
        /// The notification as NotificationDto (NotificationAssembler), with its content and type.
        /// </summary>
        public static NotificationDto Map(this Notification notification)
            => notification is null ? null : notification.ToNotificationDto() with
            {
                Content = notification.Content,
                Type = notification.Type.ToString()
            };

        private static void CopyProperties(object src, object dest)
        {
            if (src is null || dest is null) return;

            var targets = dest.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0)
                .ToList();

            foreach (var property in src.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0) continue;

                var target = targets.FirstOrDefault(p => p.Name == property.Name)
                    ?? targets.FirstOrDefault(p => string.Equals(p.Name, property.Name, StringComparison.OrdinalIgnoreCase));
                if (target is null) continue;

                var value = property.GetValue(src);
                if (value is null) continue;

                if (target.PropertyType.IsInstanceOfType(value))
                    target.SetValue(dest, value);
                else if (target.PropertyType == typeof(string) && (value.GetType().IsPrimitive || value is Enum || value is DateTime || value is decimal))
                    target.SetValue(dest, value.ToString());
            }
        }
    }
}
