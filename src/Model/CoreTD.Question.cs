using System;
using SQLite;

namespace CoreTD.Model
{
    [Table("QUESTION")]
    public class Question
    {

        /// <summary>
        /// New rows start with both dates set to now and quality zero, so an unsaved question
        /// already has a last-used date.
        /// </summary>
        public Question()
        {
            DateCreated = DateTime.Now;
            DateLastUsed = DateTime.Now;
            Quality = 0;
        }
        [AutoIncrement, PrimaryKey, Column("ID")]
        public int ID { get; set; }

        /// <summary>
        /// Question to ask user
        /// </summary>
        [Column("QUESTION_VALUE")]
        public string QuestionValue { get; set; }


        /// <summary>
        /// The type of question
        /// </summary>
        [Column("QUESTION_TYPE")]
        public int Type { get; set; }
        /// <summary>
        /// The column name is spelled as it stands; renaming it would not match existing databases.
        /// </summary>
        [Column("QUESTION_QUALIT")]
        public int Quality { get; set; }
        /// <summary>
        /// min Age of people who recommend to be asked this question
        /// </summary>
        [Column("AGE_GROUP")]
        public int AgeGroup { get; set; }
        /// <summary>
        /// gameSessionId
        /// </summary>
        [Column("LAST_SESSION_ID")]
        public long LastGameSessionId { get; set; }

        /// <summary>
        /// question created date
        /// </summary>
        [Column("DATE_CREATED")]
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// question last date used
        /// </summary>
        [Column("DATE_USED")]
        public DateTime? DateLastUsed { get; set; }

        /// <summary>
        /// Bucket used by GetQuestionForGame, which only asks for values 1 to 4; seeded rows take
        /// it from the third tab field.
        /// </summary>
        [Column("RANDOM_VALUE")]
        public int RandomValue { get; set; }

        /// <summary>
        /// Lets a question be shown directly as its prompt text.
        /// </summary>
        public override string ToString()
        {
            return QuestionValue;
        }
    }
}
