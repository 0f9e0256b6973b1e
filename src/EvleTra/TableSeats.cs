/*
 * Holds the four seats of a table, each a Player or null, and answers whether a given user id sits
 * in any of them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class TableSeats
    {
        public Player Seat0;
        public Player Seat1;
        public Player Seat2;
        public Player Seat3;

        public TableSeats()
        {

        }


        public TableSeats(JToken seatsDataJT)
        {
            JObject obj = seatsDataJT.Value<JObject>();
            // Seats are read from string keys "0" to "3"; a seat whose value comes back null stays
            // empty.
            Seat0 = SharedTransformers.TransformUndefinedToBaseModel<Player>(obj.Value<JToken>("0"));
            Seat1 = SharedTransformers.TransformUndefinedToBaseModel<Player>(obj.Value<JToken>("1"));
            Seat2 = SharedTransformers.TransformUndefinedToBaseModel<Player>(obj.Value<JToken>("2"));
            Seat3 = SharedTransformers.TransformUndefinedToBaseModel<Player>(obj.Value<JToken>("3"));
        }

        /// <summary>
        /// Checks the seats in order 0 to 3, skipping empty ones, and returns true on the first Id
        /// that matches.
        /// </summary>
        public bool HasSeat(string userId)
        {
            if (Seat0 != null)
                if (Seat0.Id == userId)
                    return true;
            if (Seat1 != null)
                if (Seat1.Id == userId)
                    return true;
            if (Seat2 != null)
                if (Seat2.Id == userId)
                    return true;
            if (Seat3 != null)
                if (Seat3.Id == userId)
                    return true;
            return false;
        }
        
    }
}
