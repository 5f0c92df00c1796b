using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// User account. The key is a string chosen by the code that creates the user.
    /// </summary>
    public class User : DateAction
    {
        [Key]
        public string Id { get; set; }

        public string UserName { get; set; }

        public string FirstName { get; set; }

        /// <summary>
        /// The family name (nom).
        /// </summary>
        public string LastName { get; set; }

        public string Mail { get; set; }

        /// <summary>
        /// Hash of the password (Utils.Hash); null until the user sets one.
        /// </summary>
        public string Password { get; set; }

        public string Phone { get; set; }

        public string Picture { get; set; }

        public string WalletID { get; set; }

        public string Residence { get; set; }

        public string OtherResidence { get; set; }

        public string Residence2 { get; set; }

        public string OtherResidence2 { get; set; }

        public List<string> Resources { get; set; }

        public string OtherResource { get; set; }

        public List<Format> Formats { get; set; }

        public string OtherFormat { get; set; }

        public Status Status { get; set; } = Status.On;

        public string State { get; set; }

        public string WaitingReason { get; set; }

        public string ValidationToken { get; set; }

        public string MyPortfolioLink { get; set; }

        public string Location { get; set; }

        public string ReferralCode { get; set; }

        public bool PonctualConnection { get; set; }

        public bool IsOnline { get; set; }

        public bool IsInactive { get; set; }

        public bool IsVerified { get; set; }

        public bool BoughtAlpha { get; set; }

        public bool Voted { get; set; }

        public int LoginStep { get; set; }

        public DateTime? NextActionTime { get; set; }

        public long? UserInvitationTypeId { get; set; }

        public long? LastConnectionTimestamp { get; set; }

        public List<Role> Roles { get; set; } = new();

        /// <summary>
        /// First name and family name, for mail headers.
        /// </summary>
        [NotMapped]
        public string FullName => $"{FirstName} {LastName}".Trim();

        /// <summary>
        /// Contact identity used in mails; a user may have none.
        /// </summary>
        public virtual UserInformations Informations { get; set; }

        /// <summary>
        /// Profile that names the user's publications (TerminologyPremium).
        /// </summary>
        public virtual Profil Profil { get; set; }

        /// <summary>
        /// Articles the user owns (Article.Owner).
        /// </summary>
        public ICollection<Article> Articles { get; set; }

        public ICollection<Contributor> Contributors { get; set; }

        /// <summary>
        /// Distinct users following the user's articles, from the loaded Articles and their Followers.
        /// </summary>
        [NotMapped]
        public ICollection<User> Fans => Articles?
            .Where(a => a.Followers != null)
            .SelectMany(a => a.Followers)
            .Where(f => f.User != null && f.UserId != Id)
            .Select(f => f.User)
            .Distinct()
            .ToList();

        public ICollection<Pdz> Pdzs { get; set; }

        /// <summary>
        /// Follow rows of this user (Follower.UserId).
        /// </summary>
        public ICollection<Follower> FollowerUsers { get; set; }

        public ICollection<AnnotationItem> AnnotationItems { get; set; }

        public ICollection<Annotation> Annotations { get; set; }

        public ICollection<Comment> Comments { get; set; }

        /// <summary>
        /// Notifications addressed to the user (Notification.UserId).
        /// </summary>
        public ICollection<Notification> Notifications { get; set; }

        public ICollection<PasswordResetToken> PasswordResetTokens { get; set; }

        /// <summary>
        /// Owned articles, the one-to-one informations and the optional profile.
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // OwnerId is optional: the database refuses to delete a user who still owns articles.
            modelBuilder.Entity<User>()
                .HasMany(u => u.Articles)
                .WithOne(a => a.Owner)
                .HasForeignKey(a => a.OwnerId);

            // Stored as a column array; never null, so an account always has a (maybe empty) role list.
            modelBuilder.Entity<User>()
                .Property(u => u.Roles)
                .IsRequired();

            modelBuilder.Entity<User>()
                .HasOne(u => u.Informations)
                .WithOne()
                .HasForeignKey<UserInformations>(i => i.UserId)
                .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<User>()
                .HasOne(u => u.Profil)
                .WithMany()
                .HasForeignKey("ProfilId")
                .OnDelete(DeleteBehavior.SetNull);
        }
    }
}
