/*
 * Creates the LH_SOURCE_COMMENTAIRE link table in the brimedor schema, which pairs comments with
 * sources many to many. Each row holds one required comment id and one required source id. Both
 * foreign keys cascade, so deleting either end also deletes its link rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Com.Brimedor.Entities;

#nullable disable

namespace Com.Brimedor.Migrations
{
    [DbContext(typeof(BrimedorContext))]
    [Migration("20240418040809_BrimeDor_comment_sources")]
    public class BrimeDor_comment_sources : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "LH_SOURCE_COMMENTAIRE",
                schema: "brimedor",
                columns: table => new
                {
                    id_commentaire = table.Column<long>(type: "bigint", nullable: false),
                    id_source = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key makes each (comment, source) pair unique, so inserting the
                    // same pair twice fails. Because id_commentaire leads the key, lookups by
                    // comment can use it.
                    table.PrimaryKey("PK_LH_SOURCE_COMMENTAIRE", x => new { x.id_commentaire, x.id_source });
                    // Deleting a row of LH_COMMENTAIRE deletes every link row that names it.
                    table.ForeignKey(
                        name: "FK_lh_source_commentaire_lh_commentaire_id",
                        column: x => x.id_commentaire,
                        principalSchema: "brimedor",
                        principalTable: "LH_COMMENTAIRE",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a source deletes only its link rows and leaves the comments in
                    // place.
                    table.ForeignKey(
                        name: "FK_lh_source_commentaire_lh_source_id",
                        column: x => x.id_source,
                        principalSchema: "brimedor",
                        principalTable: "LH_SOURCE",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Serves queries by source alone, which the primary key cannot serve because
            // id_commentaire leads it.
            migrationBuilder.CreateIndex(
                name: "IX_LH_SOURCE_COMMENTAIRE_id_source",
                schema: "brimedor",
                table: "LH_SOURCE_COMMENTAIRE",
                column: "id_source");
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
