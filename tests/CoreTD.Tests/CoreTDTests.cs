/*
 * xUnit tests for the question store and the shared game state. Each database test seeds a fresh
 * SQLite file from in-memory tab-separated lines and checks what TiesaDrasaDataContext stores,
 * reports and returns. The last tests cover turn wrapping and the random generator in StaticData.
 * Because StaticData holds the session id, age group and players for every test, each test sets
 * the values it reads before using them.
 */
using CoreTD.DataAdapter;
using CoreTD.Model;
using SQLite;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// StaticData is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CoreTD.Tests
{
    public class CoreTDTests
    {
        static SQLiteConnection OpenDatabase()
        {
            // A new Guid in the file name gives every call its own empty database, so rows from
            // one test never reach another.
            return new SQLiteConnection(Path.Combine(Path.GetTempPath(), "coretd-test-" + Guid.NewGuid() + ".db"));
        }

        static Stream Lines(params string[] lines)
        {
            // Lines are joined with "\n" and no trailing newline, standing in for the truths and
            // dares files.
            return new MemoryStream(Encoding.UTF8.GetBytes(string.Join("\n", lines)));
        }

        static SQLiteConnection Seeded(string[] truths, string[] dares)
        {
            var db = OpenDatabase();
            new TiesaDrasaDataContext(db).CreateDatabaseOnFirstTime();
            // The schema is created before seeding, in the same order Program uses.
            TiesaDrasaDataContext.CreateQuestionsForFirstTime(db, Lines(truths), Lines(dares));
            return db;
        }

        [Fact]
        public void SeedingStoresThreeFieldLinesKeepsThemAndReseedsWithoutBucketOne()
        {
            // The middle truth has no tab-separated fields and is expected to be skipped. Rows
            // come back with truths before dares in ID order, holding the text, age group and
            // random value from each line.
            var db = Seeded(new[] { "Truth one\t12\t1", "no fields here", "Truth two\t18\t3" }, new[] { "Dare one\t16\t1" });

            var rows = db.Table<Question>().OrderBy(q => q.ID).ToList();
            Assert.Equal(new[] { "Truth one", "Truth two", "Dare one" }, rows.Select(q => q.QuestionValue));
            Assert.Equal(new[] { StaticData.QuestionType.True, StaticData.QuestionType.True, StaticData.QuestionType.Dare }, rows.Select(q => q.Type));
            Assert.Equal(new[] { 12, 18, 16 }, rows.Select(q => q.AgeGroup));
            Assert.Equal(new[] { 1, 3, 1 }, rows.Select(q => q.RandomValue));

            // Seeding a table that already holds RandomValue 1 rows is expected to add nothing, so
            // the count stays at 3.
            TiesaDrasaDataContext.CreateQuestionsForFirstTime(db, Lines("Other truth\t12\t1"), Lines("Other dare\t12\t1"));
            Assert.Equal(3, db.Table<Question>().Count());

            // Neither row here has RandomValue 1. Seeding again is expected to replace them,
            // leaving only the two new questions.
            var noBucketOne = Seeded(new[] { "Old truth\t12\t2" }, new[] { "Old dare\t12\t4" });
            TiesaDrasaDataContext.CreateQuestionsForFirstTime(noBucketOne, Lines("New truth\t12\t1"), Lines("New dare\t12\t2"));
            Assert.Equal(new[] { "New truth", "New dare" }, noBucketOne.Table<Question>().OrderBy(q => q.ID).ToList().Select(q => q.QuestionValue));
        }

        [Fact]
        public void QuestionTableExistsOnlyOnceSeeded()
        {
            var db = OpenDatabase();
            new TiesaDrasaDataContext(db).CreateDatabaseOnFirstTime();
            // Creating the schema alone is expected to report false; the check turns true only
            // after questions are seeded.
            Assert.False(TiesaDrasaDataContext.IsQuestionTableExist(db));

            TiesaDrasaDataContext.CreateQuestionsForFirstTime(db, Lines("Truth\t12\t1"), Lines("Dare\t12\t1"));
            Assert.True(TiesaDrasaDataContext.IsQuestionTableExist(db));
        }

        [Fact]
        public void QuestionForGameHasTheTypeAndFitsTheAgeGroup()
        {
            // Several dares with different age groups are seeded so that an ill-fitting pick has a
            // chance to appear.
            var db = Seeded(new[] { "Kid truth\t12\t1", "Adult truth\t18\t2" },
                new[] { "Kid dare\t12\t1", "Kid dare two\t12\t3", "Teen dare\t16\t2", "Adult dare\t18\t1", "Adult dare two\t18\t4" });
            var context = new TiesaDrasaDataContext(db);
            StaticData.GAMESESSIONID = DateTime.Now.Ticks;

            StaticData.GameInfo.PlayerAgeGroup = StaticData.AgeGroup.Kids;
            // The pick is random, so twenty draws are made, each checked for type and for an age
            // group no higher than the player's.
            for (int i = 0; i < 20; i++)
            {
                var question = context.GetQuestionForGame(StaticData.QuestionType.Dare);
                Assert.Equal(StaticData.QuestionType.Dare, question.Type);
                Assert.True(question.AgeGroup <= StaticData.AgeGroup.Kids);
            }

            var adultsOnly = Seeded(new[] { "Adult truth\t18\t1" }, new[] { "Adult dare\t18\t1" });
            // With age group 0 and only age-18 rows, a question is still expected, not null.
            StaticData.GameInfo.PlayerAgeGroup = 0;
            Assert.Equal("Adult truth", new TiesaDrasaDataContext(adultsOnly).GetQuestionForGame(StaticData.QuestionType.True).QuestionValue);

            // A null connection is expected to yield a Question whose QuestionValue is null rather
            // than to throw.
            Assert.Null(new TiesaDrasaDataContext(null).GetQuestionForGame(StaticData.QuestionType.True).QuestionValue);
        }

        [Fact]
        public void UpdatedQuestionHoldsTheSession()
        {
            var db = Seeded(new[] { "Truth\t12\t1" }, new[] { "Dare\t12\t1" });
            var context = new TiesaDrasaDataContext(db);
            StaticData.GAMESESSIONID = DateTime.Now.Ticks;
            StaticData.GameInfo.PlayerAgeGroup = StaticData.AgeGroup.Adult;

            var question = context.GetQuestionForGame(StaticData.QuestionType.Dare);
            question.LastGameSessionId = StaticData.GAMESESSIONID;
            context.UpdateQuestion(question);

            // The row is read back by ID to show the session id was written to the database, not
            // just set on the object.
            Assert.Equal(StaticData.GAMESESSIONID, db.Table<Question>().Where(q => q.ID == question.ID).First().LastGameSessionId);
        }

        [Fact]
        public void TurnPastTheLastPlayerComesBackToTheFirst()
        {
            // The list is cleared because players added by earlier tests stay in StaticData.
            StaticData.GameInfo.ClearPlayersList();
            StaticData.GameInfo.Players.Add(new Player { Name = "Ann" });
            StaticData.GameInfo.Players.Add(new Player { Name = "Bob" });

            StaticData.GameInfo.CurrentPlayerId = 1;
            Assert.Equal("Bob", StaticData.GameInfo.CurrentPlayerName);
            // Going past index 1 of two players is expected to wrap to 0.
            StaticData.GameInfo.CurrentPlayerId = StaticData.GameInfo.CurrentPlayerId + 1;
            Assert.Equal(0, StaticData.GameInfo.CurrentPlayerId);
            Assert.Equal("Ann", StaticData.GameInfo.CurrentPlayerName);
        }

        [Fact]
        public void RandomStaysInRangeAndNeverRepeats()
        {
            // GetRandom(1, 5) is expected to return 1 to 4, excluding the upper bound, and never
            // the same value twice in a row.
            int last = StaticData.RandomGenerator.GetRandom(1, 5);
            for (int i = 0; i < 100; i++)
            {
                int random = StaticData.RandomGenerator.GetRandom(1, 5);
                Assert.InRange(random, 1, 4);
                Assert.NotEqual(last, random);
                last = random;
            }

            // The range 0 to 1 holds only 0, so the no-repeat rule cannot apply and both calls are
            // expected to return 0.
            Assert.Equal(0, StaticData.RandomGenerator.GetRandom(0, 1));
            Assert.Equal(0, StaticData.RandomGenerator.GetRandom(0, 1));
        }
    }
}
