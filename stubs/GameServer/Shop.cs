// Stand-in for the game's server: the store. API keys bound to players (Player/CreateApiKey), the catalogue of
// catalogue.json (Shop/CategoriesList, ArticlesListBy*), purchases (Shop/Buy) paid from the player's gold (SFT) or
// prisms (PRI) and refused (602) when the player can't pay; a real-money article (FAK) only creates an order, which
// is paid only when billing's receipt comes back (Shop/MobileValidateOrder) and a test's own call
// (TestOnlyMarkReceiptPaid) marked that receipt paid; every other receipt is refused. The cards that packs, the free
// pack (catalogue.json's free_pack), attacks and bosses drop are catalogue.json's cards; a collection item bought
// whole (Player/UnlockItem) costs the cards it gives at catalogue.json's card_prices; a card that the player already
// holds, given again, is a duplicate, paid in prisms at catalogue.json's duplicate_prisms. The item cards' category lists an
// article for each rarity of each item's cards, at that price, and for each upgrade of each boss module, at
// catalogue.json's upgrade_prices; its keys and the articles' begin with the client's own prefix, taken from the
// category key that the client asks for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public class Shop
    {
        readonly Players m_players;
        readonly JsonArray m_categories;
        readonly List<JsonObject> m_articles;
        readonly List<JsonObject> m_cards;
        readonly JsonObject m_freePack;
        readonly JsonObject m_cardPrices;
        readonly JsonObject m_duplicatePrisms;
        /// <summary>The item cards' category key, after the client's prefix; the first id of its articles.</summary>
        const string ItemCards = "ITEMCARDS";
        const int FirstItemCardArticle = 1000;
        readonly HashSet<string> m_paidReceipts = new HashSet<string>();
        readonly Dictionary<string, JsonObject> m_keys = new Dictionary<string, JsonObject>();
        readonly List<JsonObject> m_orders = new List<JsonObject>();

        public Shop(string file, Players players)
        {
            m_players = players;
            JsonNode catalogue = JsonNode.Parse(File.ReadAllText(file));
            m_categories = catalogue["categories"].AsArray();
            m_articles = catalogue["articles"].AsArray().Select(a => a.AsObject()).ToList();
            m_cards = catalogue["cards"].AsArray().Select(c => c.AsObject()).ToList();
            m_freePack = catalogue["free_pack"].AsObject();
            m_cardPrices = catalogue["card_prices"].AsObject();
            m_duplicatePrisms = catalogue["duplicate_prisms"].AsObject();
            JsonArray upgradePrices = catalogue["upgrade_prices"].AsArray();
            foreach (IGrouping<string, JsonObject> rarity in m_cards.GroupBy(c => Players.Text(c, "item_id") + "_" + (Array.IndexOf(Rarities, Players.Text(c, "rarity")) + 1)))
            {
                JsonObject card = rarity.First();
                string item = Players.Text(card, "item_id");
                ItemCardArticle(rarity.Key, Price(new List<JsonObject> { card }), new JsonObject { ["type"] = "CARD", ["item_id"] = item, ["rarity"] = Players.Text(card, "rarity") });
                for (int upgrade = 1; card["module"] != null && upgrade <= upgradePrices.Count; upgrade++)
                    ItemCardArticle("UPGRADE_" + item + "_" + upgrade, upgradePrices[upgrade - 1].GetValue<int>(), new JsonObject { ["type"] = "UPGRADE", ["item_id"] = item, ["upgrade"] = upgrade });
            }
        }

        /// <summary>An article of the item cards' category, in prisms, its key without the client's prefix.</summary>
        void ItemCardArticle(string key, int price, JsonObject reference)
        {
            reference["quantity"] = 1;
            m_articles.Add(new JsonObject { ["id"] = FirstItemCardArticle + m_articles.Count(a => Players.Text(a, "category_key") == ItemCards), ["category_key"] = ItemCards, ["key"] = key, ["currency"] = "PRI", ["price"] = price, ["references"] = new JsonArray(reference) });
        }

        /// <summary>The card rarities of the catalogue, from the lowest (the client's rarity order).</summary>
        public static readonly string[] Rarities = { "Carte_argent", "Carte_or", "Carte_platine" };

        /// <summary>For a test only: billing's receipt that the store takes as paid.</summary>
        public void TestOnlyMarkReceiptPaid(string receipt)
        {
            m_paidReceipts.Add(receipt);
        }

        /// <summary>The contents of the free pack, given to the player; the drop lists them as the client reads it.</summary>
        public JsonArray FreePack(JsonObject player)
        {
            return Give(player, new List<(JsonObject, int)> { (m_freePack, 1) });
        }

        public void Register(Dictionary<string, Func<JsonObject, Reply>> calls)
        {
            calls["Player/CreateApiKey"] = CreateApiKey;
            calls["Shop/CategoriesList"] = q => Keyed(q, p => new Reply { Body = m_categories.DeepClone() });
            calls["Shop/ArticlesListByCategory"] = q => Keyed(q, p => List(a => Players.Int(a, "category_id") == Players.Int(q, "category_id")));
            calls["Shop/ArticlesListByCategoryKey"] = q => Keyed(q, p => ListByKey(Players.Text(q, "key")));
            calls["Shop/ArticlesListByIds"] = q => Keyed(q, p => List(a => Ids(q).Contains(Players.Int(a, "id"))));
            calls["Shop/Buy"] = q => Keyed(q, p => Buy(p, q));
            calls["Shop/MobileValidateOrder"] = q => Validate(q);
            calls["Player/GetOrderRewards"] = GetOrderRewards;
        }

        Reply CreateApiKey(JsonObject q)
        {
            JsonObject player = m_players.Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            string key = Guid.NewGuid().ToString("N");
            m_keys[key] = player;
            return Reply.Ok(new JsonObject { ["key"] = key });
        }

        /// <summary>Runs the call for the player of the API key (header APIKEY or field APIKEY); an unknown key is refused (401).</summary>
        Reply Keyed(JsonObject q, Func<JsonObject, Reply> call)
        {
            JsonObject player;
            return m_keys.TryGetValue(Players.Text(q, "APIKEY"), out player) ? call(player) : Reply.Status(401);
        }

        Reply List(Func<JsonObject, bool> filter)
        {
            return new Reply { Body = new JsonArray(m_articles.Where(filter).Select(a => a.DeepClone()).ToArray()) };
        }

        /// <summary>The articles of a category key, which begins with the client's prefix: their keys listed under it.</summary>
        Reply ListByKey(string key)
        {
            string prefix = key.Substring(0, key.LastIndexOf('_') + 1);
            Reply reply = List(a => a["category_key"] != null && prefix + Players.Text(a, "category_key") == key);
            foreach (JsonNode article in reply.Body.AsArray())
                article["key"] = prefix + Players.Text(article.AsObject(), "key");
            return reply;
        }

        static HashSet<int> Ids(JsonObject q)
        {
            JsonNode ids = q["ids"];
            IEnumerable<JsonNode> all = ids is JsonArray ? ids.AsArray() : new[] { ids };
            return new HashSet<int>(all.Where(i => i != null).Select(i => int.Parse(i.GetValue<string>())));
        }

        /// <summary>
        /// Charges the articles to the player's gold (SFT) or prisms (PRI) and gives their contents (drop); refused (602
        /// PAIDFAILED) when one is unknown or the player can't pay. Real-money articles (FAK) create an unpaid order.
        /// </summary>
        Reply Buy(JsonObject player, JsonObject q)
        {
            List<(JsonObject article, int quantity)> lines = new List<(JsonObject, int)>();
            foreach (JsonNode line in JsonNode.Parse(Players.Text(q, "data")).AsArray())
            {
                JsonObject article = m_articles.FirstOrDefault(a => Players.Int(a, "id") == Players.Int(line.AsObject(), "id"));
                if (article == null)
                    return Reply.Status(602, new JsonObject { ["reason"] = "PAIDFAILED" });
                lines.Add((article, Math.Max(1, Players.Int(line.AsObject(), "quantity"))));
            }
            int gold = lines.Where(l => Players.Text(l.article, "currency") == "SFT").Sum(l => Players.Int(l.article, "price") * l.quantity);
            int prisms = lines.Where(l => Players.Text(l.article, "currency") == "PRI").Sum(l => Players.Int(l.article, "price") * l.quantity);
            if (gold > Players.Int(player, "money") || prisms > Players.Int(player, "hard_currency"))
                return Reply.Status(602, new JsonObject { ["reason"] = "PAIDFAILED" });

            if (lines.Any(l => Players.Text(l.article, "currency") == "FAK"))
            {
                JsonObject order = new JsonObject { ["order_id"] = m_orders.Count + 1, ["player"] = Players.Int(player, "id"), ["paid"] = false, ["lines"] = new JsonArray(lines.Select(l => (JsonNode)new JsonObject { ["id"] = Players.Int(l.article, "id"), ["quantity"] = l.quantity }).ToArray()) };
                m_orders.Add(order);
                return Reply.Ok(new JsonObject { ["order_id"] = Players.Int(order, "order_id") });
            }
            player["money"] = Players.Int(player, "money") - gold;
            player["hard_currency"] = Players.Int(player, "hard_currency") - prisms;
            return Reply.Ok(new JsonObject { ["drop"] = Give(player, lines) });
        }

        /// <summary>Billing's receipt for an order: the order is paid and its articles given, when the receipt is marked paid.</summary>
        Reply Validate(JsonObject q)
        {
            JsonObject order = m_orders.FirstOrDefault(o => Players.Int(o, "order_id") == Players.Int(q, "order_id"));
            if (order == null || !m_paidReceipts.Contains(Players.Text(q, "receipt")))
                return Reply.Status(602, new JsonObject { ["reason"] = "PAIDFAILED" });
            if (!order["paid"].GetValue<bool>())
            {
                JsonObject player = m_players.FindById(Players.Int(order, "player"));
                order["drop"] = Give(player, order["lines"].AsArray().Select(l => (m_articles.First(a => Players.Int(a, "id") == Players.Int(l.AsObject(), "id")), Players.Int(l.AsObject(), "quantity"))).ToList());
                order["paid"] = true;
            }
            return Reply.Ok(new JsonObject { ["order_id"] = Players.Int(order, "order_id") });
        }

        Reply GetOrderRewards(JsonObject q)
        {
            JsonObject player = m_players.Authenticate(q);
            JsonObject order = m_orders.FirstOrDefault(o => Players.Int(o, "order_id") == Players.Int(q, "order_id"));
            if (player == null || order == null || Players.Int(order, "player") != Players.Int(player, "id") || !order["paid"].GetValue<bool>())
                return Reply.Status(403);
            return Reply.Ok(new JsonObject { ["drop"] = order["drop"].DeepClone() });
        }

        /// <summary>Adds the contents of the articles (prisms, gold, keys, XP, cards) to the player; the drop lists them as the client reads it.</summary>
        JsonArray Give(JsonObject player, List<(JsonObject article, int quantity)> lines)
        {
            JsonArray drop = new JsonArray();
            foreach ((JsonObject article, int quantity) in lines)
            {
                foreach (JsonNode reference in article["references"].AsArray())
                {
                    string type = Players.Text(reference.AsObject(), "type");
                    string key = reference["reference_nothing"]?["data"]?["key"]?.GetValue<string>();
                    int amount = Players.Int(reference.AsObject(), "quantity") * quantity;
                    if (type == "PRISM" || key == "Prisms")
                    {
                        player["hard_currency"] = Players.Int(player, "hard_currency") + amount;
                        drop.Add(new JsonObject { ["HC"] = amount });
                    }
                    else if (key == "Or" || key == "Soft currency")
                    {
                        player["money"] = Players.Int(player, "money") + amount;
                        drop.Add(new JsonObject { ["SC"] = amount });
                    }
                    else if (type.EndsWith("KEY"))
                    {
                        JsonObject data = Players.Obj(player, "data");
                        data["Keys"] = Players.Int(data, "Keys") + amount;
                        drop.Add(new JsonObject { ["KEYS"] = amount });
                    }
                    else if (key == "Carte_argent" || key == "Carte_or" || key == "Carte_platine")
                    {
                        for (int i = 0; i < amount; i++)
                            drop.Add(GiveCard(player, key));
                    }
                    else if (type == "CARD")
                    {
                        Unlock(player, MissingCards(player, Players.Text(reference.AsObject(), "item_id")).Where(c => Players.Text(c, "rarity") == Players.Text(reference.AsObject(), "rarity")).Take(amount).ToList());
                    }
                    else if (type == "UPGRADE")
                    {
                        Players.AddUpgrade(player, Players.Text(reference.AsObject(), "item_id"), Players.Int(reference.AsObject(), "upgrade"));
                    }
                    else if (type.EndsWith("XP"))
                    {
                        player["xp"] = Players.Int(player, "xp") + amount * 200;
                    }
                }
            }
            return drop;
        }

        /// <summary>The first card of the rarity that the player lacks, else the first of the rarity.</summary>
        public JsonObject PickCard(JsonObject player, string rarity)
        {
            List<JsonObject> cards = m_cards.Where(c => Players.Text(c, "rarity") == rarity).ToList();
            return cards.FirstOrDefault(c => !Owns(player, c)) ?? cards[0];
        }

        static bool Owns(JsonObject player, JsonObject card)
        {
            return Players.Holds(player, Players.Text(card, "item_id"), Players.Int(card, "card_id"));
        }

        /// <summary>The item's cards that the player doesn't own yet, which unlocking the whole item gives him.</summary>
        public List<JsonObject> MissingCards(JsonObject player, string itemId)
        {
            return m_cards.Where(c => Players.Text(c, "item_id") == itemId && !Owns(player, c)).ToList();
        }

        /// <summary>The price of cards: each at its rarity's card price (catalogue.json's card_prices), as the collection shows it.</summary>
        public int Price(List<JsonObject> cards)
        {
            return cards.Sum(c => Players.Int(m_cardPrices, Players.Text(c, "rarity")));
        }

        /// <summary>Cards that the player lacks, his and collected: an item bought whole, or a card bought.</summary>
        public static void Unlock(JsonObject player, List<JsonObject> cards)
        {
            cards.ForEach(c => Players.AddCard(player, Players.Text(c, "item_id"), Players.Int(c, "card_id"), true));
        }

        /// <summary>
        /// A card picked for the player, added to the collection as not collected; one that he already holds is a duplicate,
        /// its prisms (duplicate_prisms) added to his and listed in the drop, which the client adds on the device only.
        /// </summary>
        JsonObject GiveCard(JsonObject player, string rarity)
        {
            JsonObject card = PickCard(player, rarity);
            int prisms = Owns(player, card) ? Players.Int(m_duplicatePrisms, rarity) : 0;
            player["hard_currency"] = Players.Int(player, "hard_currency") + prisms;
            Players.AddCard(player, Players.Text(card, "item_id"), Players.Int(card, "card_id"), false);
            return new JsonObject { ["item_id"] = Players.Text(card, "item_id"), ["card_id"] = Players.Int(card, "card_id"), ["prisms_given"] = prisms, ["gold_given"] = 0 };
        }
    }
}
