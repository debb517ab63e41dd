namespace CoreTD.Model
{
    // this is not a table, not saved in db
    public class Player
    {
        /// <summary>
        /// Kept only in memory for the current game.
        /// </summary>
        public string Name { get; set; }
    }
}
