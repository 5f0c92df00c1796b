/*
 * Checks that starting the program migrated the empty test database. Migration ids come from the
 * MigrationAttribute on types in the context's assembly. They must match __EFMigrationsHistory in
 * the order the rows were written, and the context must report no pending migrations. A second
 * test compares every mapped entity's columns with information_schema and reports any that are
 * absent.
 */
using Xunit;
using System.Reflection;
using Com.Brimedor.Entities;
using Com.Brimedor.Tests.Support;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.DependencyInjection;
using static Com.Brimedor.Tests.Support.AppFixture;

namespace Com.Brimedor.Tests;

/// <summary>The program's start migrated the empty test database.</summary>
[Collection("app")]
public class SchemaTests(AppFixture app)
{
    [Fact]
    public async Task EveryMigrationApplied_InOrder()
    {
        // Migration ids begin with a timestamp, so sorting them ordinally gives the order they
        // were created in.
        var declared = typeof(BrimedorContext).Assembly.GetTypes()
            .Select(t => t.GetCustomAttribute<MigrationAttribute>()?.Id).Where(id => id != null)
            .Order(StringComparer.Ordinal).ToList();
        Assert.Equal(11, declared.Count);
        Assert.Equal("20240411000000_brimedor_init", declared[0]);

        // rows in the order they were written (the table is only ever appended to)
        var applied = (await Query("SELECT \"MigrationId\" FROM \"__EFMigrationsHistory\" ORDER BY ctid")).Cast<string>();
        Assert.Equal(declared, applied);

        using var scope = app.Services.CreateScope();
        // The model must have no migration that is still pending.
        Assert.Empty(await scope.ServiceProvider.GetRequiredService<BrimedorContext>().Database.GetPendingMigrationsAsync());
    }

    [Fact]
    public async Task MigratedSchema_HoldsEveryMappedTableAndColumn()
    {
        // Each column becomes schema.table.column, so a mapped column can be found with a single
        // set lookup.
        var columns = (await Query("SELECT table_schema || '.' || table_name || '.' || column_name FROM information_schema.columns"))
            .Cast<string>().ToHashSet();
        using var scope = app.Services.CreateScope();
        var model = scope.ServiceProvider.GetRequiredService<BrimedorContext>().Model;
        var missing = new List<string>();
        // Entities with no table name are skipped, since they have no columns to compare.
        foreach (var entity in model.GetEntityTypes().Where(e => e.GetTableName() != null))
        {
            var table = StoreObjectIdentifier.Table(entity.GetTableName()!, entity.GetSchema());
            // Without an explicit schema the name falls back to public, PostgreSQL's default
            // schema. All absent columns are collected so one failure lists them all.
            missing.AddRange(entity.GetProperties().Select(p => $"{table.Schema ?? "public"}.{table.Name}.{p.GetColumnName(table)}")
                .Where(c => !columns.Contains(c)));
        }
        Assert.Empty(missing);
    }
}
