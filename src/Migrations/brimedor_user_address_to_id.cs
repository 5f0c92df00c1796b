/*
 * A migration whose Up, Down and BuildTargetModel are empty. Applying it changes no table and only
 * records its id as applied.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Com.Brimedor.Entities;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace Com.Brimedor.Migrations
{
    /// <summary>
    /// By its timestamp prefix this id runs after brimedor_scheduledMail_init_creationdate and
    /// before BrimeDor_comment_sources.
    /// </summary>
    [DbContext(typeof(BrimedorContext))]
    [Migration("20240417040823_brimedor_user_address_to_id")]
    public class brimedor_user_address_to_id : Migration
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
