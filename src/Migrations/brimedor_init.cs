/*
 * Builds the starting database in one Up pass and takes it apart in Down. Up ensures the brimedor
 * schema exists and then creates the tables. Each foreign key is declared inside its table's
 * CreateTable, so every referenced table is created before any table that points at it. The
 * indexes follow, then the reference tables, their link tables and public.theme. Down drops every
 * dependent table before the tables it references, and adds one raw SQL drop for a table Up never
 * creates. The Migration attribute supplies the ID that EF Core sorts migrations by and writes to
 * its history table once Up succeeds.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using Com.Brimedor.Entities;

#nullable disable

namespace Com.Brimedor.Migrations
{
    /// <summary>
    /// Creates the schema the later migrations start from: the model's tables, with the LH_* tables
    /// as they were before those migrations (LH_COMMENTAIRE still with its distance column and no
    /// parent, no LH_SOURCE_COMMENTAIRE, a plain like index, an item-to-annotation key without
    /// cascade), plus the tables LH_init_bdd and init_data_themes fill (brimedorfunction,
    /// brimedorlicense, brimedormodule, their link tables, public.theme).
    /// </summary>
    [DbContext(typeof(BrimedorContext))]
    [Migration("20240411000000_brimedor_init")]
    public class brimedor_init : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Must run before any CreateTable, since every table except public.theme names schema
            // "brimedor" and its CREATE would fail without it. The Npgsql provider emits CREATE
            // SCHEMA IF NOT EXISTS here, so a database that already has the schema does not fail
            // this step.
            migrationBuilder.EnsureSchema(
                name: "brimedor");

            // MailTemplate is keyed by its text Name rather than a generated number, so each
            // insert must supply a non-null Name that no other template uses.
            // ScheduledMails.Templatename references this column, so MailTemplate must exist
            // before that table is created.
            migrationBuilder.CreateTable(
                name: "MailTemplate",
                schema: "brimedor",
                columns: table => new
                {
                    Name = table.Column<string>(type: "text", nullable: false),
                    Content = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Text keys compare exactly under PostgreSQL's default deterministic
                    // collations, so two names differing only in letter case are two separate
                    // templates, not a duplicate-key error.
                    table.PrimaryKey("PK_MailTemplate", x => x.Name);
                });

            // Profil is created ahead of Users because Users declares its ProfilId foreign key
            // inline. Its Id, like every column here with the IdentityByDefaultColumn annotation,
            // becomes GENERATED BY DEFAULT AS IDENTITY: the database fills it when an insert omits
            // it but accepts an explicit value. An explicit value does not advance the identity
            // sequence. For example, inserting Id 1 by hand and then inserting without an Id
            // generates 1 again, and the second insert fails on the primary key.
            migrationBuilder.CreateTable(
                name: "Profil",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TerminologyPremium = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Users.ProfilId points here with SET NULL, so deleting a profile clears
                    // ProfilId on its users instead of being refused or deleting them.
                    table.PrimaryKey("PK_Profil", x => x.Id);
                });

            // Proposal has a text Id with no generation, so the caller supplies it. CreatedAt is
            // required while UpdatedAt and DeletedAt start null, the same trio used by most tables
            // below. A timestamp without time zone stores only the clock reading and no offset, so
            // stored values mean whatever zone the writing code uses.
            migrationBuilder.CreateTable(
                name: "Proposal",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<string>(type: "text", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // Articles.ProposalId references this key with the default NO ACTION, so a
                    // proposal still named by any article cannot be deleted, and its Id cannot be
                    // changed.
                    table.PrimaryKey("PK_Proposal", x => x.Id);
                });

            // Resources has no foreign key in either direction, so Down can drop it at any point.
            // The Resources columns of Users and Articles are text arrays stored in those rows and
            // do not reference this table.
            migrationBuilder.CreateTable(
                name: "Resources",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Value = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Resources", x => x.Id);
                });

            // NbrArticle is a plain nullable integer. The database does not derive it from the
            // ArticleTag rows, so it holds only what the application writes.
            migrationBuilder.CreateTable(
                name: "Tag",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true),
                    NbrArticle = table.Column<int>(type: "integer", nullable: true),
                    CreatedBy = table.Column<string>(type: "text", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // ArticleTag references this key with CASCADE, so deleting a tag also removes
                    // its article links and leaves the articles in place.
                    table.PrimaryKey("PK_Tag", x => x.Id);
                });

            // Themes lives in brimedor with a generated bigint key, while public.theme near the
            // end of Up is a separate table with a uuid key. Articles.ThemeId points at this
            // table, not at public.theme.
            migrationBuilder.CreateTable(
                name: "Themes",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Code = table.Column<string>(type: "text", nullable: true),
                    Label = table.Column<string>(type: "text", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // Articles.ThemeId uses NO ACTION against this key, so a theme still assigned
                    // to an article cannot be deleted until the article's ThemeId is cleared or
                    // changed.
                    table.PrimaryKey("PK_Themes", x => x.Id);
                });

            // Transaction holds only its generated key. Notifications.TransactionId points here
            // with SET NULL, so deleting a transaction leaves its notifications with a null
            // TransactionId.
            migrationBuilder.CreateTable(
                name: "Transaction",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Transaction", x => x.Id);
                });

            // TypeSignalement also has only a generated key. Signalements.TypeSignalementId points
            // here with SET NULL, so a deleted type leaves its reports with no type rather than
            // removing them.
            migrationBuilder.CreateTable(
                name: "TypeSignalement",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TypeSignalement", x => x.Id);
                });

            // StartDate, EndDate and Duration are all required, but no constraint links them, so
            // the database accepts a Duration that disagrees with the two dates. VotingResult is a
            // nullable boolean and so has three states: null, true or false.
            migrationBuilder.CreateTable(
                name: "VotingSession",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    StartDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    EndDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Duration = table.Column<int>(type: "integer", nullable: false),
                    IsValid = table.Column<bool>(type: "boolean", nullable: false),
                    VotingResult = table.Column<bool>(type: "boolean", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // Articles.IdSession points here with NO ACTION, so a session still referenced
                    // by an article cannot be deleted.
                    table.PrimaryKey("PK_VotingSession", x => x.Id);
                });

            // Users is keyed by a caller-supplied text Id. Roles is a non-null integer array, so
            // every insert must give an array, though an empty one ('{}') is accepted. Formats is
            // a nullable integer array. Resources is a text array that Npgsql maps from
            // List<string>. Status, LoginStep and the six flags are required, so each insert needs
            // a value for them.
            migrationBuilder.CreateTable(
                name: "Users",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<string>(type: "text", nullable: false),
                    UserName = table.Column<string>(type: "text", nullable: true),
                    FirstName = table.Column<string>(type: "text", nullable: true),
                    LastName = table.Column<string>(type: "text", nullable: true),
                    Mail = table.Column<string>(type: "text", nullable: true),
                    Password = table.Column<string>(type: "text", nullable: true),
                    Phone = table.Column<string>(type: "text", nullable: true),
                    Picture = table.Column<string>(type: "text", nullable: true),
                    WalletID = table.Column<string>(type: "text", nullable: true),
                    Residence = table.Column<string>(type: "text", nullable: true),
                    OtherResidence = table.Column<string>(type: "text", nullable: true),
                    Residence2 = table.Column<string>(type: "text", nullable: true),
                    OtherResidence2 = table.Column<string>(type: "text", nullable: true),
                    Resources = table.Column<List<string>>(type: "text[]", nullable: true),
                    OtherResource = table.Column<string>(type: "text", nullable: true),
                    Formats = table.Column<int[]>(type: "integer[]", nullable: true),
                    OtherFormat = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    State = table.Column<string>(type: "text", nullable: true),
                    WaitingReason = table.Column<string>(type: "text", nullable: true),
                    ValidationToken = table.Column<string>(type: "text", nullable: true),
                    MyPortfolioLink = table.Column<string>(type: "text", nullable: true),
                    Location = table.Column<string>(type: "text", nullable: true),
                    ReferralCode = table.Column<string>(type: "text", nullable: true),
                    PonctualConnection = table.Column<bool>(type: "boolean", nullable: false),
                    IsOnline = table.Column<bool>(type: "boolean", nullable: false),
                    IsInactive = table.Column<bool>(type: "boolean", nullable: false),
                    IsVerified = table.Column<bool>(type: "boolean", nullable: false),
                    BoughtAlpha = table.Column<bool>(type: "boolean", nullable: false),
                    Voted = table.Column<bool>(type: "boolean", nullable: false),
                    LoginStep = table.Column<int>(type: "integer", nullable: false),
                    NextActionTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    UserInvitationTypeId = table.Column<long>(type: "bigint", nullable: true),
                    LastConnectionTimestamp = table.Column<long>(type: "bigint", nullable: true),
                    Roles = table.Column<int[]>(type: "integer[]", nullable: false),
                    ProfilId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // Many tables point at Users.Id. Pdz, ScheduledMails and UserInformations
                    // cascade, so their rows go with the user. The other user keys
                    // (Articles.OwnerId, PasswordResetTokens, Contributors, Followers,
                    // LH_ANNOTATION, LH_ANNOTATION_ITEM, LH_COMMENTAIRE, LH_SOURCE,
                    // LikeAnnotationItems, LH_LIKE_COMMENTAIRE and both Notifications keys) use NO
                    // ACTION. So a user delete is refused while any of those rows still names the
                    // user.
                    table.PrimaryKey("PK_Users", x => x.Id);
                    // ProfilId is nullable, which SET NULL needs. IX_Users_ProfilId below lets a
                    // profile delete find the users to clear without scanning Users.
                    table.ForeignKey(
                        name: "FK_Users_Profil_ProfilId",
                        column: x => x.ProfilId,
                        principalSchema: "brimedor",
                        principalTable: "Profil",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // Articles comes after Proposal, Themes, Users and VotingSession because it declares
            // keys to all four. FundingAmount and FundingCollected are PostgreSQL real, a
            // four-byte float with about seven significant digits. For example, 16,777,217 is
            // stored as 16,777,216, and amounts with cents lose precision well below that. The
            // Title/CoverImage/Description columns have Draft counterparts stored side by side.
            migrationBuilder.CreateTable(
                name: "Articles",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    CoverImage = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    TitleDraft = table.Column<string>(type: "text", nullable: true),
                    CoverImageDraft = table.Column<string>(type: "text", nullable: true),
                    DescriptionDraft = table.Column<string>(type: "text", nullable: true),
                    FundingAmount = table.Column<float>(type: "real", nullable: false),
                    FundingCollected = table.Column<float>(type: "real", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    OwnerId = table.Column<string>(type: "text", nullable: true),
                    ProposalId = table.Column<string>(type: "text", nullable: true),
                    DescriptionProposition = table.Column<string>(type: "text", nullable: true),
                    TokenId = table.Column<long>(type: "bigint", nullable: true),
                    TokenUri = table.Column<string>(type: "text", nullable: true),
                    StartDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ThemeId = table.Column<long>(type: "bigint", nullable: true),
                    Regime = table.Column<int>(type: "integer", nullable: true),
                    IsFundingRequest = table.Column<bool>(type: "boolean", nullable: false),
                    RemindVotingSent = table.Column<bool>(type: "boolean", nullable: false),
                    Formats = table.Column<int[]>(type: "integer[]", nullable: true),
                    OtherFormat = table.Column<string>(type: "text", nullable: true),
                    Resources = table.Column<List<string>>(type: "text[]", nullable: true),
                    OtherResource = table.Column<string>(type: "text", nullable: true),
                    VideoUrl = table.Column<string>(type: "text", nullable: true),
                    AudioUrl = table.Column<string>(type: "text", nullable: true),
                    Category = table.Column<int>(type: "integer", nullable: false),
                    LastModifiedBy = table.Column<string>(type: "text", nullable: true),
                    IsReject = table.Column<bool>(type: "boolean", nullable: false),
                    IsReadyForVoting = table.Column<bool>(type: "boolean", nullable: false),
                    IdSession = table.Column<long>(type: "bigint", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // More tables depend on this key than on any other. ArticleTag, Contributors,
                    // Followers, LH_ANNOTATION, Supporters, Votes, LH_COMMENTAIRE and Signalements
                    // cascade from it, while LH_SOURCE.IdArticle and Notifications.ArticleId are
                    // set to null. One article delete performs all of these within the same
                    // statement.
                    table.PrimaryKey("PK_Articles", x => x.Id);
                    // ProposalId is a nullable text key matching Proposal's text Id. A null
                    // ProposalId is allowed, and a non-null one must match an existing proposal.
                    table.ForeignKey(
                        name: "FK_Articles_Proposal_ProposalId",
                        column: x => x.ProposalId,
                        principalSchema: "brimedor",
                        principalTable: "Proposal",
                        principalColumn: "Id");
                    // With NO ACTION, deleting a theme referenced here is refused. ThemeId may be
                    // null, which carries no theme.
                    table.ForeignKey(
                        name: "FK_Articles_Themes_ThemeId",
                        column: x => x.ThemeId,
                        principalSchema: "brimedor",
                        principalTable: "Themes",
                        principalColumn: "Id");
                    // OwnerId uses NO ACTION, so the owner of any article cannot be deleted while
                    // that article exists.
                    table.ForeignKey(
                        name: "FK_Articles_Users_OwnerId",
                        column: x => x.OwnerId,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id");
                    // IdSession is nullable, and NO ACTION keeps a voting session from being
                    // deleted while an article still points at it.
                    table.ForeignKey(
                        name: "FK_Articles_VotingSession_IdSession",
                        column: x => x.IdSession,
                        principalSchema: "brimedor",
                        principalTable: "VotingSession",
                        principalColumn: "Id");
                });

            // CreatedTime is a timestamp while ExpiredTime is a double precision number. The
            // database does not relate the two, so deciding whether a token has expired is left to
            // the code that reads them.
            migrationBuilder.CreateTable(
                name: "PasswordResetTokens",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Token = table.Column<string>(type: "text", nullable: true),
                    UserId = table.Column<string>(type: "text", nullable: true),
                    CreatedTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ExpiredTime = table.Column<double>(type: "double precision", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PasswordResetTokens", x => x.Id);
                    // UserId is nullable with NO ACTION, so any reset token still tied to a user
                    // blocks that user's deletion until the token rows are removed or cleared.
                    table.ForeignKey(
                        name: "FK_PasswordResetTokens_Users_UserId",
                        column: x => x.UserId,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id");
                });

            // Pdz.UserId is non-null, so every row must name an existing user, and IX_Pdz_UserId
            // indexes it for lookups by user.
            migrationBuilder.CreateTable(
                name: "Pdz",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Pdz", x => x.Id);
                    // CASCADE means deleting the user deletes all of that user's Pdz rows in the
                    // same statement.
                    table.ForeignKey(
                        name: "FK_Pdz_Users_UserId",
                        column: x => x.UserId,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // EmailReceivers is the only required text column. ScheduledSendDate, CreationDate and
            // SendingDate are required timestamps, and NumberOfAttempts, Status, Read and Sent are
            // required too, so each insert must supply all of them. ReprogrammingCronp is plain
            // text that the database does not validate.
            migrationBuilder.CreateTable(
                name: "ScheduledMails",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Subject = table.Column<string>(type: "text", nullable: true),
                    Content = table.Column<string>(type: "text", nullable: true),
                    Attachment = table.Column<string>(type: "text", nullable: true),
                    NameSender = table.Column<string>(type: "text", nullable: true),
                    EmailSender = table.Column<string>(type: "text", nullable: true),
                    EmailReceivers = table.Column<string>(type: "text", nullable: false),
                    ScheduledSendDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    Log = table.Column<string>(type: "text", nullable: true),
                    NumberOfAttempts = table.Column<int>(type: "integer", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UserId = table.Column<string>(type: "text", nullable: true),
                    SubmitterId = table.Column<string>(type: "text", nullable: true),
                    Templatename = table.Column<string>(type: "text", nullable: true),
                    SendingDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ReprogrammingCronp = table.Column<string>(type: "text", nullable: true),
                    Read = table.Column<bool>(type: "boolean", nullable: false),
                    Sent = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ScheduledMails", x => x.Id);
                    // Templatename is a nullable text key into MailTemplate.Name. A null means no
                    // template, and any other value must match an existing template name. Under
                    // the default NO ACTION for delete and update, a template that mails still
                    // reference can be neither deleted nor renamed.
                    table.ForeignKey(
                        name: "FK_ScheduledMails_MailTemplate_Templatename",
                        column: x => x.Templatename,
                        principalSchema: "brimedor",
                        principalTable: "MailTemplate",
                        principalColumn: "Name");
                    // CASCADE removes a user's scheduled mails with the user. UserId is nullable,
                    // so mails with no user are unaffected by any user delete.
                    table.ForeignKey(
                        name: "FK_ScheduledMails_Users_UserId",
                        column: x => x.UserId,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // UserId is both the primary key and the foreign key, so each user has at most one
            // UserInformations row. A second insert for the same user fails on
            // PK_UserInformations.
            migrationBuilder.CreateTable(
                name: "UserInformations",
                schema: "brimedor",
                columns: table => new
                {
                    UserId = table.Column<string>(type: "text", nullable: false),
                    FirstName = table.Column<string>(type: "text", nullable: true),
                    LastName = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserInformations", x => x.UserId);
                    // CASCADE deletes the one information row together with its user, so no row
                    // outlives the user it describes.
                    table.ForeignKey(
                        name: "FK_UserInformations_Users_UserId",
                        column: x => x.UserId,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ArticleTag links articles and tags many-to-many and records CreatedBy as plain text
            // with no foreign key.
            migrationBuilder.CreateTable(
                name: "ArticleTag",
                schema: "brimedor",
                columns: table => new
                {
                    ArticleId = table.Column<long>(type: "bigint", nullable: false),
                    TagId = table.Column<long>(type: "bigint", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // The composite key rejects a repeated pair, so inserting (ArticleId 5, TagId
                    // 3) twice fails on the second insert. Its index leads with ArticleId, which
                    // serves lookups by article. That is why IX_ArticleTag_TagId is added
                    // separately for lookups by tag.
                    table.PrimaryKey("PK_ArticleTag", x => new { x.ArticleId, x.TagId });
                    // Deleting an article removes its tag links but leaves the Tag rows.
                    table.ForeignKey(
                        name: "FK_ArticleTag_Articles_ArticleId",
                        column: x => x.ArticleId,
                        principalSchema: "brimedor",
                        principalTable: "Articles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a tag removes its links, and the tagged articles stay.
                    table.ForeignKey(
                        name: "FK_ArticleTag_Tag_TagId",
                        column: x => x.TagId,
                        principalSchema: "brimedor",
                        principalTable: "Tag",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ArticleId is required but UserId is nullable, so a contributor row can exist without
            // matching any user. Links is a text array mapped from string[].
            // LH_SOURCE.ContributorId references this table with SET NULL.
            migrationBuilder.CreateTable(
                name: "Contributors",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<string>(type: "text", nullable: true),
                    ArticleId = table.Column<long>(type: "bigint", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    Resource = table.Column<string>(type: "text", nullable: true),
                    Fullname = table.Column<string>(type: "text", nullable: true),
                    Email = table.Column<string>(type: "text", nullable: true),
                    Links = table.Column<string[]>(type: "text[]", nullable: true),
                    Serie = table.Column<string>(type: "text", nullable: true),
                    Surname = table.Column<string>(type: "text", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Contributors", x => x.Id);
                    // CASCADE deletes an article's contributors with it. Through LH_SOURCE's SET
                    // NULL key, the sources of those contributors then lose their ContributorId
                    // instead of being deleted.
                    table.ForeignKey(
                        name: "FK_Contributors_Articles_ArticleId",
                        column: x => x.ArticleId,
                        principalSchema: "brimedor",
                        principalTable: "Articles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // NO ACTION on UserId means a user still named by a contributor row cannot be
                    // deleted.
                    table.ForeignKey(
                        name: "FK_Contributors_Users_UserId",
                        column: x => x.UserId,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id");
                });

            // Only ArticleId and UserId carry foreign keys. FollowerId and CreatedBy are plain
            // text that the database does not check against Users.
            migrationBuilder.CreateTable(
                name: "Followers",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ArticleId = table.Column<long>(type: "bigint", nullable: false),
                    UserId = table.Column<string>(type: "text", nullable: true),
                    FollowerId = table.Column<string>(type: "text", nullable: true),
                    CreatedBy = table.Column<string>(type: "text", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Followers", x => x.Id);
                    // Deleting an article deletes its follower rows.
                    table.ForeignKey(
                        name: "FK_Followers_Articles_ArticleId",
                        column: x => x.ArticleId,
                        principalSchema: "brimedor",
                        principalTable: "Articles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // A user referenced through Followers.UserId blocks that user's deletion under
                    // NO ACTION.
                    table.ForeignKey(
                        name: "FK_Followers_Users_UserId",
                        column: x => x.UserId,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id");
                });

            // The LH_* tables name their key column lowercase "id" while the others use "Id". EF
            // quotes identifiers, so raw SQL must quote and match that case exactly. The four Card
            // edge columns are nullable doubles, while CardPosition is a required integer.
            migrationBuilder.CreateTable(
                name: "LH_ANNOTATION",
                schema: "brimedor",
                columns: table => new
                {
                    id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AnnotationId = table.Column<string>(type: "text", nullable: true),
                    AnnotationText = table.Column<string>(type: "text", nullable: true),
                    ArticleId = table.Column<long>(type: "bigint", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true),
                    Slug = table.Column<string>(type: "text", nullable: true),
                    IsHighlighted = table.Column<bool>(type: "boolean", nullable: false),
                    CardObject = table.Column<string>(type: "text", nullable: true),
                    CardCharm = table.Column<string>(type: "text", nullable: true),
                    CardType = table.Column<string>(type: "text", nullable: true),
                    CardPosition = table.Column<int>(type: "integer", nullable: false),
                    CardTop = table.Column<double>(type: "double precision", nullable: true),
                    CardRight = table.Column<double>(type: "double precision", nullable: true),
                    CardBottom = table.Column<double>(type: "double precision", nullable: true),
                    CardLeft = table.Column<double>(type: "double precision", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // LH_ANNOTATION_ITEM.id_annotation points at this key with NO ACTION, so an
                    // annotation that still has items cannot be deleted.
                    table.PrimaryKey("PK_LH_ANNOTATION", x => x.id);
                    // The cascade from Articles reaches annotations, but because items use NO
                    // ACTION against annotations, deleting an article whose annotation still has
                    // items fails and the whole delete is undone. The items must be removed first.
                    table.ForeignKey(
                        name: "FK_LH_ANNOTATION_Articles_ArticleId",
                        column: x => x.ArticleId,
                        principalSchema: "brimedor",
                        principalTable: "Articles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // CreatedBy is a foreign key to Users here, so an annotation's author cannot
                    // be deleted while the annotation exists.
                    table.ForeignKey(
                        name: "FK_LH_ANNOTATION_Users_CreatedBy",
                        column: x => x.CreatedBy,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id");
                });

            // Amount is an integer and PaymentMethode and PaymentStatus are required integers.
            // CreatedBy has no foreign key, so supporter rows do not hold back a user delete.
            migrationBuilder.CreateTable(
                name: "Supporters",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ArticleId = table.Column<long>(type: "bigint", nullable: false),
                    Amount = table.Column<int>(type: "integer", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true),
                    PaymentId = table.Column<string>(type: "text", nullable: true),
                    PaymentType = table.Column<string>(type: "text", nullable: true),
                    PaymentCurrency = table.Column<string>(type: "text", nullable: true),
                    PaymentMethode = table.Column<int>(type: "integer", nullable: false),
                    PaymentStatus = table.Column<int>(type: "integer", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Supporters", x => x.Id);
                    // CASCADE deletes an article's supporter rows along with the article.
                    table.ForeignKey(
                        name: "FK_Supporters_Articles_ArticleId",
                        column: x => x.ArticleId,
                        principalSchema: "brimedor",
                        principalTable: "Articles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // CausesId is the only foreign key, pointing at Articles. UserId and CreatedBy are
            // plain text, so votes neither block nor follow a user delete. NbVote and
            // NbApprovedVote are stored per row and not computed by the database.
            migrationBuilder.CreateTable(
                name: "Votes",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CausesId = table.Column<long>(type: "bigint", nullable: false),
                    Aproved = table.Column<bool>(type: "boolean", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    UserId = table.Column<string>(type: "text", nullable: true),
                    CreatedBy = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<bool>(type: "boolean", nullable: false),
                    NbVote = table.Column<int>(type: "integer", nullable: false),
                    NbApprovedVote = table.Column<int>(type: "integer", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Votes", x => x.Id);
                    // Deleting an article deletes every vote whose CausesId names it.
                    table.ForeignKey(
                        name: "FK_Votes_Articles_CausesId",
                        column: x => x.CausesId,
                        principalSchema: "brimedor",
                        principalTable: "Articles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Items are created after LH_ANNOTATION and Users, which they reference, and before
            // LH_COMMENTAIRE, LH_SOURCE, LikeAnnotationItems and Signalements, which reference
            // them. id_annotation is required, so each item belongs to exactly one annotation.
            migrationBuilder.CreateTable(
                name: "LH_ANNOTATION_ITEM",
                schema: "brimedor",
                columns: table => new
                {
                    id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    id_annotation = table.Column<long>(type: "bigint", nullable: false),
                    UserId = table.Column<string>(type: "text", nullable: true),
                    Content = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Commentary = table.Column<string>(type: "text", nullable: true),
                    Url = table.Column<string>(type: "text", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LH_ANNOTATION_ITEM", x => x.id);
                    // UserId is nullable with NO ACTION, so a user who still has items cannot be
                    // deleted.
                    table.ForeignKey(
                        name: "FK_LH_ANNOTATION_ITEM_Users_UserId",
                        column: x => x.UserId,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id");
                    // This constraint is named explicitly instead of following the
                    // FK_<table>_<principal>_<column> pattern used by the other keys. Any later
                    // step that drops or alters it must use this exact name. It has no delete
                    // action, so items must be removed before their annotation.
                    table.ForeignKey(
                        name: "FK_lh_annotation_item_lh_article_annotation_id",
                        column: x => x.id_annotation,
                        principalSchema: "brimedor",
                        principalTable: "LH_ANNOTATION",
                        principalColumn: "id");
                });

            // AnnotationItemId is nullable, so a comment can attach either to an article alone or
            // also to one annotation item. The nullable distance column and the absence of a
            // parent key reflect this starting state.
            migrationBuilder.CreateTable(
                name: "LH_COMMENTAIRE",
                schema: "brimedor",
                columns: table => new
                {
                    id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Content = table.Column<string>(type: "text", nullable: true),
                    UserId = table.Column<string>(type: "text", nullable: true),
                    ArticleId = table.Column<long>(type: "bigint", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    distance = table.Column<int>(type: "integer", nullable: true),
                    AnnotationItemId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LH_COMMENTAIRE", x => x.id);
                    // Deleting an article deletes its comments, and through the cascade on
                    // LH_LIKE_COMMENTAIRE their likes too. Signalements and Notifications that
                    // name these comments have CommentId set to null.
                    table.ForeignKey(
                        name: "FK_LH_COMMENTAIRE_Articles_ArticleId",
                        column: x => x.ArticleId,
                        principalSchema: "brimedor",
                        principalTable: "Articles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // NO ACTION means an annotation item that still has comments cannot be
                    // deleted.
                    table.ForeignKey(
                        name: "FK_LH_COMMENTAIRE_LH_ANNOTATION_ITEM_AnnotationItemId",
                        column: x => x.AnnotationItemId,
                        principalSchema: "brimedor",
                        principalTable: "LH_ANNOTATION_ITEM",
                        principalColumn: "id");
                    // A comment's author cannot be deleted while the comment exists, because
                    // UserId here uses NO ACTION.
                    table.ForeignKey(
                        name: "FK_LH_COMMENTAIRE_Users_UserId",
                        column: x => x.UserId,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id");
                });

            // Size is a required bigint and IsOnline a required flag. Url gets a unique index
            // further down. Its three optional links, to article, contributor and annotation item,
            // all use SET NULL, so a source row outlives each of them. Notifications.DocumentId
            // references this table.
            migrationBuilder.CreateTable(
                name: "LH_SOURCE",
                schema: "brimedor",
                columns: table => new
                {
                    id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Reference = table.Column<string>(type: "text", nullable: true),
                    Source = table.Column<string>(type: "text", nullable: true),
                    Type = table.Column<string>(type: "text", nullable: true),
                    Url = table.Column<string>(type: "text", nullable: true),
                    Path = table.Column<string>(type: "text", nullable: true),
                    OldPath = table.Column<string>(type: "text", nullable: true),
                    Extension = table.Column<string>(type: "text", nullable: true),
                    MimeType = table.Column<string>(type: "text", nullable: true),
                    Domain = table.Column<string>(type: "text", nullable: true),
                    Thumbnail = table.Column<string>(type: "text", nullable: true),
                    Size = table.Column<long>(type: "bigint", nullable: false),
                    IsOnline = table.Column<bool>(type: "boolean", nullable: false),
                    IdArticle = table.Column<long>(type: "bigint", nullable: true),
                    CreatedBy = table.Column<string>(type: "text", nullable: true),
                    LastModifiedBy = table.Column<string>(type: "text", nullable: true),
                    AnnotationItemId = table.Column<long>(type: "bigint", nullable: true),
                    ContributorId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // Notifications.DocumentId points at this key with SET NULL, so deleting a
                    // source keeps its notifications and clears their DocumentId.
                    table.PrimaryKey("PK_LH_SOURCE", x => x.id);
                    // Deleting an article leaves its sources in place with IdArticle cleared,
                    // unlike most article children, which cascade.
                    table.ForeignKey(
                        name: "FK_LH_SOURCE_Articles_IdArticle",
                        column: x => x.IdArticle,
                        principalSchema: "brimedor",
                        principalTable: "Articles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // A deleted contributor leaves its sources behind with ContributorId set to
                    // null.
                    table.ForeignKey(
                        name: "FK_LH_SOURCE_Contributors_ContributorId",
                        column: x => x.ContributorId,
                        principalSchema: "brimedor",
                        principalTable: "Contributors",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // A deleted annotation item leaves its sources behind with AnnotationItemId
                    // set to null.
                    table.ForeignKey(
                        name: "FK_LH_SOURCE_LH_ANNOTATION_ITEM_AnnotationItemId",
                        column: x => x.AnnotationItemId,
                        principalSchema: "brimedor",
                        principalTable: "LH_ANNOTATION_ITEM",
                        principalColumn: "id",
                        onDelete: ReferentialAction.SetNull);
                    // CreatedBy uses NO ACTION against Users, while LastModifiedBy is plain text
                    // with no key, so only the creator is protected from deletion.
                    table.ForeignKey(
                        name: "FK_LH_SOURCE_Users_CreatedBy",
                        column: x => x.CreatedBy,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id");
                });

            // Only Id is unique here, so a second row for the same user and item is accepted.
            // Counting likes per item therefore counts rows, including any with IsDeleted set.
            migrationBuilder.CreateTable(
                name: "LikeAnnotationItems",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AnnotationItemId = table.Column<long>(type: "bigint", nullable: false),
                    UserId = table.Column<string>(type: "text", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LikeAnnotationItems", x => x.Id);
                    // Deleting an annotation item deletes all its like rows in the same statement.
                    table.ForeignKey(
                        name: "FK_LikeAnnotationItems_LH_ANNOTATION_ITEM_AnnotationItemId",
                        column: x => x.AnnotationItemId,
                        principalSchema: "brimedor",
                        principalTable: "LH_ANNOTATION_ITEM",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                    // A user with like rows cannot be deleted while those rows exist, because
                    // UserId here uses NO ACTION.
                    table.ForeignKey(
                        name: "FK_LikeAnnotationItems_Users_UserId",
                        column: x => x.UserId,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id");
                });

            // AddMyLike and AddMyDisLike are separate required booleans, so the database accepts
            // both true, or both false, on one row. Nothing limits a user to one row per comment.
            migrationBuilder.CreateTable(
                name: "LH_LIKE_COMMENTAIRE",
                schema: "brimedor",
                columns: table => new
                {
                    id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    idcommentaire = table.Column<long>(type: "bigint", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true),
                    AddMyLike = table.Column<bool>(type: "boolean", nullable: false),
                    AddMyDisLike = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LH_LIKE_COMMENTAIRE", x => x.id);
                    // Deleting a comment, including by the article cascade, deletes its like rows.
                    table.ForeignKey(
                        name: "FK_LH_LIKE_COMMENTAIRE_LH_COMMENTAIRE_idcommentaire",
                        column: x => x.idcommentaire,
                        principalSchema: "brimedor",
                        principalTable: "LH_COMMENTAIRE",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                    // CreatedBy is a foreign key to Users with NO ACTION, so a user who has liked
                    // comments cannot be deleted while those rows remain.
                    table.ForeignKey(
                        name: "FK_LH_LIKE_COMMENTAIRE_Users_CreatedBy",
                        column: x => x.CreatedBy,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id");
                });

            // ArticleId is required, while CommentId, AnnotationId, ParentId and TypeSignalementId
            // are optional. AnnotationId points at LH_ANNOTATION_ITEM, not LH_ANNOTATION, as the
            // key below shows. Signaleur, CreatedBy and LastModifiedBy are plain text with no key.
            migrationBuilder.CreateTable(
                name: "Signalements",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ArticleId = table.Column<long>(type: "bigint", nullable: false),
                    CommentId = table.Column<long>(type: "bigint", nullable: true),
                    AnnotationId = table.Column<long>(type: "bigint", nullable: true),
                    ParentId = table.Column<long>(type: "bigint", nullable: true),
                    Signaleur = table.Column<string>(type: "text", nullable: true),
                    Motif = table.Column<string>(type: "text", nullable: true),
                    Contenu = table.Column<string>(type: "text", nullable: true),
                    RaisonSignalement = table.Column<int>(type: "integer", nullable: false),
                    AutreRaison = table.Column<string>(type: "text", nullable: true),
                    State = table.Column<int>(type: "integer", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true),
                    LastModifiedBy = table.Column<string>(type: "text", nullable: true),
                    TypeSignalementId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Signalements", x => x.Id);
                    // Deleting an article deletes its reports. Its comments also cascade, so the
                    // reports go whether the database reaches them through the article or the
                    // comment.
                    table.ForeignKey(
                        name: "FK_Signalements_Articles_ArticleId",
                        column: x => x.ArticleId,
                        principalSchema: "brimedor",
                        principalTable: "Articles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting an annotation item keeps its reports with AnnotationId cleared.
                    table.ForeignKey(
                        name: "FK_Signalements_LH_ANNOTATION_ITEM_AnnotationId",
                        column: x => x.AnnotationId,
                        principalSchema: "brimedor",
                        principalTable: "LH_ANNOTATION_ITEM",
                        principalColumn: "id",
                        onDelete: ReferentialAction.SetNull);
                    // Deleting a comment keeps its reports with CommentId cleared.
                    table.ForeignKey(
                        name: "FK_Signalements_LH_COMMENTAIRE_CommentId",
                        column: x => x.CommentId,
                        principalSchema: "brimedor",
                        principalTable: "LH_COMMENTAIRE",
                        principalColumn: "id",
                        onDelete: ReferentialAction.SetNull);
                    // The self-reference is valid inside this CreateTable because the key points
                    // at the table being defined. Deleting a parent report clears ParentId on its
                    // children, so they remain as reports with no parent.
                    table.ForeignKey(
                        name: "FK_Signalements_Signalements_ParentId",
                        column: x => x.ParentId,
                        principalSchema: "brimedor",
                        principalTable: "Signalements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // Deleting a report type keeps the reports with TypeSignalementId cleared.
                    table.ForeignKey(
                        name: "FK_Signalements_TypeSignalement_TypeSignalementId",
                        column: x => x.TypeSignalementId,
                        principalSchema: "brimedor",
                        principalTable: "TypeSignalement",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // Notifications is created last among the main tables because it references Articles,
            // LH_COMMENTAIRE, LH_SOURCE, Transaction and Users. All its link columns are nullable,
            // and Type, IsRead and IsDeleted are required.
            migrationBuilder.CreateTable(
                name: "Notifications",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Code = table.Column<string>(type: "text", nullable: true),
                    Label = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Content = table.Column<string>(type: "text", nullable: true),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    IsRead = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    UserId = table.Column<string>(type: "text", nullable: true),
                    SubscribedUserId = table.Column<string>(type: "text", nullable: true),
                    ArticleId = table.Column<long>(type: "bigint", nullable: true),
                    CommentId = table.Column<long>(type: "bigint", nullable: true),
                    DocumentId = table.Column<long>(type: "bigint", nullable: true),
                    TransactionId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Notifications", x => x.Id);
                    // A deleted article leaves its notifications with ArticleId set to null.
                    table.ForeignKey(
                        name: "FK_Notifications_Articles_ArticleId",
                        column: x => x.ArticleId,
                        principalSchema: "brimedor",
                        principalTable: "Articles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // A deleted comment leaves its notifications with CommentId set to null.
                    table.ForeignKey(
                        name: "FK_Notifications_LH_COMMENTAIRE_CommentId",
                        column: x => x.CommentId,
                        principalSchema: "brimedor",
                        principalTable: "LH_COMMENTAIRE",
                        principalColumn: "id",
                        onDelete: ReferentialAction.SetNull);
                    // DocumentId points at LH_SOURCE, and a deleted source sets it to null.
                    table.ForeignKey(
                        name: "FK_Notifications_LH_SOURCE_DocumentId",
                        column: x => x.DocumentId,
                        principalSchema: "brimedor",
                        principalTable: "LH_SOURCE",
                        principalColumn: "id",
                        onDelete: ReferentialAction.SetNull);
                    // A deleted transaction sets TransactionId to null on its notifications.
                    table.ForeignKey(
                        name: "FK_Notifications_Transaction_TransactionId",
                        column: x => x.TransactionId,
                        principalSchema: "brimedor",
                        principalTable: "Transaction",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // SubscribedUserId uses NO ACTION, so a user named there cannot be deleted
                    // until the notification is changed or removed.
                    table.ForeignKey(
                        name: "FK_Notifications_Users_SubscribedUserId",
                        column: x => x.SubscribedUserId,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id");
                    // UserId also uses NO ACTION, so a notification blocks deleting the user
                    // through either of its two user columns.
                    table.ForeignKey(
                        name: "FK_Notifications_Users_UserId",
                        column: x => x.UserId,
                        principalSchema: "brimedor",
                        principalTable: "Users",
                        principalColumn: "Id");
                });

            // PostgreSQL does not index referencing columns on its own. These non-unique indexes
            // serve joins on the referencing columns and the checks the database runs when a
            // referenced row is deleted or its key changes, which would otherwise scan the whole
            // child table.
            migrationBuilder.CreateIndex(
                name: "IX_Articles_IdSession",
                schema: "brimedor",
                table: "Articles",
                column: "IdSession");

            migrationBuilder.CreateIndex(
                name: "IX_Articles_OwnerId",
                schema: "brimedor",
                table: "Articles",
                column: "OwnerId");

            migrationBuilder.CreateIndex(
                name: "IX_Articles_ProposalId",
                schema: "brimedor",
                table: "Articles",
                column: "ProposalId");

            migrationBuilder.CreateIndex(
                name: "IX_Articles_ThemeId",
                schema: "brimedor",
                table: "Articles",
                column: "ThemeId");

            // The ArticleTag primary key leads with ArticleId, so lookups by TagId alone,
            // including the cascade check when a tag is deleted, use this index instead.
            migrationBuilder.CreateIndex(
                name: "IX_ArticleTag_TagId",
                schema: "brimedor",
                table: "ArticleTag",
                column: "TagId");

            migrationBuilder.CreateIndex(
                name: "IX_Contributors_ArticleId",
                schema: "brimedor",
                table: "Contributors",
                column: "ArticleId");

            migrationBuilder.CreateIndex(
                name: "IX_Contributors_UserId",
                schema: "brimedor",
                table: "Contributors",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_Followers_ArticleId",
                schema: "brimedor",
                table: "Followers",
                column: "ArticleId");

            migrationBuilder.CreateIndex(
                name: "IX_Followers_UserId",
                schema: "brimedor",
                table: "Followers",
                column: "UserId");

            // Used by the CASCADE from Articles to find the annotations of a deleted article.
            migrationBuilder.CreateIndex(
                name: "IX_LH_ANNOTATION_ArticleId",
                schema: "brimedor",
                table: "LH_ANNOTATION",
                column: "ArticleId");

            migrationBuilder.CreateIndex(
                name: "IX_LH_ANNOTATION_CreatedBy",
                schema: "brimedor",
                table: "LH_ANNOTATION",
                column: "CreatedBy");

            // The unique index below leads with UserId, so it does not serve lookups by annotation
            // alone. This index does, including the check that refuses deleting an annotation that
            // still has items.
            migrationBuilder.CreateIndex(
                name: "IX_LH_ANNOTATION_ITEM_id_annotation",
                schema: "brimedor",
                table: "LH_ANNOTATION_ITEM",
                column: "id_annotation");

            // Each user may hold at most one item per annotation. For example, a second item by
            // user "u1" on annotation 7 fails. PostgreSQL's default treats NULLs as distinct, so
            // any number of items with a null UserId may share one annotation.
            migrationBuilder.CreateIndex(
                name: "IX_LH_ANNOTATION_ITEM_UserId_id_annotation",
                schema: "brimedor",
                table: "LH_ANNOTATION_ITEM",
                columns: new[] { "UserId", "id_annotation" },
                unique: true);

            // Used by the NO ACTION check when an annotation item is deleted, to find comments
            // still attached to it.
            migrationBuilder.CreateIndex(
                name: "IX_LH_COMMENTAIRE_AnnotationItemId",
                schema: "brimedor",
                table: "LH_COMMENTAIRE",
                column: "AnnotationItemId");

            migrationBuilder.CreateIndex(
                name: "IX_LH_COMMENTAIRE_ArticleId",
                schema: "brimedor",
                table: "LH_COMMENTAIRE",
                column: "ArticleId");

            migrationBuilder.CreateIndex(
                name: "IX_LH_COMMENTAIRE_UserId",
                schema: "brimedor",
                table: "LH_COMMENTAIRE",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_LH_LIKE_COMMENTAIRE_CreatedBy",
                schema: "brimedor",
                table: "LH_LIKE_COMMENTAIRE",
                column: "CreatedBy");

            // Used by the CASCADE from LH_COMMENTAIRE to find the likes of a deleted comment.
            migrationBuilder.CreateIndex(
                name: "IX_LH_LIKE_COMMENTAIRE_idcommentaire",
                schema: "brimedor",
                table: "LH_LIKE_COMMENTAIRE",
                column: "idcommentaire");

            migrationBuilder.CreateIndex(
                name: "IX_LH_SOURCE_AnnotationItemId",
                schema: "brimedor",
                table: "LH_SOURCE",
                column: "AnnotationItemId");

            migrationBuilder.CreateIndex(
                name: "IX_LH_SOURCE_ContributorId",
                schema: "brimedor",
                table: "LH_SOURCE",
                column: "ContributorId");

            migrationBuilder.CreateIndex(
                name: "IX_LH_SOURCE_CreatedBy",
                schema: "brimedor",
                table: "LH_SOURCE",
                column: "CreatedBy");

            migrationBuilder.CreateIndex(
                name: "IX_LH_SOURCE_IdArticle",
                schema: "brimedor",
                table: "LH_SOURCE",
                column: "IdArticle");

            // No two sources may share a Url, and the text must match exactly to count as a
            // duplicate, so a trailing slash makes a different value. Rows with a null Url do not
            // conflict with each other.
            migrationBuilder.CreateIndex(
                name: "IX_LH_SOURCE_Url",
                schema: "brimedor",
                table: "LH_SOURCE",
                column: "Url",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_LikeAnnotationItems_AnnotationItemId",
                schema: "brimedor",
                table: "LikeAnnotationItems",
                column: "AnnotationItemId");

            migrationBuilder.CreateIndex(
                name: "IX_LikeAnnotationItems_UserId",
                schema: "brimedor",
                table: "LikeAnnotationItems",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_Notifications_ArticleId",
                schema: "brimedor",
                table: "Notifications",
                column: "ArticleId");

            migrationBuilder.CreateIndex(
                name: "IX_Notifications_CommentId",
                schema: "brimedor",
                table: "Notifications",
                column: "CommentId");

            migrationBuilder.CreateIndex(
                name: "IX_Notifications_DocumentId",
                schema: "brimedor",
                table: "Notifications",
                column: "DocumentId");

            migrationBuilder.CreateIndex(
                name: "IX_Notifications_SubscribedUserId",
                schema: "brimedor",
                table: "Notifications",
                column: "SubscribedUserId");

            migrationBuilder.CreateIndex(
                name: "IX_Notifications_TransactionId",
                schema: "brimedor",
                table: "Notifications",
                column: "TransactionId");

            migrationBuilder.CreateIndex(
                name: "IX_Notifications_UserId",
                schema: "brimedor",
                table: "Notifications",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_PasswordResetTokens_UserId",
                schema: "brimedor",
                table: "PasswordResetTokens",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_Pdz_UserId",
                schema: "brimedor",
                table: "Pdz",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_ScheduledMails_Templatename",
                schema: "brimedor",
                table: "ScheduledMails",
                column: "Templatename");

            migrationBuilder.CreateIndex(
                name: "IX_ScheduledMails_UserId",
                schema: "brimedor",
                table: "ScheduledMails",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_Signalements_AnnotationId",
                schema: "brimedor",
                table: "Signalements",
                column: "AnnotationId");

            migrationBuilder.CreateIndex(
                name: "IX_Signalements_ArticleId",
                schema: "brimedor",
                table: "Signalements",
                column: "ArticleId");

            migrationBuilder.CreateIndex(
                name: "IX_Signalements_CommentId",
                schema: "brimedor",
                table: "Signalements",
                column: "CommentId");

            // Used by the self-referencing SET NULL, which must find the child reports of a
            // deleted parent.
            migrationBuilder.CreateIndex(
                name: "IX_Signalements_ParentId",
                schema: "brimedor",
                table: "Signalements",
                column: "ParentId");

            migrationBuilder.CreateIndex(
                name: "IX_Signalements_TypeSignalementId",
                schema: "brimedor",
                table: "Signalements",
                column: "TypeSignalementId");

            migrationBuilder.CreateIndex(
                name: "IX_Supporters_ArticleId",
                schema: "brimedor",
                table: "Supporters",
                column: "ArticleId");

            // Used when a profile is deleted, to find the users whose ProfilId must be cleared.
            migrationBuilder.CreateIndex(
                name: "IX_Users_ProfilId",
                schema: "brimedor",
                table: "Users",
                column: "ProfilId");

            // Used by the CASCADE from Articles to find the votes whose CausesId names a deleted
            // article.
            migrationBuilder.CreateIndex(
                name: "IX_Votes_CausesId",
                schema: "brimedor",
                table: "Votes",
                column: "CausesId");

            // Reference data tables seeded by LH_init_bdd (unquoted names there, so lower case).
            migrationBuilder.CreateTable(
                name: "brimedorfunction",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Section = table.Column<string>(type: "text", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // The uuid key has no default value, so every insert must supply its own Id.
                    table.PrimaryKey("PK_brimedorfunction", x => x.Id);
                });

            // Price is numeric with no precision or scale, so it keeps the exact decimal given.
            // SecurityLevel and CreationDate are required.
            migrationBuilder.CreateTable(
                name: "brimedorlicense",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    SecurityLevel = table.Column<int>(type: "integer", nullable: false),
                    Price = table.Column<decimal>(type: "numeric", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    // brimedorlicensefunction points at this key with CASCADE, so deleting a
                    // licence removes its function links.
                    table.PrimaryKey("PK_brimedorlicense", x => x.Id);
                });

            // Like the function and licence tables, the module Id is a uuid with no default, so
            // every insert must supply its own Id.
            migrationBuilder.CreateTable(
                name: "brimedormodule",
                schema: "brimedor",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_brimedormodule", x => x.Id);
                });

            // A reseed deletes functions, licences and modules; their links go with them.
            migrationBuilder.CreateTable(
                name: "brimedorlicensefunction",
                schema: "brimedor",
                columns: table => new
                {
                    LicenseId = table.Column<Guid>(type: "uuid", nullable: false),
                    FunctionId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    // One row per licence and function pair, so linking the same pair twice fails.
                    // The key's index leads with LicenseId.
                    table.PrimaryKey("PK_brimedorlicensefunction", x => new { x.LicenseId, x.FunctionId });
                    // Deleting a licence deletes its links to functions.
                    table.ForeignKey(
                        name: "FK_brimedorlicensefunction_brimedorlicense_LicenseId",
                        column: x => x.LicenseId,
                        principalSchema: "brimedor",
                        principalTable: "brimedorlicense",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a function deletes its licence links.
                    table.ForeignKey(
                        name: "FK_brimedorlicensefunction_brimedorfunction_FunctionId",
                        column: x => x.FunctionId,
                        principalSchema: "brimedor",
                        principalTable: "brimedorfunction",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "brimedormodulefunction",
                schema: "brimedor",
                columns: table => new
                {
                    ModuleId = table.Column<Guid>(type: "uuid", nullable: false),
                    FunctionId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    // One row per module and function pair, so linking the same pair twice fails
                    // on this key.
                    table.PrimaryKey("PK_brimedormodulefunction", x => new { x.ModuleId, x.FunctionId });
                    // Deleting a module deletes its links to functions.
                    table.ForeignKey(
                        name: "FK_brimedormodulefunction_brimedormodule_ModuleId",
                        column: x => x.ModuleId,
                        principalSchema: "brimedor",
                        principalTable: "brimedormodule",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a function deletes its module links as well as its licence links.
                    table.ForeignKey(
                        name: "FK_brimedormodulefunction_brimedorfunction_FunctionId",
                        column: x => x.FunctionId,
                        principalSchema: "brimedor",
                        principalTable: "brimedorfunction",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Theme list seeded by init_data_themes, in the public schema.
            migrationBuilder.CreateTable(
                name: "theme",
                schema: "public",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    title = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // The uuid key id has no default, so every insert must supply one. The
                    // lowercase column names can be written unquoted in SQL. No EnsureSchema is
                    // issued for public, which a default PostgreSQL database already has.
                    table.PrimaryKey("PK_theme", x => x.id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Nothing references public.theme, so it can go first. Down removes only the table and
            // leaves the public schema.
            migrationBuilder.DropTable(
                name: "theme",
                schema: "public");

            // Both link tables must go before brimedormodule, brimedorlicense and
            // brimedorfunction, whose keys they reference.
            migrationBuilder.DropTable(
                name: "brimedormodulefunction",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "brimedorlicensefunction",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "brimedormodule",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "brimedorlicense",
                schema: "brimedor");

            // The function table goes last in this group because both link tables referenced it.
            migrationBuilder.DropTable(
                name: "brimedorfunction",
                schema: "brimedor");
            // ArticleTag goes before both Tag and Articles, which it references.
            migrationBuilder.DropTable(
                name: "ArticleTag",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "Followers",
                schema: "brimedor");

            // LH_LIKE_COMMENTAIRE goes before LH_COMMENTAIRE, which it references.
            migrationBuilder.DropTable(
                name: "LH_LIKE_COMMENTAIRE",
                schema: "brimedor");

            // Created by BrimeDor_comment_sources, whose Down leaves it.
            migrationBuilder.Sql(@"DROP TABLE IF EXISTS brimedor.""LH_SOURCE_COMMENTAIRE"";");

            // LikeAnnotationItems goes ahead of LH_ANNOTATION_ITEM, which it references. The IF
            // EXISTS drop above runs before the LH_SOURCE and LH_COMMENTAIRE drops, so a key from
            // that table to either of them cannot block those drops.
            migrationBuilder.DropTable(
                name: "LikeAnnotationItems",
                schema: "brimedor");

            // Notifications references five tables, so it must be dropped before LH_SOURCE,
            // Transaction, LH_COMMENTAIRE, Articles and Users.
            migrationBuilder.DropTable(
                name: "Notifications",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "PasswordResetTokens",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "Pdz",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "Resources",
                schema: "brimedor");

            // ScheduledMails goes before MailTemplate and Users, which it references.
            migrationBuilder.DropTable(
                name: "ScheduledMails",
                schema: "brimedor");

            // Dropping Signalements removes its self-reference with it. It must precede
            // TypeSignalement, LH_COMMENTAIRE and LH_ANNOTATION_ITEM.
            migrationBuilder.DropTable(
                name: "Signalements",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "Supporters",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "UserInformations",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "Votes",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "Tag",
                schema: "brimedor");

            // LH_SOURCE is dropped after Notifications, which referenced it, and before
            // Contributors and LH_ANNOTATION_ITEM, which it references.
            migrationBuilder.DropTable(
                name: "LH_SOURCE",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "Transaction",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "MailTemplate",
                schema: "brimedor");

            // LH_COMMENTAIRE goes only after its likes, reports and notifications are gone, and
            // before LH_ANNOTATION_ITEM.
            migrationBuilder.DropTable(
                name: "LH_COMMENTAIRE",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "TypeSignalement",
                schema: "brimedor");

            // Contributors is dropped after LH_SOURCE, which referenced it, and before Articles.
            migrationBuilder.DropTable(
                name: "Contributors",
                schema: "brimedor");

            // LH_ANNOTATION_ITEM is dropped after all four of its dependents and before
            // LH_ANNOTATION.
            migrationBuilder.DropTable(
                name: "LH_ANNOTATION_ITEM",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "LH_ANNOTATION",
                schema: "brimedor");

            // Articles is dropped once every table that referenced it is gone, and before
            // Proposal, Themes, Users and VotingSession.
            migrationBuilder.DropTable(
                name: "Articles",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "Proposal",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "Themes",
                schema: "brimedor");

            // Users goes after every table that referenced it and before Profil.
            migrationBuilder.DropTable(
                name: "Users",
                schema: "brimedor");

            migrationBuilder.DropTable(
                name: "VotingSession",
                schema: "brimedor");

            // Profil is dropped last. No DropSchema follows, so the brimedor schema remains, and a
            // later Up run simply finds it through EnsureSchema.
            migrationBuilder.DropTable(
                name: "Profil",
                schema: "brimedor");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {

        }
    }
}
