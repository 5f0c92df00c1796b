/*
 * A migration whose Up, Down and BuildTargetModel are empty. Applying it alters nothing and only
 * records its id as applied.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Com.Brimedor.Entities;

#nullable disable

namespace Com.Brimedor.Migrations
{
    /// <summary>
    /// By its timestamp prefix this id runs after BrimeDor_comment_sources and before
    /// LH_Contributor_modele.
    /// </summary>
    [DbContext(typeof(BrimedorContext))]
    [Migration("20240418081946_brimedor_user_password")]
    public class brimedor_user_password : Migration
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
