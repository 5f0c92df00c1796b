/*
 * Changes only the delete rule of one link. The named constraint is dropped and then re-added on
 * the same column, so no column or data is touched.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Com.Brimedor.Entities;

#nullable disable

namespace Com.Brimedor.Migrations
{
    /// <summary>
    /// Recreates the annotation-item to annotation foreign key under the same name, cascading deletes.
    /// </summary>
    [DbContext(typeof(BrimedorContext))]
    [Migration("20240413054414_LH_Annotation_fix")]
    public class LH_Annotation_fix : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The drop has to come first because the new constraint reuses this name on the same
            // table. Adding it while the old one still exists would fail on the duplicate name.
            migrationBuilder.DropForeignKey(
                name: "FK_lh_annotation_item_lh_article_annotation_id",
                schema: "brimedor",
                table: "LH_ANNOTATION_ITEM");

            // Deleting an annotation deletes its items.
            migrationBuilder.AddForeignKey(
                name: "FK_lh_annotation_item_lh_article_annotation_id",
                schema: "brimedor",
                table: "LH_ANNOTATION_ITEM",
                column: "id_annotation",
                principalSchema: "brimedor",
                principalTable: "LH_ANNOTATION",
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
