/*
 * Creates the brimedor schema and seeds its reference tables: functions, licenses, the app module,
 * and the links between them. Each table is emptied before it is filled, so running the script
 * again rebuilds the rows with fresh random ids rather than adding duplicates. The order matters
 * because the two link inserts read ids from rows inserted earlier in the same script.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Com.Brimedor.Entities;

#nullable disable

namespace Com.Brimedor.Migrations
{
    [DbContext(typeof(BrimedorContext))]
    [Migration("20240411070815_LH_init_bdd")]
    public class LH_init_bdd : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Creates the schema only when it is missing, so the migration also works on a
            // database that already has it.
            migrationBuilder.EnsureSchema(
                name: "brimedor");

            // pgcrypto is enabled for gen_random_uuid, which supplies every seeded id. Each link
            // insert cross joins the functions of the Env section with the parent rows matched by
            // title or name. With the single Env function seeded here, the Premium license and the
            // Brimedor module each get one link row, and Basic gets none. If the title matched
            // several licenses, every one of them would be linked.
            migrationBuilder.Sql(@"
            CREATE EXTENSION IF NOT EXISTS ""pgcrypto"";

            -- Delete all the functions of the topic
            DELETE FROM brimedor.BrimedorFunction;

            -- Fill all the functional modules of application
            INSERT INTO brimedor.BrimedorFunction (""Id"", ""Section"", ""Name"")
                SELECT gen_random_uuid() NewId, s.*
                FROM
                (   
                    VALUES
                        ('User','User-Follow'),
                        ('Ressource','Download-Ressource'),
                        ('Env','Seed database')
                ) s(""Section"", ""Name"");

            -- don't worry about the licennse
            DELETE FROM brimedor.BrimedorLicense;

            -- License: 1) Basic 2) Premium
            INSERT INTO brimedor.BrimedorLicense (""Id"", ""Title"",""Description"",""SecurityLevel"", ""Price"",""CreationDate"")
                SELECT gen_random_uuid() NewId, s.*
                FROM
                (   
                    VALUES
                        ('Basic','Basic user',1, 10, statement_timestamp()),
                        ('Premium','Premium user', 2, 10, statement_timestamp())
                ) s(""Title"",""Description"",""SecurityLevel"", ""Price"", ""CreationDate"");

            -- Don't worry about the app module
            DELETE FROM brimedor.BrimedorModule;

            -- App Module
            INSERT INTO brimedor.BrimedorModule (""Id"", ""Name"")
                SELECT gen_random_uuid() NewId, s.*
                FROM
                (   
                    VALUES
                        ('Brimedor')
                ) s(""Name"");

            DELETE FROM brimedor.BrimedorLicenseFunction;

            -- Premium functions w
            INSERT INTO brimedor.BrimedorLicenseFunction (""LicenseId"", ""FunctionId"")
                SELECT NewId.""Id"" LicenseId, NewF.""Id"" FunctionId
                FROM
                (   
                    SELECT f.""Id""
                    FROM brimedor.BrimedorFunction f
                    WHERE ""Section"" IN ('Env')
                ) NewF, brimedor.BrimedorLicense NewId
                WHERE NewId.""Title"" = 'Premium';

            DELETE FROM brimedor.BrimedorModuleFunction;
            -- insert all functions in the module
            INSERT INTO brimedor.BrimedorModuleFunction (""ModuleId"", ""FunctionId"")
                SELECT NewId.""Id"" ModuleId, NewF.""Id"" FunctionId
                FROM
                (   
                    SELECT f.""Id""
                    FROM brimedor.BrimedorFunction f
                    WHERE ""Section"" IN ('Env')
                ) NewF, brimedor.BrimedorModule NewId
                WHERE NewId.""Name"" = 'Brimedor';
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
