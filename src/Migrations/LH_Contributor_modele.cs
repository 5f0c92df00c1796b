/*
 * Turns LH_COMMENTAIRE into a reply tree. It drops the distance column and adds a nullable parent
 * comment id, which is indexed and bound by a foreign key back to LH_COMMENTAIRE itself. The
 * existing comment's cascade means deleting a parent also removes replies of replies, down the
 * whole chain.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Com.Brimedor.Entities;

#nullable disable

namespace Com.Brimedor.Migrations
{
    [DbContext(typeof(BrimedorContext))]
    [Migration("20240419052701_LH_Contributor_modele")]
    public class LH_Contributor_modele : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every value stored in it.
            migrationBuilder.DropColumn(
                name: "distance",
                schema: "brimedor",
                table: "LH_COMMENTAIRE");

            // The column is nullable, so existing rows and top-level comments keep null and have
            // no parent.
            migrationBuilder.AddColumn<long>(
                name: "idcommentaire_parent",
                schema: "brimedor",
                table: "LH_COMMENTAIRE",
                type: "bigint",
                nullable: true);

            // Speeds up fetching the replies of one comment. It also helps the cascade find the
            // children when a parent is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_LH_COMMENTAIRE_idcommentaire_parent",
                schema: "brimedor",
                table: "LH_COMMENTAIRE",
                column: "idcommentaire_parent");

            // Deleting a comment deletes its replies.
            migrationBuilder.AddForeignKey(
                name: "FK_lh_commentaire_lh_commentaire_idcommentaire_parent",
                schema: "brimedor",
                table: "LH_COMMENTAIRE",
                column: "idcommentaire_parent",
                principalSchema: "brimedor",
                principalTable: "LH_COMMENTAIRE",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);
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
