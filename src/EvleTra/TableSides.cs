/*
 * Holds the four card stacks on a table's sides, built from the JSON arrays under keys "0" to "3".
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace EvleTra
{
    public class TableSides
    {
        public Stack<Card> Side0;
        public Stack<Card> Side1;
        public Stack<Card> Side2;
        public Stack<Card> Side3;

        public TableSides()
        {

        }

        /// <summary>
        /// All four arrays must be present, since each Count is read without a null check.
        /// </summary>
        public TableSides(JObject sidesData)
        {

            int i = 0;
            JArray sideData0 = sidesData.Value<JArray>("0");
            Side0 = new Stack<Card>();
            // Pushing from the last element back to the first leaves element 0 on top, e.g. [a, b,
            // c] gives Peek() == a.
            for (i = sideData0.Count - 1; i >= 0; i--)
                Side0.Push(new Card(sideData0[i]));

            JArray sideData1 = sidesData.Value<JArray>("1");
            Side1 = new Stack<Card>();
            for (i = sideData1.Count - 1; i >= 0; i--)
                Side1.Push(new Card(sideData1[i]));

            JArray sideData2 = sidesData.Value<JArray>("2");
            Side2 = new Stack<Card>();
            for (i = sideData2.Count - 1; i >= 0; i--)
                Side2.Push(new Card(sideData2[i]));

            JArray sideData3 = sidesData.Value<JArray>("3");
            Side3 = new Stack<Card>();
            for (i = sideData3.Count - 1; i >= 0; i--)
                Side3.Push(new Card(sideData3[i]));
        }
    }
}
