using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Com.Brimedor.Entities;

#nullable disable

namespace Com.Brimedor.Migrations
{
    /// <summary>
    /// Makes the like index unique on (idcommentaire, CreatedBy), which allows one like row per user
    /// and comment.
    /// </summary>
    [DbContext(typeof(BrimedorContext))]
    [Migration("20240422055316_brimedor_Signalement_modele")]
    public class brimedor_Signalement_modele : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_LH_LIKE_COMMENTAIRE_idcommentaire",
                schema: "brimedor",
                table: "LH_LIKE_COMMENTAIRE");

            // Creating the unique index fails if the table already holds two likes of the same
            // comment by the same user.
            migrationBuilder.CreateIndex(
                name: "IX_LH_LIKE_COMMENTAIRE_idcommentaire",
                schema: "brimedor",
                table: "LH_LIKE_COMMENTAIRE",
                columns: new[] { "idcommentaire", "CreatedBy" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {

        }
    }
}
