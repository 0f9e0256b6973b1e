// The game server stand-in: the shop catalogue and purchases, items, gifts, pots and the
// gem-to-coin exchange.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// One product of the shop.
    /// </summary>
    public class ProductDef
    {
        public string Id;
        public string Section;
        public string Title;
        public string CostType;
        public int Cost;
        public int Amount;
        public int ItemId;
        public string AmountType;
        public int LevelLimit;
        public bool Vip;
        public int[] Contents = new int[0];
    }

    public partial class ServerState
    {
        public static readonly ProductDef[] Products =
        {
            new ProductDef { Id = "gem_100", Section = "gem", Title = "100 ELMAS", CostType = "iap", Cost = 10, Amount = 100 },
            new ProductDef { Id = "gem_500", Section = "gem", Title = "500 ELMAS", CostType = "iap", Cost = 40, Amount = 500 },
            new ProductDef { Id = "coin_5000", Section = "coin", Title = "5.000 ALTIN", CostType = "gem", Cost = 50, Amount = 5000 },
            new ProductDef { Id = "coin_25000", Section = "coin", Title = "25.000 ALTIN", CostType = "gem", Cost = 200, Amount = 25000 },
            new ProductDef { Id = "pot_1", Section = "pot", Title = "KÜÇÜK ÇANAK", CostType = "gem", Cost = 10, Amount = 1, ItemId = 5 },
            new ProductDef { Id = "pot_2", Section = "pot", Title = "ORTA ÇANAK", CostType = "gem", Cost = 25, Amount = 1, ItemId = 6 },
            new ProductDef { Id = "pot_3", Section = "pot", Title = "BÜYÜK ÇANAK", CostType = "gem", Cost = 50, Amount = 1, ItemId = 7 },
            new ProductDef { Id = "vip_d", Section = "vip", Title = "1 GÜN VIP", CostType = "coin", Cost = 20000, Amount = 1, AmountType = "d" },
            new ProductDef { Id = "vip_w", Section = "vip", Title = "1 HAFTA VIP", CostType = "gem", Cost = 100, Amount = 1, AmountType = "w" },
            new ProductDef { Id = "vip_m", Section = "vip", Title = "1 AY VIP", CostType = "gem", Cost = 300, Amount = 1, AmountType = "m" },
            new ProductDef { Id = "premium_10", Section = "item", Title = "Altın Istaka", CostType = "gem", Cost = 100, LevelLimit = 5, Contents = new[] { 3 } },
            new ProductDef { Id = "premium_11", Section = "item", Title = "Gece Taşı", CostType = "gem", Cost = 50, Vip = true, Contents = new[] { 17 } },
            new ProductDef { Id = "premium_12", Section = "item", Title = "Usta Seti", CostType = "coin", Cost = 20000, LevelLimit = 3, Contents = new[] { 2, 18 } },
            new ProductDef { Id = "campaign_1", Section = "campaign", Title = "HOŞ GELDİN PAKETİ", CostType = "iap", Cost = 5, Contents = new int[0] }
        };

        static readonly (string Type, int Amount)[] CampaignContents = { ("gem", 100), ("coin", 10000), ("vip", 86400) };

        static JsonObject ProductJson(ProductDef p)
        {
            JsonObject o = new JsonObject { ["id"] = p.Id, ["title"] = p.Title, ["cost"] = p.Cost, ["cost_type"] = p.CostType, ["amount"] = p.Amount };
            if (p.ItemId != 0)
            {
                o["item_id"] = p.ItemId;
            }
            return o;
        }

        JsonObject CampaignJson()
        {
            JsonArray contents = new JsonArray();
            foreach (var c in CampaignContents)
            {
                contents.Add(new JsonObject { ["type"] = c.Type, ["amount"] = c.Amount });
            }
            return new JsonObject
            {
                ["product_id"] = "campaign_1", ["title"] = "HOŞ GELDİN PAKETİ", ["description"] = "100 elmas, 10.000 altın ve 1 gün VIP",
                ["discount"] = 50, ["img_url"] = "https://cdn.example/ok/shop/campaign_1.png", ["ends_at"] = (Now() / 86400 + 2) * 86400, ["contents"] = contents
            };
        }

        /// <summary>
        /// The shop as LoadIAPProducts reads it, for one player (owned items, the campaign until bought).
        /// </summary>
        public JsonObject ShopJson(User u)
        {
            JsonArray sections = new JsonArray();
            foreach (string type in new[] { "gem", "coin", "pot" })
            {
                sections.Add(new JsonObject
                {
                    ["type"] = type, ["header"] = type == "gem" ? "ELMAS" : type == "coin" ? "ALTIN" : "ÇANAK",
                    ["products"] = new JsonArray(Products.Where(p => p.Section == type).Select(p => (JsonNode)ProductJson(p)).ToArray())
                });
            }
            JsonArray vip = new JsonArray();
            foreach (ProductDef p in Products.Where(p => p.Section == "vip"))
            {
                JsonObject o = ProductJson(p);
                o["amount_type"] = p.AmountType;
                o["bonuses"] = new JsonArray(new JsonObject { ["type"] = "coin", ["amount"] = VipBonus(p) });
                vip.Add(o);
            }
            JsonArray items = new JsonArray();
            foreach (ProductDef p in Products.Where(p => p.Section == "item"))
            {
                items.Add(new JsonObject
                {
                    ["id"] = p.Id, ["title"] = p.Title, ["cost"] = p.Cost, ["cost_type"] = p.CostType, ["level_limit"] = p.LevelLimit, ["is_vip"] = p.Vip,
                    ["is_owned"] = u != null && p.Contents.All(i => u.Inventory.ContainsKey(i)),
                    ["contents"] = new JsonArray(p.Contents.Select(i => (JsonNode)i).ToArray())
                });
            }
            return new JsonObject
            {
                ["sections"] = sections, ["vip"] = vip,
                ["items"] = new JsonArray(new JsonObject { ["header"] = "ÖZEL EŞYALAR", ["products"] = items }),
                ["extra"] = new JsonObject
                {
                    ["img_base_url"] = "https://cdn.example/ok/shop/", ["icon_base_url"] = "https://cdn.example/ok/shop/icons/",
                    ["best_value"] = "gem_500", ["most_popular"] = "vip_w"
                },
                ["campaign"] = u != null && u.CampaignBought ? "undefined" : CampaignJson()
            };
        }

        static int VipBonus(ProductDef p)
        {
            return p.AmountType == "d" ? 1000 : p.AmountType == "w" ? 10000 : 50000;
        }

        static long VipSeconds(ProductDef p)
        {
            return p.Amount * (p.AmountType == "d" ? 86400L : p.AmountType == "w" ? 7 * 86400L : 30 * 86400L);
        }

        public void AddItem(User u, int itemId, int count)
        {
            int have;
            u.Inventory.TryGetValue(itemId, out have);
            u.Inventory[itemId] = have + count;
        }

        void ExtendVip(User u, long seconds)
        {
            u.VipEndsAt = Math.Max(u.VipEndsAt, Now()) + seconds;
        }

        bool HandleShop(Session s, User u, string name, JsonObject d)
        {
            switch (name)
            {
                case "store_purchase":
                    StorePurchase(s, u, Products.FirstOrDefault(p => p.Id == (string)d["product_id"]));
                    return true;
                case "iap_purchase":
                    IapPurchase(s, u, Products.FirstOrDefault(p => p.Id == (string)d["product_id"]), (string)d["corr_id"], (string)d["receipt"]);
                    return true;
                case "convert_gem_to_coin":
                    int gem = (int)d["gem"];
                    if (gem <= 0 || u.Gem < gem)
                    {
                        Fail(s, name, "insufficient_gem");
                        return true;
                    }
                    u.Gem -= gem;
                    u.Coin += gem * Settings.CoinsPerGem;
                    Ok(s, name, new JsonObject { ["gem"] = u.Gem, ["coin"] = u.Coin, ["delta_gem"] = -gem, ["delta_coin"] = gem * Settings.CoinsPerGem });
                    return true;
                case "select_item":
                    ItemDef sel = Item((int)d["item_id"]);
                    int owned;
                    if (sel == null || !u.Inventory.TryGetValue(sel.Id, out owned) || owned <= 0 || sel.Category == "pot")
                    {
                        Fail(s, name, "not_owned");
                        return true;
                    }
                    if (sel.Category == "cue")
                    {
                        u.CueId = sel.Id;
                    }
                    else if (sel.Category == "card")
                    {
                        u.CardId = sel.Id;
                    }
                    else
                    {
                        u.SelectedItemId = sel.Id;
                    }
                    Ok(s, name, sel.Json(owned));
                    if (u.Table != null)
                    {
                        ToTable(u.Table, u, "item_changed", x => new JsonObject { ["user_id"] = u.Id, ["item"] = sel.Json(owned) });
                    }
                    return true;
                case "upgrade_item":
                    Upgrade(s, u, Item((int)d["item_id"]));
                    return true;
                case "send_gift":
                    SendGift(s, u, FindUser((string)d["to_id"]), Item((int)d["item_id"]));
                    return true;
                case "break_pot":
                    BreakPot(s, u, (int)d["type"]);
                    return true;
            }
            return false;
        }

        void StorePurchase(Session s, User u, ProductDef p)
        {
            const string name = "store_purchase";
            if (p == null || p.CostType == "iap")
            {
                Fail(s, name, "product_not_found");
                return;
            }
            if (p.Section == "item" && u.Level < p.LevelLimit)
            {
                Fail(s, name, "insufficient_level");
                return;
            }
            if (p.Section == "item" && p.Vip && !u.IsVip)
            {
                Fail(s, name, "not_vip");
                return;
            }
            if (!Afford(s, name, u, p.CostType, p.Cost))
            {
                return;
            }
            Pay(u, p.CostType, p.Cost);
            JsonObject o = new JsonObject { ["type"] = p.Section };
            switch (p.Section)
            {
                case "coin":
                    u.Coin += p.Amount;
                    break;
                case "pot":
                    AddItem(u, p.ItemId, p.Amount);
                    o["pot_type"] = p.ItemId - 4;
                    break;
                case "vip":
                    ExtendVip(u, VipSeconds(p));
                    u.Coin += VipBonus(p);
                    o["vip_ends_at"] = u.VipEndsAt;
                    break;
                case "item":
                    foreach (int i in p.Contents)
                    {
                        AddItem(u, i, 1);
                    }
                    o["contents"] = new JsonArray(p.Contents.Select(i => (JsonNode)i).ToArray());
                    o["delta_coin"] = p.CostType == "coin" ? p.Cost : 0;
                    o["delta_gem"] = p.CostType == "gem" ? p.Cost : 0;
                    break;
            }
            o["coin"] = u.Coin;
            o["gem"] = u.Gem;
            Ok(s, name, o);
        }

        /// <summary>
        /// A real-money purchase: the receipt is taken as the store's word (the billing stand-in
        /// sends one only when a test set it to pay); each transaction counts once.
        /// </summary>
        void IapPurchase(Session s, User u, ProductDef p, string corrId, string receipt)
        {
            const string name = "iap_purchase";
            if (p == null || p.CostType != "iap")
            {
                Fail(s, name, "product_not_found");
                return;
            }
            if (string.IsNullOrEmpty(receipt) || string.IsNullOrEmpty(corrId))
            {
                Fail(s, name, "invalid_receipt");
                return;
            }
            if (!Purchases.Add(corrId))
            {
                Fail(s, name, "already_processed");
                return;
            }
            JsonObject o = new JsonObject { ["type"] = p.Section };
            if (p.Section == "campaign")
            {
                foreach (var c in CampaignContents)
                {
                    if (c.Type == "gem")
                    {
                        u.Gem += c.Amount;
                    }
                    else if (c.Type == "coin")
                    {
                        u.Coin += c.Amount;
                    }
                    else
                    {
                        ExtendVip(u, c.Amount);
                    }
                }
                u.CampaignBought = true;
                o["campaign"] = CampaignJson();
            }
            else
            {
                u.Gem += p.Amount;
            }
            o["coin"] = u.Coin;
            o["gem"] = u.Gem;
            Ok(s, name, o);
        }

        void Upgrade(Session s, User u, ItemDef item)
        {
            const string name = "upgrade_item";
            int count;
            if (item == null || item.UpgradeTo == 0 || !u.Inventory.TryGetValue(item.Id, out count) || count < item.RequiredCount)
            {
                Fail(s, name, "cannot_upgrade");
                return;
            }
            if (!Afford(s, name, u, item.UpgradeCostType, item.UpgradeCost))
            {
                return;
            }
            Pay(u, item.UpgradeCostType, item.UpgradeCost);
            u.Inventory[item.Id] = count - item.RequiredCount;
            if (u.Inventory[item.Id] == 0 && (u.CueId == item.Id || u.CardId == item.Id))
            {
                u.Inventory[item.Id] = 1;
            }
            AddItem(u, item.UpgradeTo, 1);
            Ok(s, name, new JsonObject { ["high_level"] = Item(item.UpgradeTo).Json(1), ["low_level"] = item.Json(u.Inventory[item.Id]) });
        }

        void SendGift(Session s, User u, User to, ItemDef item)
        {
            const string name = "send_gift";
            if (to == null || item == null || item.Category == "pot")
            {
                Fail(s, name, "not_found");
                return;
            }
            if (item.Vip && !u.IsVip)
            {
                Fail(s, name, "not_vip");
                return;
            }
            if (!Afford(s, name, u, item.CostType, item.Cost))
            {
                return;
            }
            Pay(u, item.CostType, item.Cost);
            AddItem(to, item.Id, 1);
            if (item.Wearable)
            {
                to.SelectedItemId = item.Id;
            }
            Ok(s, name, item.Json(1));
            JsonObject gift = new JsonObject { ["user_info"] = ProfileJson(u, null), ["to_id"] = to.Id, ["item"] = item.Json(1) };
            if (u.Table != null && u.Table.Users.Contains(to))
            {
                ToTable(u.Table, null, "received_gift", x => gift.DeepClone());
            }
            else
            {
                Push(to, "received_gift", gift);
            }
        }

        void BreakPot(Session s, User u, int type)
        {
            const string name = "break_pot";
            int potId = 4 + type;
            int have;
            if (type < 1 || type > 3 || !u.Inventory.TryGetValue(potId, out have) || have <= 0)
            {
                Fail(s, name, "no_pot");
                return;
            }
            u.Inventory[potId] = have - 1;
            JsonArray rewards = new JsonArray();
            int coin = (500 + Rng.Next(1500)) * type;
            u.Coin += coin;
            rewards.Add(new JsonObject { ["type"] = "coin", ["amount"] = coin, ["count"] = 1 });
            ItemDef[] gifts = Catalog.Where(i => i.Wearable && !i.Vip).ToArray();
            ItemDef gift = gifts[Rng.Next(gifts.Length)];
            int count = type;
            AddItem(u, gift.Id, count);
            rewards.Add(new JsonObject { ["type"] = "item", ["count"] = count, ["item"] = gift.Json(count) });
            if (type == 3)
            {
                u.Gem += 5;
                rewards.Add(new JsonObject { ["type"] = "gem", ["amount"] = 5, ["count"] = 1 });
            }
            Ok(s, name, new JsonObject { ["pot_type"] = type, ["rewards"] = rewards });
        }

        /// <summary>
        /// The pot rewards as the config's pot_reward_data lists them (what BreakPot gives).
        /// </summary>
        public static JsonArray PotRewardData()
        {
            JsonArray a = new JsonArray();
            for (int type = 1; type <= 3; type++)
            {
                JsonArray data = new JsonArray
                {
                    new JsonObject { ["type"] = "coin", ["data"] = new JsonObject { ["min_count"] = 500 * type, ["max_count"] = 2000 * type } },
                    new JsonObject { ["type"] = "gift", ["data"] = new JsonObject { ["min_count"] = type, ["max_count"] = type } }
                };
                a.Add(new JsonObject { ["id"] = 4 + type, ["data"] = data });
            }
            return a;
        }
    }
}
