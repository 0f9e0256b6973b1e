namespace EvleTra
{
    /// <summary>
    /// The table model.
    /// </summary>
    public class TableModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TableModel"/> class.
        /// </summary>
        public TableModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableModel"/> class.
        /// </summary>
        /// <param name="west">
        /// The west.
        /// </param>
        /// <param name="east">
        /// The east.
        /// </param>
        /// <param name="south">
        /// The south.
        /// </param>
        /// <param name="north">
        /// The north.
        /// </param>
        /// <param name="bet">
        /// The bet.
        /// </param>
        /// <param name="pot">
        /// The pot.
        /// </param>
        public TableModel(Profile west, Profile east, Profile south, Profile north, int bet, int pot)
        {
            // The argument order is west, east, south, north, which differs from the order of the
            // assignments, so pass the seats by position with care.
            this.West = west;
            this.East = east;
            this.North = north;
            this.South = south;
            this.Bet = bet;
            this.Pot = pot;
        }

        /// <summary>
        /// Gets or sets the west.
        /// </summary>
        public Profile West { get; set; }

        /// <summary>
        /// Gets or sets the east.
        /// </summary>
        public Profile East { get; set; }

        /// <summary>
        /// Gets or sets the south.
        /// </summary>
        public Profile South { get; set; }

        /// <summary>
        /// Gets or sets the north.
        /// </summary>
        public Profile North { get; set; }

        /// <summary>
        /// Gets or sets the bet.
        /// </summary>
        public int Bet { get; set; }

        /// <summary>
        /// Gets or sets the pot.
        /// </summary>
        public int Pot { get; set; }
    }
}
