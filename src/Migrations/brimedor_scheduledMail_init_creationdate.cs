/*
 * A migration whose Up, Down and BuildTargetModel are empty. Applying it changes no table and only
 * adds its id to the migrations history.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Com.Brimedor.Entities;

#nullable disable

namespace Com.Brimedor.Migrations
{
    /// <summary>
    /// By its timestamp prefix this id sorts after LH_Annotation_fix and before
    /// brimedor_user_address_to_id, which sets where it runs.
    /// </summary>
    [DbContext(typeof(BrimedorContext))]
    [Migration("20240415043635_brimedor_scheduledMail_init_creationdate")]
    public class brimedor_scheduledMail_init_creationdate : Migration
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
