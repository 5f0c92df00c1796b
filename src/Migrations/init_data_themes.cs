/*
 * Seeds five themes into public.theme with fixed ids and titles, so other rows can refer to these
 * themes by known ids. By its timestamp it runs directly after LH_init_bdd.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Com.Brimedor.Entities;

#nullable disable

namespace Com.Brimedor.Migrations
{
    /// <summary>
    /// Unlike the random ids of LH_init_bdd, the ids written here are the same on every database
    /// this migration runs on.
    /// </summary>
    [DbContext(typeof(BrimedorContext))]
    [Migration("20240411070921_init_data_themes")]
    public class init_data_themes : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // This writes to public.theme, not the brimedor schema. Running it again fails on
            // duplicate ids if the id column is a key.
            migrationBuilder.Sql(@"
                INSERT INTO public.theme (
                    id,title
                ) VALUES
                    ('588ec4e9-2977-4064-8b0a-1926ad8e6f7f','Connemara'),
                    ('1f622740-b58e-422f-9a87-efea45c3d47a','Tourbière et bois humide'),
                    ('0a3a396a-2b30-45b4-92a6-98760cf2a6b1','Myxomycota'),
                    ('0288bcdf-23a5-4d2f-adbe-dad393de5376','A propos'),
                    ('a0be2a34-cbc7-48cc-8696-8f26add84e1a','Lichtenia');
            ");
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
