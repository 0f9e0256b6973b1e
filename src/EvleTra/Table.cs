/*
 * Table builds a game table snapshot from one JSON object: scalar settings, the current and last
 * pot, the sign card, seats and sides, the deck and the seated users. Unlike the BaseModel types
 * it has no SetData, so a new snapshot needs a new Table. Deck and Users are never null after
 * construction, while TableSeats and TableSides stay null when their keys are absent. RemoveUser
 * changes the Users list in place.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class Table
    {
        public Table()
        {
        }

        public Table(JToken tableDataJT)
        {
            JObject tableData = tableDataJT.Value<JObject>();
            Id = tableData.Value<int>("id");
            XPFactor = tableData.Value<int>("xp_factor");
            RoomId = tableData.Value<int>("room_id");
            Bet = tableData.Value<int>("bet");
            // Pot is always built with new Pot, while LastPot goes through
            // TransformUndefinedToBaseModel.
            Pot = new Pot(tableData.Value<JToken>("pot"));
            LastPot = SharedTransformers.TransformUndefinedToBaseModel<Pot>(tableData.Value<JToken>("last_pot"));
            Status = SharedTransformers.TransformStatus(tableData.Value<string>("status"));
            // Owner goes through TransformString instead of being used as read.
            Owner = SharedTransformers.TransformString(tableData.Value<string>("owner"));
            Dealer = tableData.Value<int>("dealer");
            Sign = SharedTransformers.TransformUndefinedToBaseModel<Card>(tableData.Value<JToken>("sign"));
            Turn = tableData.Value<int>("turn");
            Vault = tableData.Value<int>("vault");
            // DeckCardCount is read from its own key and is not derived from Deck.Length.
            DeckCardCount = tableData.Value<int>("deck_card_count");
            UpdatedAt = SharedTransformers.TransformLong((JValue)tableData.Value<JToken>("updated_at"));
            IsVip = tableData.Value<bool>("is_vip");
            // Seats and sides are built only when their keys are present; otherwise the property
            // stays null.
            if (tableData.Value<JObject>("seats") != null)
            {
                TableSeats = new TableSeats(tableData.Value<JObject>("seats"));
            }

            if (tableData.Value<JObject>("sides") != null)
            {
                TableSides = new TableSides(tableData.Value<JObject>("sides"));
            }

            // A missing "deck" gives an empty array instead of null, so callers can iterate Deck
            // without a null check.
            JArray deckArray = tableData.Value<JArray>("deck");
            if (deckArray == null)
            {
                Deck = new Card[0];
            }
            else
            {
                Deck = new Card[deckArray.Count];
                for (int i = 0; i < deckArray.Count; i++)
                {
                    Deck[i] = new Card(deckArray[i]);
                }
            }

            // Users follows the same rule and becomes an empty list when "users" is missing.
            JArray usersData = tableData.Value<JArray>("users");
            if (usersData == null)
            {
                Users = new List<Profile>();
            }
            else
            {
                Users = new List<Profile>(usersData.Count);
                for (int i = 0; i < usersData.Count; i++)
                {
                    Users.Add(new Profile(usersData[i]));
                }
            }
        }

        public int Id
        {
            get; set;
        }

        public int RoomId
        {
            get;
            set;
        }

        public int Bet
        {
            get; set;
        }

        public Pot Pot
        {
            get; set;
        }

        public Pot LastPot
        {
            get; set;
        }

        /// <summary>
        /// Status is the int that TransformStatus produces from the "status" string.
        /// </summary>
        public int Status
        {
            get; set;
        }

        public string Owner
        {
            get; set;
        }

        public int Dealer
        {
            get; set;
        }

        public int Turn
        {
            get; set;
        }

        public int Vault
        {
            get; set;
        }

        public Card Sign
        {
            get; set;
        }

        public TableSides TableSides
        {
            get; set;
        }

        public TableSeats TableSeats
        {
            get; set;
        }

        public Card[] Deck
        {
            get; set;
        }

        public List<Profile> Users
        {
            get; set;
        }

        public int DeckCardCount
        {
            get; set;
        }

        public long UpdatedAt
        {
            get; set;
        }

        public int XPFactor
        {
            get; set;
        }

        public bool IsVip
        {
            get; set;
        }

        /// <summary>
        /// Only the first profile whose Id matches is removed, then the loop stops, and an unknown
        /// id leaves Users unchanged. Example: ids [a, b, a] with "a" give [b, a].
        /// </summary>
        public void RemoveUser(string userId)
        {
            for (int i = 0; i < Users.Count; i++)
            {
                if (Users[i].Id == userId)
                {
                    Users.RemoveAt(i);
                    return;
                }
            }
        }
    }
}
