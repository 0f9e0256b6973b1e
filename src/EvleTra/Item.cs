/*
 * Item maps one shop or inventory entry from a JSON object, and categories, profiles and upgrade
 * data all build it. Map serves both the JToken constructor and SetData. It reads currencies and
 * the category through SharedTransformers, and several counts and flags through
 * TransformUndefined. After the read, three fixed ids have their Title replaced.
 */
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class Item : BaseModel
    {
        public Item()
        {
        }

        public Item(JToken itemDataJT)
        {
            Map(itemDataJT);
        }

        public int Id
        {
            get; set;
        }

        public string Title
        {
            get; set;
        }

        public OKConstants.Currency CostType
        {
            get; set;
        }

        public int Cost
        {
            get; set;
        }

        /// <summary>
        /// Category is read from "category_type" with the same transformer that ItemCategory uses
        /// for its own "type".
        /// </summary>
        public OKConstants.ItemCategory Category
        {
            get; set;
        }

        public bool Expirable
        {
            get; set;
        }

        public bool Upgradeable
        {
            get; set;
        }

        public bool Wearable
        {
            get; set;
        }

        public int ExpireCount
        {
            get; set;
        }

        public int RemainingCount
        {
            get; set;
        }

        public int RequiredCount
        {
            get; set;
        }

        public int ItemCount
        {
            get; set;
        }

        public int ItemLevel
        {
            get; set;
        }

        public string ImgUrl
        {
            get; set;
        }

        public bool IsEquipped
        {
            get; set;
        }

        public OKConstants.Currency UpgradeCostType
        {
            get; set;
        }

        public int UpgradeCost
        {
            get; set;
        }

        public bool IsPresentable
        {
            get; set;
        }

        public bool IsNew
        {
            get; set;
        }

        /// <summary>
        /// GiftsCategory.GroupGifts sorts on IsVip to put VIP gifts first.
        /// </summary>
        public bool IsVip
        {
            get; set;
        }

        public override void SetData(JToken itemDataJT)
        {
            Map(itemDataJT);
        }

        /// <summary>
        /// Keys read with a direct Value&lt;T&gt; come back as 0, false or null when they are
        /// missing, as Newtonsoft does for an absent key; keys read through TransformUndefined take
        /// whatever that helper returns.
        /// </summary>
        private void Map(JToken itemDataJT)
        {
            // Id is read directly, so a missing "id" gives 0 and none of the title overrides below
            // apply.
            Id = itemDataJT.Value<int>("id");
            Title = itemDataJT.Value<string>("title");
            CostType = SharedTransformers.TransformCurrency(itemDataJT.Value<string>("cost_type"));
            Cost = SharedTransformers.TransformUndefined<int>(itemDataJT.Value<JToken>("cost"));
            Category = SharedTransformers.TransformItemCategory(itemDataJT.Value<string>("category_type"));
            Expirable = itemDataJT.Value<bool>("expirable");
            Upgradeable = itemDataJT.Value<bool>("upgradeable");
            Wearable = itemDataJT.Value<bool>("wearable");
            ExpireCount = SharedTransformers.TransformUndefined<int>(itemDataJT.Value<JToken>("expire_count"));
            RemainingCount = SharedTransformers.TransformUndefined<int>(itemDataJT.Value<JToken>("remaining_count"));
            RequiredCount = SharedTransformers.TransformUndefined<int>(itemDataJT.Value<JToken>("required_count"));
            ItemCount = SharedTransformers.TransformUndefined<int>(itemDataJT.Value<JToken>("item_count"));
            ItemLevel = SharedTransformers.TransformUndefined<int>(itemDataJT.Value<JToken>("item_level"));
            ImgUrl = itemDataJT.Value<string>("img_url");
            UpgradeCostType = SharedTransformers.TransformCurrency(itemDataJT.Value<string>("upgrade_cost_type"));
            UpgradeCost = SharedTransformers.TransformUndefined<int>(itemDataJT.Value<JToken>("upgrade_cost"));
            IsPresentable = SharedTransformers.TransformUndefined<bool>(itemDataJT.Value<JToken>("is_presentable"));
            IsNew = SharedTransformers.TransformUndefined<bool>(itemDataJT.Value<JToken>("is_new"));
            IsVip = itemDataJT.Value<bool>("is_vip");
            // This runs after Title is read, so for ids 5, 6 and 7 the title from the JSON is
            // always overwritten; the three strings match the ones Pot.GetPotTitle returns for
            // PotType L1, L2 and L3.
            if (Id == 5)
            {
                Title = "KÜÇÜK ÇANAK";
            }
            else if (Id == 6)
            {
                Title = "ORTA ÇANAK";
            }
            else if (Id == 7)
            {
                Title = "BÜYÜK ÇANAK";
            }
        }
    }
}
