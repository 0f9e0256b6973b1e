/*
 * Shop categories are built from a JSON array of category objects, each turned into an
 * ItemCategory with its items and a fixed display title chosen by type. GiftsCategory either keeps
 * the categories in the order they arrive or, when grouping, folds every category that is neither
 * Card nor Cue into one gifts category. In both layouts Data[0] is an empty ItemCategory, and the
 * real categories start at index 1. UpgradeItemData and ConvertGemData are small readers for two
 * other reply shapes.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Item = EvleTra.Item;

namespace EvleTra
{
    public class GiftsCategory
    {
        public GiftsCategory(JToken catDataJT)
        {
            JArray dt = catDataJT.Value<JArray>();
            CreateGifts(dt);
        }

        public GiftsCategory(JToken catDataJT, bool groupGifts)
        {
            JArray dt = catDataJT.Value<JArray>();
            if (groupGifts)
            {
                GroupGifts(dt);
            }
            else
            {
                CreateGifts(dt);
            }
        }


        /// <summary>
        /// Data[0] is always the placeholder from the parameterless ItemCategory constructor, so
        /// its Items is null.
        /// </summary>
        public ItemCategory[] Data;



        private void CreateGifts(JArray dt)
        {
            // The array is one slot longer than the input: 3 categories give a Data of length 4
            // with the inputs at 1..3, and an empty array gives only the placeholder.
            Data = new ItemCategory[dt.Count + 1];
            Data[0] = new ItemCategory();
            for (int i = 0; i < dt.Count; i++)
            {
                Data[i + 1] = new ItemCategory(dt[i]);
            }
        }

        /// <summary>
        /// Example: input [Drink(a, b), Cue(c), Food(d with IsVip)] gives Data = [placeholder,
        /// gifts(d, a, b), Cue(c)].
        /// </summary>
        private void GroupGifts(JArray dt)
        {
            var data = new List<ItemCategory>();
            data.Add(new ItemCategory());
            var gifts = new ItemCategory();
            gifts.Title = "HEDİYELER";
            gifts.Type = OKConstants.ItemCategory.Gifts;
            var giftList = new List<Item>();
            for (int i = 0; i < dt.Count; i++)
            {
                var cat = new ItemCategory(dt[i]);
                switch (cat.Type)
                {
                    case OKConstants.ItemCategory.Card:
                        data.Add(cat);
                        break;
                    case OKConstants.ItemCategory.Cue:
                        data.Add(cat);
                        break;
                    default:
                        giftList.AddRange(cat.Items.ToList());
                        break;
                }
            }

            // OrderByDescending is a stable sort, so VIP items come first and each group keeps its
            // input order.
            gifts.Items = giftList.OrderByDescending(x => x.IsVip).ToArray();
            // It is inserted at index 1 after the loop, so the gifts category sits right after the
            // placeholder and ahead of the Card and Cue categories, which keep their input order.
            data.Insert(1, gifts);
            Data = data.ToArray();
        }
    }

    public class ItemCategory
    {
        public ItemCategory(JToken itemCatDataJT)
        {
            Type = SharedTransformers.TransformItemCategory(itemCatDataJT.Value<string>("type"));
            JArray arr = itemCatDataJT.Value<JArray>("items");
            Items = new Item[arr.Count];
            for (int i = 0; i < arr.Count; i++)
            {
                Items[i] = SharedTransformers.TransformUndefinedToBaseModel<Item>(arr[i]);
            }

            // Types not listed here, Gifts among them, leave Title null, because this constructor
            // sets no default.
            switch (Type)
            {
                case OKConstants.ItemCategory.Cue:
                    Title = "ISTAKA";
                    break;
                case OKConstants.ItemCategory.Card:
                    Title = "TAŞ";
                    break;
                case OKConstants.ItemCategory.Drink:
                    Title = "İÇECEK";
                    break;
                case OKConstants.ItemCategory.Entertainment:
                    Title = "EĞLENCE";
                    break;
                case OKConstants.ItemCategory.Flirt:
                    Title = "FLÖRT";
                    break;
                case OKConstants.ItemCategory.Food:
                    Title = "YİYECEK";
                    break;
                case OKConstants.ItemCategory.Luck:
                    Title = "ŞANS";
                    break;
                case OKConstants.ItemCategory.Luxury:
                    Title = "LÜKS";
                    break;
                case OKConstants.ItemCategory.Pot:
                    Title = "ÇANAK";
                    break;
                case OKConstants.ItemCategory.Tobacco:
                    Title = "TÜTÜN";
                    break;
            }
        }

        /// <summary>
        /// This constructor builds the index-0 placeholder and the gifts group, and the gifts group
        /// then sets its own Items and Title.
        /// </summary>
        public ItemCategory()
        {
            Items = null;
            Title = string.Empty;
        }

        public Item[] Items
        {
            get; set;
        }

        public OKConstants.ItemCategory Type
        {
            get; set;
        }

        public string Title
        {
            get; set;
        }
    }

    public class UpgradeItemData
    {
        /// <summary>
        /// Both levels are read as full Items from the "high_level" and "low_level" objects.
        /// </summary>
        public UpgradeItemData(JToken itemDataJT)
        {
            HighLevel = new Item(itemDataJT.Value<JToken>("high_level"));
            LowLevel = new Item(itemDataJT.Value<JToken>("low_level"));
        }

        public Item LowLevel
        {
            get; set;
        }

        public Item HighLevel
        {
            get; set;
        }
    }

    public class ConvertGemData
    {
        public ConvertGemData(JToken cData)
        {
            Gem = cData.Value<int>("gem");
            DeltaGem = cData.Value<int>("delta_gem");
            Coin = cData.Value<int>("coin");
            DeltaCoin = cData.Value<int>("delta_coin");
        }

        public int Gem
        {
            get; set;
        }

        public int Coin
        {
            get; set;
        }

        public int DeltaCoin
        {
            get; set;
        }

        public int DeltaGem
        {
            get; set;
        }
    }
}
