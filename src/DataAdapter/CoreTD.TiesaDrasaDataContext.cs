/*
 * Stores truth and dare questions in a SQLite table and picks one per turn. GetQuestionForGame
 * filters rows by type, the player's age group and a random bucket from 1 to 4, and collects three
 * candidates: two taken from questions not yet shown this session and one from questions already
 * shown. It falls back to GetQuestion when a query finds nothing, then returns one candidate at
 * random. The static methods seed the table from two tab-separated streams, and they keep existing
 * rows unless a check fails. GetQuestionForGame and UpdateQuestion hold the shared locker while
 * they use the connection.
 */
using CoreTD.Model;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CoreTD.DataAdapter
{
    public class TiesaDrasaDataContext
    {
        /// <summary>
        /// Seeding wipes and reloads the table once the count of age-18 rows reaches twice this
        /// value (58 * 2 = 116).
        /// </summary>
        static readonly int AGEGROUP18QESTIONSCOUNT = 58;

        SQLiteConnection _connection;
        /// <summary>
        /// Public, so that callers can serialize their own connection use with the same monitor.
        /// </summary>
        public object locker = new object();
        public TiesaDrasaDataContext(SQLiteConnection sqLiteConnection)
        {
            _connection = sqLiteConnection;
        }

        public Question GetQuestionForGame(int typeId)
        {
            // With no connection the caller gets a blank question that has default dates and a
            // quality of 0.
            if (_connection == null)
            {
                return new Question();
            }

            var ageGroup = StaticData.GameInfo.PlayerAgeGroup;

            // An age group of 0 means the age is unset and is read as 18. The AgeGroup <= filter
            // then admits every level; a player of 16 would get rows of 12 and 16.
            if (ageGroup == 0)
            {
                ageGroup = StaticData.AgeGroup.Adult;
            }
            List<Question> candidateQuestions = new List<Question>();
            // Upper bound is exclusive, so the bucket is 1 to 4; it also never equals the previous
            // bucket.
            int randomValue = StaticData.RandomGenerator.GetRandom(1, 5);
            Question currentQuestion = null;
            Question newQuestion = null;
            Question usedQuestion = null;

            lock (locker)
            {

                // Picks the least recently used question in this bucket that has not been shown in
                // the current session.
                currentQuestion = _connection.Table<Question>().Where(q => (q.Type == typeId && q.LastGameSessionId != StaticData.GAMESESSIONID && q.AgeGroup <= ageGroup && q.RandomValue == randomValue)).OrderBy(qq => qq.DateLastUsed).FirstOrDefault();
                if (currentQuestion == null)
                {
                    // The fallback ignores both session and bucket, so it can return a question
                    // already shown, or null when no row matches the type and age.
                    currentQuestion = GetQuestion(typeId);
                }
                // Best quality first, then least recently used.
                newQuestion = _connection.Table<Question>().Where(q => (q.Type == typeId && q.LastGameSessionId != StaticData.GAMESESSIONID && q.AgeGroup <= ageGroup && q.RandomValue == randomValue)).OrderByDescending(qq => qq.Quality).OrderBy(qq => qq.DateLastUsed).FirstOrDefault();
                if (newQuestion == null)
                {
                    newQuestion = GetQuestion(typeId);
                }

                // Picks from questions already shown in this session, so a repeat remains possible
                // even when unused ones exist.
                usedQuestion = _connection.Table<Question>().Where(q => (q.Type == typeId && q.LastGameSessionId == StaticData.GAMESESSIONID && q.AgeGroup <= ageGroup && q.RandomValue == randomValue)).OrderBy(qq => qq.Quality).OrderBy(qq => qq.DateLastUsed).FirstOrDefault();
                if (usedQuestion == null)
                {
                    usedQuestion = GetQuestion(typeId);
                }
            }


            // The same question can fill more than one slot, which raises its chance of being
            // picked.
            candidateQuestions.Add(currentQuestion);
            candidateQuestions.Add(newQuestion);
            candidateQuestions.Add(usedQuestion);



            // Draws an index from 0 to 2. Because GetRandom never repeats its last value for a
            // range, two calls in a row never choose the same slot.
            return candidateQuestions[StaticData.RandomGenerator.GetRandom(0, candidateQuestions.Count)];
        }



        /// <summary>
        /// Get Question 
        /// Type is dare or no
        /// </summary>
        public Question GetQuestion(int typeId)
        {
            // Takes no lock and does no null check of its own. Inside GetQuestionForGame it
            // already runs under locker.
            var ageGroup = StaticData.GameInfo.PlayerAgeGroup;
            if (ageGroup == 0)
            {
                ageGroup = StaticData.AgeGroup.Adult;
            }
            var questions = _connection.Table<Question>().Where(q => (q.Type == typeId && q.AgeGroup <= ageGroup));

            return questions.FirstOrDefault();
        }

        public void UpdateQuestion(Question question)
        {
            if (_connection == null)
            {
                return;
            }
            lock (locker)
            {
                // Update matches the row by its ID primary key, so the question must have come
                // from the table.
                _connection.Update(question);
                _connection.Commit();
            }
        }

        /// <summary>
        /// create database objects
        /// </summary>
        public void CreateDatabaseOnFirstTime()
        {
            _connection.CreateTable<Question>(CreateFlags.AllImplicit);

        }
        #region Static

        static int GetAgeGroup18QuestionCount(SQLiteConnection db)
        {
            // Counts every row with age group 18, of both types.
            return db.Table<Question>().Count(x => x.AgeGroup == StaticData.AgeGroup.Adult);
        }
        /// <summary>
        /// The query throws if the RANDOM_VALUE column is missing, and that is reported as false. A
        /// table where no row has bucket 1 also returns false.
        /// </summary>
        public static bool IsQuestionTableRandomCulumnExist(SQLiteConnection db)
        {
            try
            {
                // for the new changes of the db 
                // so when user upgrade the app this column should created
                Question q = db.Table<Question>().Where(x => x.RandomValue == 1).FirstOrDefault();
                if (q == null)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        public static bool IsQuestionTableExist(SQLiteConnection db)
        {
            // if igonre this table will not deleted 
            // so in app update it will used, and it doesn't change
            db.CreateTable<Question>(CreateFlags.None);
            var count = db.Table<Question>().Count();
            if (count == 0)
            {
                return false;
            }
            return true;
        }
        public static void CreateQuestionsForFirstTime(SQLiteConnection db, Stream thuthQuestions, Stream dareQuestions)
        {
            long gameId = DateTime.Now.Ticks;
            gameId = gameId - 1; // make it less

            const int AgeColumn = 1;
            const int RandomColumn = 2;

            // If rows exist, they are deleted and reseeded when the bucket probe fails or there
            // are 116 or more adult rows. Otherwise seeding stops here. An empty table falls
            // through and is seeded.
            if (IsQuestionTableExist(db))
            {

                int ageGroup18Count = GetAgeGroup18QuestionCount(db);
                if (!IsQuestionTableRandomCulumnExist(db) || ageGroup18Count >= AGEGROUP18QESTIONSCOUNT * 2)
                {

                    // this is  not my data just remove it
                    db.Execute("delete from QUESTION", "1", null);
                }
                else
                {
                    return;
                }
            }


            List<Question> questions = new List<Question>();
            using (var reader = new StreamReader(thuthQuestions))
            {
                string line = string.Empty;
                while ((line = reader.ReadLine()) != null)
                {
                    // Each line is expected as text, age and bucket split by tabs; any other field
                    // count skips the line. A non-numeric age or bucket makes int.Parse throw, and
                    // then nothing is inserted.
                    string[] data = line.Split('\t');
                    if (data.Length == 3)
                    {
                        var q = new Question();
                        q.QuestionValue = data[0];
                        q.Type = StaticData.QuestionType.True;
                        q.DateLastUsed = DateTime.Now;
                        q.Quality = 0;
                        q.AgeGroup = int.Parse(data[AgeColumn]);
                        q.RandomValue = int.Parse(data[RandomColumn]);
                        q.DateCreated = DateTime.Now;
                        q.LastGameSessionId = gameId;
                        questions.Add(q);
                    }
                }
            }
            // Reads dare lines the same way, differing only in Type.
            using (var reader = new StreamReader(dareQuestions))
            {
                string line = string.Empty;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] data = line.Split('\t');
                    if (data.Length == 3)
                    {
                        var q = new Question();
                        q.QuestionValue = data[0];
                        q.Type = StaticData.QuestionType.Dare;
                        q.DateLastUsed = DateTime.Now;
                        q.Quality = 0;
                        q.AgeGroup = int.Parse(data[AgeColumn]);
                        q.RandomValue = int.Parse(data[RandomColumn]);
                        q.DateCreated = DateTime.Now;
                        q.LastGameSessionId = gameId;
                        questions.Add(q);
                    }
                }
            }

            try
            {
                // Rows from both streams go in through one InsertAll after the table is ensured to
                // exist.
                db.CreateTable<Question>(CreateFlags.None);
                db.InsertAll(questions);
                db.Commit();
            }
            catch (Exception)
            {
                // Rethrows with the original stack, so a failed insert reaches the caller.
                throw;
            }
        }
        #endregion



    }
}
