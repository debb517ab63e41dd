/*
 * Runs a console game of truth or dare. It opens a SQLite file in the temp folder, creates the
 * schema and seeds questions from the two files, then fills the shared StaticData game state from
 * the arguments. It then asks each player one truth and then one dare, stamping each question with
 * this run's session id and time and saving it through UpdateQuestion.
 */
using CoreTD.DataAdapter;
using CoreTD.Model;
using SQLite;
using System;
using System.IO;

namespace CoreTD.Example
{
    /// <summary>
    /// Plays one game: a truth for each player, then a dare for each.
    /// Arguments: TRUTHS DARES AGE NAME NAME...
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Five arguments are needed: the two question files, the age group and at least two
            // player names.
            if (args.Length < 5)
            {
                Console.WriteLine("usage: TRUTHS DARES AGE NAME NAME...");
                return;
            }

            var connection = new SQLiteConnection(Path.Combine(Path.GetTempPath(), "coretd-example.db"));
            var context = new TiesaDrasaDataContext(connection);
            context.CreateDatabaseOnFirstTime();
            using (var truths = File.OpenRead(args[0]))
            using (var dares = File.OpenRead(args[1]))
            {
                TiesaDrasaDataContext.CreateQuestionsForFirstTime(connection, truths, dares);
            }

            StaticData.GAMESESSIONID = DateTime.Now.Ticks;
            // int.Parse throws if the age argument is not an integer, which happens after the
            // database has been seeded.
            StaticData.GameInfo.PlayerAgeGroup = int.Parse(args[2]);
            for (int i = 3; i < args.Length; i++)
            {
                StaticData.GameInfo.Players.Add(new Player { Name = args[i] });
            }
            StaticData.GameInfo.CurrentPlayerId = 0;

            foreach (var type in new[] { StaticData.QuestionType.True, StaticData.QuestionType.Dare })
            {
                for (int i = 0; i < StaticData.GameInfo.Players.Count; i++)
                {
                    var question = context.GetQuestionForGame(type);
                    Console.WriteLine(StaticData.GameInfo.CurrentPlayerName + ": " + question);
                    question.LastGameSessionId = StaticData.GAMESESSIONID;
                    question.DateLastUsed = DateTime.Now;
                    context.UpdateQuestion(question);
                    // The tests expect the id to wrap to 0 past the last player. Each pass of
                    // Players.Count turns therefore ends back at the first player, so with two
                    // players the ids run 0, 1 for truths and 0, 1 again for dares.
                    StaticData.GameInfo.CurrentPlayerId = StaticData.GameInfo.CurrentPlayerId + 1;
                }
            }
        }
    }
}
