namespace EvleTra
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    ///     The ws command.
    /// </summary>
    public class WSCommand
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="WSCommand" /> class.
        /// </summary>
        /// <param name="name">
        ///     The name.
        /// </param>
        /// <param name="data">
        ///     The data.
        /// </param>
        public WSCommand(string name, JObject data)
        {
            // Data is stored by reference as given, so later changes to the JObject show up in
            // ToJSON output.
            this.Name = name;
            this.Data = data;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="WSCommand" /> class.
        /// </summary>
        /// <param name="name">
        ///     The name.
        /// </param>
        public WSCommand(string name)
        {
            this.Name = name;
            // Sends an empty object instead of null, so the serialized command always has a "data"
            // object.
            this.Data = new JObject();
        }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the data.
        /// </summary>
        [JsonProperty("data")]
        public JObject Data { get; set; }

        /// <summary>
        ///     The json.
        /// </summary>
        /// <returns>
        ///     The <see cref="string" />.
        /// </returns>
        public string ToJSON()
        {
            // Serializes as {"name": ..., "data": ...} using the JsonProperty names.
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    ///     The ws message.
    /// </summary>
    public class WSMessage
    {
        /// <summary>
        ///     Gets or sets the on reply.
        /// </summary>
        [JsonProperty("reply")]
        public string Reply { get; set; }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; } // Event name.

        /// <summary>
        ///     Gets or sets the error.
        /// </summary>
        [JsonProperty("error")]
        public string Error { get; set; }

        /// <summary>
        ///     Gets or sets the data.
        /// </summary>
        [JsonProperty("data")]
        public JToken Data { get; set; }

        /// <summary>
        ///     The has error.
        /// </summary>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        public bool HasError()
        {
            // An empty error string counts as no error.
            return string.IsNullOrEmpty(this.Error) == false;
        }

        /// <summary>
        ///     The is event.
        /// </summary>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        public bool IsEvent()
        {
            // A message with no reply id is treated as a server-pushed event rather than an answer
            // to a command.
            return string.IsNullOrEmpty(this.Reply);
        }
    }
}
