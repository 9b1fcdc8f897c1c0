/*
 * Checks the data layer against the entity model and the schema script: which keys the store
 * generates, how the insert and update calls leave entities in the change tracker, that the SQL
 * script creates every mapped table and column and seeds an admin, and that SQL date strings
 * ignore the culture. The metadata tests build a set's query text first so that the model is
 * loaded before the workspace is read. The schema tests find the script from this source file's
 * own path, so they need the source tree on disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;
using FenleRex.Context;
using FenleRex.Web.Models;
using Xunit;

namespace FenleRex.Tests
{
    public class DataTests
    {
        [Fact]
        public void NumbersAndTrackerIdAreStoreGenerated()
        {
            var db = TestDb.Entities(TestDb.NewContext());
            // Building a set's query text loads the model, so the store-space items read below
            // exist.
            db.cases.ToString();
            var workspace = ((IObjectContextAdapter)db).ObjectContext.MetadataWorkspace;
            // Finds the store entity by name and returns the property's pattern; Single throws if
            // the name is missing or repeated.
            StoreGeneratedPattern Pattern(string entity, string property) =>
                workspace.GetItems<EntityType>(DataSpace.SSpace).Single(e => e.Name == entity).Properties[property].StoreGeneratedPattern;

            // Identity means the database fills the number on insert; a call id (None) has to be
            // set by the code before saving.
            Assert.Equal(StoreGeneratedPattern.Identity, Pattern("Case", "case_number"));
            Assert.Equal(StoreGeneratedPattern.Identity, Pattern("bug", "bug_number"));
            Assert.Equal(StoreGeneratedPattern.Identity, Pattern("tracker", "id"));
            Assert.Equal(StoreGeneratedPattern.None, Pattern("call", "id"));
        }

        [Fact]
        public void InsertQueuesUpdateAttachesAndQueuedLinksAreFound()
        {
            var context = TestDb.NewContext();
            var db = TestDb.Entities(context);

            var changed = new calls_user { id = "c1", call_id = "call", user_id = "u1", deleted = false };
            // An untracked entity passed to the update call is attached as Modified.
            context.UpdateCalls_users(changed);
            Assert.Equal(EntityState.Modified, db.Entry(changed).State);

            // A meeting's attendee link queued first, then refreshed by the meeting's own link step.
            var link = new meetings_user { id = "m1", meeting_id = "meeting", user_id = "u1" };
            context.InsertMeetings_users(link);
            // FirstLocalOrDefault finds the link among tracked but unsaved entities, so a link
            // queued in this unit of work is found before any save.
            Assert.Same(link, db.meetings_users.FirstLocalOrDefault(c => !c.deleted && c.meeting_id == "meeting" && c.user_id == "u1"));
            context.UpdateMeetings_users(link);
            // Updating an entity that is still Added keeps it Added, so it is inserted rather than
            // updated.
            Assert.Equal(EntityState.Added, db.Entry(link).State);
        }

        [Fact]
        public void SchemaScriptCreatesEveryMappedTableAndColumn()
        {
            var script = File.ReadAllText(SchemaPath());
            // Maps each CREATE TABLE name to its column names; a body ends at a line that is only
            // ");", and each column line is indentation, the name, then a space.
            var tables = Regex.Matches(script, @"CREATE TABLE (\w+) \((.*?)\n\);", RegexOptions.Singleline).Cast<Match>().ToDictionary(
                t => t.Groups[1].Value,
                t => new HashSet<string>(Regex.Matches(t.Groups[2].Value, @"^\s+(\w+) ", RegexOptions.Multiline).Cast<Match>().Select(c => c.Groups[1].Value)));
            var db = TestDb.Entities(TestDb.NewContext());
            db.accounts.ToString();
            var store = ((IObjectContextAdapter)db).ObjectContext.MetadataWorkspace.GetItems<EntityContainer>(DataSpace.SSpace).Single();

            // The store must have exactly 98 sets, and each set's table and each of its mapped
            // columns must appear in the script.
            Assert.Equal(98, store.BaseEntitySets.Count);
            foreach (var set in store.BaseEntitySets.OfType<EntitySet>())
            {
                Assert.True(tables.ContainsKey(set.Table), set.Table);
                foreach (var column in set.ElementType.Properties)
                    Assert.True(tables[set.Table].Contains(column.Name), set.Table + "." + column.Name);
            }
            Assert.Subset(tables["config"], new HashSet<string> { "category", "name", "value" });
        }

        [Fact]
        public void SqlDateStringIsTheSameUnderAnyCulture()
        {
            var culture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            // With "." as the time separator, a culture-sensitive format would give "10.30.15",
            // while the expected text uses colons.
            culture.DateTimeFormat.TimeSeparator = ".";
            System.DateTime? date = new System.DateTime(2024, 5, 1, 10, 30, 15, 250);
            TestDb.InCulture(culture, () => Assert.Equal("2024-05-01 10:30:15.250", FenleRex.Helpers.DateTimeHelper.ConvertToSqlDateTimeString(date)));
        }

        [Fact]
        public void SchemaSeedsAnAdminWhoseHashIsThePasswordHashLoginSends()
        {
            var script = File.ReadAllText(SchemaPath());
            // Captures the word-character value that follows 'admin' in the users insert; the lazy
            // patterns stop at the first such match.
            var admin = Regex.Match(script, @"INSERT INTO users .*?VALUES \(.*?'admin', '(\w+)'", RegexOptions.Singleline);

            Assert.True(admin.Success);
            Assert.Equal(FenleRex.Helpers.AppHelper.GetPasswordHash("admin"), admin.Groups[1].Value);
        }

        private static string SchemaPath()
        {
            // From this test folder, up two levels and into FenleRex/Database.
            return Path.Combine(Path.GetDirectoryName(SourcePath()), "..", "..", "FenleRex", "Database", "FenleRex.sql");
        }

        /// <summary>
        /// The compiler fills in this source file's path at build time.
        /// </summary>
        private static string SourcePath([CallerFilePath] string path = "")
        {
            return path;
        }
    }
}
