/*
 * Registers a migration for BrimedorContext whose Up, Down and BuildTargetModel all do nothing, so
 * applying it only records its id in the migrations history.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Com.Brimedor.Entities;
using Microsoft.EntityFrameworkCore;

#nullable disable

namespace Com.Brimedor.Migrations
{
    /// <summary>
    /// Migration ids sort by their timestamp prefix, so this one runs after init_data_themes and
    /// before LH_Annotation_fix.
    /// </summary>
    [DbContext(typeof(BrimedorContext))]
    [Migration("20240412091003_LH_Article_Theme_nullable")]
    public class LH_Article_Theme_nullable : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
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
