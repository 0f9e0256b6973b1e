namespace EvleTra
{
    using System.Collections.Generic;

    /// <summary>
    ///     The seven day data.
    /// </summary>
    public class SevenDayData
    {
        /// <summary>
        /// The can_claim.
        /// </summary>
        public bool can_claim { get; set; }

        /// <summary>
        /// Raw claim time as sent by the server, in whatever units it uses.
        /// </summary>
        public int claimed_at { get; set; }

        /// <summary>
        /// The dlb_state.
        /// </summary>
        public int dlb_state { get; set; }

        /// <summary>
        /// The states_data.
        /// </summary>
        public SevenDayStateData states_data { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SevenDayData" /> class.
        /// </summary>
        public SevenDayData()
        {
        }
    }

    /// <summary>
    ///     Seven day state data
    /// </summary>
    public class SevenDayStateData
    {
        /// <summary>
        /// The max_day.
        /// </summary>
        public int max_day { get; set; }

        /// <summary>
        /// The state_rewards.
        /// </summary>
        public List<SevenDayReward> state_rewards { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SevenDayStateData" /> class.
        /// </summary>
        public SevenDayStateData()
        {
        }
    }

    /// <summary>
    ///     The reward item.
    /// </summary>
    public class SevenDayReward
    {
        /// <summary>
        /// The index no.
        /// </summary>
        public int IndexNo { get; set; }
        /// <summary>
        /// The amount.
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// The count.
        /// </summary>
        public int count { get; set; }

        /// <summary>
        /// The mystic_index.
        /// </summary>
        public int mystic_index { get; set; }

        /// <summary>
        /// The _item.
        /// </summary>
        private object _item;

        /// <summary>
        /// The item.
        /// </summary>
        public object item
        {
            get
            {
                return _item;
            }

            set
            {
                // The text "undefined" from the server becomes an empty Item, so item is never
                // left holding that text.
                if (value != null && value.ToString() == "undefined")
                {
                    value = new Item();

                    _item = value;
                }
                else if (value != null)
                {
                    // Any other value is re-parsed from its ToString() text into an Item, which
                    // works for a JToken; a plain string that is not valid JSON would throw here.
                    // A null assignment is ignored and keeps the previous item.
                    value = new Item(Newtonsoft.Json.Linq.JToken.Parse(value.ToString())
                        .ToObject<Newtonsoft.Json.Linq.JToken>());

                    _item = value;
                }
            }

        }

        /// <summary>
        /// The item_possibilities.
        /// </summary>
        public List<ItemPossibilites> item_possibilities { get; set; }

        /// <summary>
        /// The type.
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// Whether user can claim
        /// </summary>
        public bool CanClaim { get; set; }

        /// <summary>
        /// Will this node already claimed?
        /// </summary>
        public bool Claimed { get; set; }
    }

    /// <summary>
    ///     Dönüş Item bilgileri.
    /// </summary>
    public class RewardItem
    {
        /// <summary>
        /// The category_type.
        /// </summary>
        public string category_type { get; set; }

        /// <summary>
        /// The id.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// The title.
        /// </summary>
        public string title { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RewardItem" /> class.
        /// </summary>
        public RewardItem()
        {
        }
    }

    /// <summary>
    ///     Dönüş angisi itemlardan hangisi alınacağı hakkında bilgi.
    /// </summary>
    public class ItemPossibilites
    {
        /// <summary>
        /// The amount.
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// The count.
        /// </summary>
        public int count { get; set; }

        /// <summary>
        /// The _item.
        /// </summary>
        private object _item;

        /// <summary>
        /// The item.
        /// </summary>
        public object item
        {
            get
            {
                return _item;
            }
            set
            {
                // Same rule as SevenDayReward.item: "undefined" becomes an empty Item, null keeps
                // the old value, and anything else is parsed from its text.
                if (value != null && value.ToString() == "undefined")
                {
                    value = new Item();
                    _item = value;
                }
                else if (value != null)
                {
                    value = new Item(Newtonsoft.Json.Linq.JToken.Parse(value.ToString()).ToObject<Newtonsoft.Json.Linq.JToken>());
                    _item = value;
                }
            }

        }

        /// <summary>
        /// The possibility.
        /// </summary>
        public int possibility { get; set; }

        /// <summary>
        /// The type.
        /// </summary>
        public string type { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ItemPossibilites" /> class.
        /// </summary>
        public ItemPossibilites()
        {
        }
    }

    /// <summary>
    ///     The seven day reward result.
    /// </summary>
    public class SevenDayRewardResult
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="SevenDayRewardResult" /> class.
        /// </summary>
        public SevenDayRewardResult(bool _error)
        {
            // Only the error flag is set here; the other members are filled in afterwards by
            // whoever builds the result.
            this.error = _error;
        }

        /// <summary>
        /// The dlb_state.
        /// </summary>
        public int dlb_state { get; set; }

        /// <summary>
        /// The reward.
        /// </summary>
        public SevenDayReward reward { get; set; }

        /// <summary>
        /// The states_data.
        /// </summary>
        public SevenDayStateData states_data { get; set; }

        /// <summary>
        /// The error.
        /// </summary>
        public bool error { get; set; }
    }
}
