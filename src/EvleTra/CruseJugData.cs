namespace EvleTra
{
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The jug.
    /// </summary>
    public class Jug : BaseModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Jug"/> class.
        /// </summary>
        public Jug()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Jug"/> class.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        public Jug(JToken data)
        {
            // Both constructors and SetData share Map, so the model parses the same way whichever
            // path builds it.
            this.Map(data);
        }

        /// <summary>
        /// Gets or sets the profile.
        /// </summary>
        public Profile Profile { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Gets or sets the card.
        /// </summary>
        public Card Card { get; set; }

        /// <summary>
        /// Gets or sets the room name.
        /// </summary>
        public string RoomName { get; set; }

        /// <summary>
        /// The set data.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        public override void SetData(JToken data)
        {
            this.Map(data);
        }

        /// <summary>
        /// The map.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        private void Map(JToken data)
        {
            // A profile or card sent as a primitive such as "undefined" becomes null, so Profile
            // and Card may be null.
            this.Profile = SharedTransformers.TransformUndefinedToBaseModel<Profile>(
                data.Value<JToken>("profile"));
            // value and room_name are read directly, with none of the undefined handling used
            // above.
            this.Value = data.Value<int>("value");
            this.Card = SharedTransformers.TransformUndefinedToBaseModel<Card>(data.Value<JToken>("card"));
            this.RoomName = data.Value<string>("room_name");
        }
    }

    /// <summary>
    /// The pot data.
    /// </summary>
    public class CruseJugData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CruseJugData"/> class.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        public CruseJugData(JToken data)
        {
            // Cruse is always built and throws when "cruse" is missing, while jug and last_jug may
            // come out null.
            this.Cruse = new CruseData(data.Value<JToken>("cruse"));
            this.Jug = SharedTransformers.TransformUndefinedToBaseModel<Jug>(data.Value<JToken>("jug"));
            this.LastJug = SharedTransformers.TransformUndefinedToBaseModel<Jug>(data.Value<JToken>("last_jug"));
        }

        /// <summary>
        /// Gets or sets the cruse.
        /// </summary>
        public CruseData Cruse { get; set; }

        /// <summary>
        /// Gets or sets the jug.
        /// </summary>
        public Jug Jug { get; set; }
        
        /// <summary>
        /// Gets or sets the last jug.
        /// </summary>
        public Jug LastJug { get; set; }
    }

    /// <summary>
    /// The cruse data.
    /// </summary>
    public class CruseData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CruseData"/> class.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        public CruseData(JToken data)
        {
            // Missing counts read as 0.
            this.BrokenPotCount = data.Value<int>("broken_pot_count");
            this.LastPotCount = data.Value<int>("last_pot_count");
            this.LastPotValue = data.Value<int>("last_pot_value");
            // Profile is null when the server sends a primitive such as "undefined" instead of an
            // object.
            this.Profile = SharedTransformers.TransformUndefinedToBaseModel<Profile>(
                data.Value<JToken>("profile"));
            this.Value = data.Value<int>("value");
        }

        /// <summary>
        /// Gets or sets the broken pot count.
        /// </summary>
        public int BrokenPotCount { get; set; }

        /// <summary>
        /// Gets or sets the last pot count.
        /// </summary>
        public int LastPotCount { get; set; }

        /// <summary>
        /// Gets or sets the last pot value.
        /// </summary>
        public int LastPotValue { get; set; }

        /// <summary>
        /// Gets or sets the profile.
        /// </summary>
        public Profile Profile { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public int Value { get; set; }
    }
}
