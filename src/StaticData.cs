/*
 * Holds process-wide game state in static members: a random helper, the current session id, the
 * age and question-type constants, and the player roster with the current player. All callers
 * share these values without locks. The data context reads GAMESESSIONID, PlayerAgeGroup and the
 * constants when it filters questions.
 */
using CoreTD.Model;
using System;
using System.Collections.Generic;

namespace CoreTD
{
    public static class StaticData
    {
        public static class RandomGenerator
        {
            private static Random _random = new Random();
            /// <summary>
            /// The key is the exact (min, max) pair, so GetRandom(0, 3) and GetRandom(1, 5) keep
            /// separate histories.
            /// </summary>
            private static Dictionary<(int, int), int> m_lastRandom = new Dictionary<(int, int), int>();
            public static int GetRandom(int min, int max)
            {
                int random = _random.Next(min, max);
                // Repeats are redrawn, so consecutive results of a range differ; a range with a
                // single possible value, such as GetRandom(0, 1), always gives that value.
                if (max - min > 1 && m_lastRandom.TryGetValue((min, max), out int last) && last == random)
                {
                    // Each repeat causes one more draw. For a range of two values such as (0, 2),
                    // results therefore alternate.
                    return GetRandom(min, max);
                }
                // The last value is kept for each range, so one range's draw never limits another's.
                m_lastRandom[(min, max)] = random;
                return random;
            }
        }
        /// <summary>
        /// Compared against each question's LastGameSessionId to tell questions shown this session
        /// from the rest.
        /// </summary>
        public static long GAMESESSIONID;
        public struct AgeGroup
        {
            public const int Kids = 12;
            public const int Teens = 16;
            public const int Adult = 18;
        }
        public struct QuestionType
        {
            public const int True = 0;
            public const int Dare = 1;
        }
        public static class GameInfo
        {
            private static string m_currentPlayerName;
            private static int m_currentPlayerId = 0;
            /// <summary>
            /// Left at 0 until set, and the data context then treats it as Adult.
            /// </summary>
            public static int PlayerAgeGroup;
            public static int CurrentPlayerId
            {
                set
                {
                    var id = value;
                    // An index past the end wraps to 0; with 3 players, setting 3 selects player
                    // 0, so stepping the id by one cycles the turn order.
                    if (id >= Players.Count)
                    {
                        id = 0;
                    }
                    if (Players.Count == 0)
                    {
                        m_currentPlayerId = 0;
                        return;
                    }
                    // A null entry leaves both the current id and the name unchanged.
                    if (Players[id] != null)
                    {
                        m_currentPlayerId = id;
                        m_currentPlayerName = Players[id].Name;

                    }
                }
                get
                {
                    return m_currentPlayerId;
                }
            }

            public static string CurrentPlayerName => m_currentPlayerName;
            private static List<Player> m_playersList = new List<Player>();
            public static List<Player> Players
            {
                get { return m_playersList; }
                // Replacing the list does not recheck the current id or name.
                set { m_playersList = value; }
            }
            public static void ClearPlayersList()
            {
                m_playersList.Clear();
            }
            public static TimeSpan ScreenPressedTime;
            public static TimeSpan ScreenReleasedTime;
        }
    }
}
