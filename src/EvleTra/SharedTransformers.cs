namespace EvleTra
{
    using System;

    using Newtonsoft.Json.Linq;

    /// <summary>
    ///     The shared transformers.
    /// </summary>
    public class SharedTransformers
    {
        /// <summary>
        /// The transform status.
        /// </summary>
        /// <param name="status">
        /// The status.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public static int TransformStatus(string status)
        {
            // Maps the server's text status to a small integer: "not_started" gives 0, "inplay"
            // gives 1, and anything else, including null, gives 2.
            if (status == "not_started")
            {
                return 0;
            }
            if (status == "inplay")
            {
                return 1;
            }

            return 2;

        }
        /// <summary>
        /// The transform string.
        /// </summary>
        /// <param name="str">
        /// The str.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string TransformString(string str)
        {
            // The server can send the literal text "undefined" for a missing value, so that text
            // is treated the same as null.
            if (str != null && str != "undefined")
            {
                return str;
            }

            return null;
        }

        /// <summary>
        /// The transform int.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public static int TransformInt(JValue value)
        {
            // A missing token and a JSON undefined both read as 0, so a caller cannot tell an
            // absent value from a real zero.
            if (value == null)
            {
                return 0;
            }
            if (value.Type == JTokenType.Undefined)
            {
                return 0;
            }
            // Convert.ToInt32 accepts any convertible value, so a long or a numeric string from
            // JSON also works; it throws OverflowException outside the Int32 range and
            // FormatException for text that is not a number.
            return Convert.ToInt32(value.Value);
        }

        /// <summary>
        /// The transform long.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="long"/>.
        /// </returns>
        public static long TransformLong(JValue value)
        {
            if (value == null)
            {
                return 0;
            }
            if (value.Type == JTokenType.Undefined)
            {
                return 0;
            }
            // This is a cast from object, not a conversion, so it works only when the boxed value
            // is already a long; JSON integers in Int64 range parse as long, but a float or string
            // value would throw InvalidCastException.
            return (long)value.Value;
        }

        /// <summary>
        /// The transform card.
        /// </summary>
        /// <param name="cardData">
        /// The card data.
        /// </param>
        /// <returns>
        /// The <see cref="Card"/>.
        /// </returns>
        public static Card TransformCard(JObject cardData)
        {
            // A null card object gives a null Card instead of throwing, so callers must handle
            // null.
            if (cardData == null)
            {
                return null;
            }

            return new Card(cardData);
        }

        /// <summary>
        /// The transform undefined.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <typeparam name="T">
        /// </typeparam>
        /// <returns>
        /// The <see cref="T"/>.
        /// </returns>
        public static T TransformUndefinedToBaseModel<T>(JToken data) where T : BaseModel, new()
        {
            if (data == null)
            {
                return null;
            }

            // A primitive token, such as the text "undefined" sent in place of an object, comes
            // back here as a JValue and yields null, so SetData only ever runs on a container
            // token.
            var value = data.Value<object>();

            if (value is JValue)
            {
                return null;
            }

            var obj = new T();

            obj.SetData(data);

            return obj;
        }

        /// <summary>
        /// The transform undefined.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <typeparam name="T">
        /// </typeparam>
        /// <returns>
        /// The <see cref="T"/>.
        /// </returns>
        public static T TransformUndefined<T>(JToken data)
        {
            if (data == null)
            {
                return default(T);
            }
            // A JSON undefined gives default(T) (0, false or null), the same result as a missing
            // token.
            if (data.Type == JTokenType.Undefined)
            {
                return default(T);
            }
            return data.Value<T>();
        }

        /// <summary>
        /// The transform command type.
        /// </summary>
        /// <param name="cmd">
        /// The cmd.
        /// </param>
        /// <returns>
        /// The <see cref="OKConstants.PlayCommandType"/>.
        /// </returns>
        public static OKConstants.PlayCommandType TransformCommandType(string cmd)
        {
            // Null or empty command text maps to ThrowCard, the same result as "throw_card", but
            // unknown non-empty text throws.
            if (string.IsNullOrEmpty(cmd))
            {
                return OKConstants.PlayCommandType.ThrowCard;
            }
            switch (cmd)
            {
                case "get_card_deck":
                    {
                        return OKConstants.PlayCommandType.GetCardDeck;
                    }

                case "get_card_left":
                    {
                        return OKConstants.PlayCommandType.GetCardLeft;
                    }

                case "throw_card":
                    {
                        return OKConstants.PlayCommandType.ThrowCard;
                    }

                case "finish":
                    {
                        return OKConstants.PlayCommandType.Finish;
                    }

                default:
                    {
                        throw new ArgumentOutOfRangeException("PlayCommandType");
                    }
            }
        }
        /// <summary>
        /// The transform currency.
        /// </summary>
        /// <param name="cmd">
        /// The cmd.
        /// </param>
        /// <returns>
        /// The <see cref="OKConstants.Currency"/>.
        /// </returns>
        public static OKConstants.Currency TransformCurrency(string cmd)
        {
            // Unknown text, "undefined" and null all map to Currency.None, so this never throws.
            switch (cmd)
            {
                case "coin":
                    {
                        return OKConstants.Currency.Coin;
                    }

                case "gem":
                    {
                        return OKConstants.Currency.Gem;
                    }

                case "iap":
                    {
                        return OKConstants.Currency.IAP;
                    }

                case "undefined":
                    {
                        return OKConstants.Currency.None;
                    }

                default:
                    {
                        return OKConstants.Currency.None;
                    }
            }
        }

        /// <summary>
        /// The transform vip amount type.
        /// </summary>
        /// <param name="cmd">
        /// The cmd.
        /// </param>
        /// <returns>
        /// The <see cref="OKConstants.VIPAmountType"/>.
        /// </returns>
        public static OKConstants.VIPAmountType TransformVIPAmountType(string cmd)
        {
            // Any code other than "d", "w" or "m", including null, falls back to Daily.
            switch (cmd)
            {
                case "d":
                    {
                        return OKConstants.VIPAmountType.Daily;
                    }

                case "w":
                    {
                        return OKConstants.VIPAmountType.Weekly;
                    }

                case "m":
                    {
                        return OKConstants.VIPAmountType.Monthly;
                    }

                default:
                    {
                        return OKConstants.VIPAmountType.Daily;
                    }
            }
        }

        /// <summary>
        /// The transform section type.
        /// </summary>
        /// <param name="cmd">
        /// The cmd.
        /// </param>
        /// <returns>
        /// The <see cref="OKConstants.SectionType"/>.
        /// </returns>
        public static OKConstants.SectionType TransformSectionType(string cmd)
        {
            // Unlike the currency mapping, unknown or null text throws here, so the server must
            // send one of the listed codes.
            switch (cmd)
            {
                case "gem":
                    {
                        return OKConstants.SectionType.Gem;
                    }

                case "coin":
                    {
                        return OKConstants.SectionType.Coin;
                    }

                case "vip":
                    {
                        return OKConstants.SectionType.Vip;
                    }

                case "pot":
                    {
                        return OKConstants.SectionType.Pot;
                    }

                case "campaign":
                    {
                        return OKConstants.SectionType.Campaign;
                    }
                case "item":
                    {
                        return OKConstants.SectionType.Item;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("SectionType");
                    }
            }
        }

        /// <summary>
        /// The transform item category.
        /// </summary>
        /// <param name="cat">
        /// The cat.
        /// </param>
        /// <returns>
        /// The <see cref="OKConstants.ItemCategory"/>.
        /// </returns>
        public static OKConstants.ItemCategory TransformItemCategory(string cat)
        {
            // Unknown or null category text maps to Food, so a new server category shows up as
            // Food instead of failing.
            switch (cat)
            {
                case "cue":
                    {
                        return OKConstants.ItemCategory.Cue;
                    }

                case "card":
                    {
                        return OKConstants.ItemCategory.Card;
                    }

                case "food":
                    {
                        return OKConstants.ItemCategory.Food;
                    }

                case "drink":
                    {
                        return OKConstants.ItemCategory.Drink;
                    }

                case "tobacco":
                    {
                        return OKConstants.ItemCategory.Tobacco;
                    }

                case "flirt":
                    {
                        return OKConstants.ItemCategory.Flirt;
                    }
                case "luxury":
                    {
                        return OKConstants.ItemCategory.Luxury;
                    }

                case "entertainment":
                    {
                        return OKConstants.ItemCategory.Entertainment;
                    }

                case "luck":
                    {
                        return OKConstants.ItemCategory.Luck;
                    }

                case "pot":
                    {
                        return OKConstants.ItemCategory.Pot;
                    }

                default:
                    {
                        return OKConstants.ItemCategory.Food;
                    }
            }
        }

        /// <summary>
        /// The transform pot reward type.
        /// </summary>
        /// <param name="rewardType">
        /// The reward type.
        /// </param>
        /// <returns>
        /// The <see cref="OKConstants.PotRewardType"/>.
        /// </returns>
        public static OKConstants.PotRewardType TransformPotRewardType(string rewardType)
        {
            // Unknown or null reward text maps to Coin.
            switch (rewardType)
            {
                case "coin":
                    {
                        return OKConstants.PotRewardType.Coin;
                    }

                case "gem":
                    {
                        return OKConstants.PotRewardType.Gem;
                    }

                case "item":
                    {
                        return OKConstants.PotRewardType.Item;
                    }

                case "vip":
                    {
                        return OKConstants.PotRewardType.VIP;
                    }

                default:
                    {
                        return OKConstants.PotRewardType.Coin;
                    }
            }
        }

        /// <summary>
        /// The transform state type.
        /// </summary>
        /// <param name="cmd">
        /// The cmd.
        /// </param>
        /// <returns>
        /// The <see cref="OKConstants.DBStateType"/>.
        /// </returns>
        public static OKConstants.DBStateType TransformStateType(string cmd)
        {
            // Unknown text throws; the exception names "SectionType" even though this maps
            // DBStateType.
            switch (cmd)
            {
                case "bonus":
                    {
                        return OKConstants.DBStateType.Bonus;
                    }

                case "time":
                    {
                        return OKConstants.DBStateType.Time;
                    }

                case "match_count":
                    {
                        return OKConstants.DBStateType.MatchCount;
                    }

                default:
                    {
                        throw new ArgumentOutOfRangeException("SectionType");
                    }
            }
        }

        /// <summary>
        /// The transform message type.
        /// </summary>
        /// <param name="cmd">
        /// The cmd.
        /// </param>
        /// <returns>
        /// The <see cref="OKConstants.MessageType"/>.
        /// </returns>
        public static OKConstants.MessageType TransformMessageType(string cmd)
        {
            // Any type other than "emoji", including null, is treated as Text.
            switch (cmd)
            {
                case "text":
                    {
                        return OKConstants.MessageType.Text;
                    }

                case "emoji":
                    {
                        return OKConstants.MessageType.Emoji;
                    }

                default:
                    {
                        return OKConstants.MessageType.Text;
                    }
            }
        }
    }
}
