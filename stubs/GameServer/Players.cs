// Stand-in for the game's server: the players, their sessions and the stored games, in memory, and the Player/*,
// Game/*, Ladder/* and Debug/* calls. A player is kept under the names the client reads (NetworkPlayer). Data files
// read at start: the opponents (players.json), the news (news.json, each sent to a player at one connection), the
// bosses of the day (bosses.json), the daily quests (quests.json), the gift codes redeemed for players (gifts.json)
// and the prisms that achievement steps pay (achievements.json).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public class Players
    {
        const int Colours = 6;
        /// <summary>The wait between two free packs, as FreeBoosterManager counts it.</summary>
        const int FreePackWait = 8 * 3600;
        /// <summary>The tips a new player still has to see: 0 to 4 (bit i for tip i), as the opponents of NetworkWrapperOffline carry them.</summary>
        const int NewPlayerTips = 31;
        static readonly int[] s_leagueElo = { 800, 1200, 2000 };
        /// <summary>The last tutorial step that TutoMacroManager stores: past it, the boss tutorial begins.</summary>
        const int MapTutorialDone = 17;
        /// <summary>The map tutorial's last step (TutoMacroManager.UpdateStep14) and the step of the success it waits for (UpdateStep16).</summary>
        const int MapTutorialEnd = 15;

        readonly List<JsonObject> m_players = new List<JsonObject>();
        readonly List<JsonObject> m_games = new List<JsonObject>();
        int m_nextId = 1;
        int m_nextSession = 1;

        readonly JsonArray m_news;
        readonly List<JsonObject> m_bosses;
        readonly List<JsonObject> m_quests;
        readonly List<JsonObject> m_gifts;
        readonly JsonObject m_achievements;

        /// <summary>The store, which picks the cards that attacks, bosses and the free pack drop.</summary>
        public Shop Shop;

        /// <summary>Reads the data files of the folder.</summary>
        public Players(string folder)
        {
            foreach (JsonNode player in Read(folder, "players.json").AsArray())
                Add(NewPlayer(player["name"].GetValue<string>(), player["color"].GetValue<int>(), "en"), (JsonObject)player);
            m_news = Read(folder, "news.json").AsArray();
            m_bosses = Read(folder, "bosses.json").AsArray().Select(b => b.AsObject()).ToList();
            m_quests = Read(folder, "quests.json").AsArray().Select(b => b.AsObject()).ToList();
            m_gifts = Read(folder, "gifts.json").AsArray().Select(b => b.AsObject()).ToList();
            m_achievements = Read(folder, "achievements.json").AsObject();
        }

        static JsonNode Read(string folder, string file)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(folder, file)));
        }

        public void Register(Dictionary<string, Func<JsonObject, Reply>> calls)
        {
            calls["Player/Create"] = Create;
            calls["Player/FinalizeAccount"] = FinalizeAccount;
            calls["Player/Connect"] = Connect;
            calls["Player/SetPushToken"] = Connect;
            calls["Player/Pull"] = Pull;
            calls["Player/Get"] = q => Find(Text(q, "player_to_get")) is JsonObject p ? Reply.Ok(Public(p)) : Reply.Status(404);
            calls["Player/GetRandoms"] = GetRandoms;
            calls["Player/Update"] = q => Change(q, p =>
            {
                Merge(p, Parse(q["fields"]).AsObject());
                if (Int(p, "tutorial_step") >= MapTutorialDone)
                    BossTutoStep(p, 0);
            });
            calls["Player/SetData"] = q => Change(q, p => Obj(p, "data")[Text(q, "key")] = q["value"]?.DeepClone());
            calls["Player/SetSkin"] = q => Change(q, p => p["clothing"] = Int(q, "skin_id"));
            calls["Player/GetGiftCode"] = GetGiftCode;
            calls["Player/TryToWinKey"] = TryToWinKey;
            calls["Player/StartAttack"] = StartAttack;
            calls["Player/GetCard"] = q => Change(q, p => TakeDrop(p, Int(q, "slot")));
            calls["Player/GetCardBoss"] = q => Change(q, p => TakeDrop(p, -Int(q, "slot")));
            calls["Player/CollectCard"] = q => Change(q, p => AddCard(p, Text(q, "item_id"), Int(q, "card_id"), true));
            calls["Player/UnlockItem"] = UnlockItem;
            calls["Player/GetPieces"] = q => Change(q, p => p["pillaging_pieces"] = Pieces(p, Int(q, "territory_id"), Int(q, "circle_index")));
            calls["Player/PillagePieces"] = PillagePieces;
            calls["Player/UseKey"] = q => Change(q, p => Obj(p, "data")["Keys"] = Math.Max(0, Int(Obj(p, "data"), "Keys") - 1));
            calls["Player/ModifyAchievement"] = ModifyAchievement;
            calls["Player/UpdateDailyQuest"] = q => Change(q, p => UpdateDailyQuest(p, q));
            calls["Player/Activateboost"] = ActivateBoost;
            // boss_state as the client reads it (NetworkPlayer.BossState): 0 never used, 1 inactive, 2 active, 3 destroyed.
            calls["Player/UpdateBoss"] = q => Change(q, p => { p["boss"] = Parse(q["definition"]); p["boss_state"] = Math.Max(1, Int(p, "boss_state")); TutorialModules(p); });
            calls["Player/ActivateBoss"] = q => Change(q, p => p["boss_state"] = 2);
            calls["Player/TryBossOfTheDay"] = TryBossOfTheDay;
            calls["Player/BeatBoss"] = BeatBoss;
            calls["Player/InviteFriends"] = InviteFriends;
            calls["Player/RegisterExternal"] = q => Change(q, p => Obj(p, "external_ids")[Text(q, "external_type")] = Text(q, "external_id"));
            calls["Player/SendEvent"] = q => Reply.Ok(new JsonObject());
            calls["Player/SendEvents"] = q => Reply.Ok(new JsonObject());
            calls["Player/GetFacebookLinkedAccount"] = q => Linked("FACEBOOK", Text(q, "access_token"));
            calls["Player/GetGPGLinkedAccount"] = q => Linked("GOOGLEPLAY", Text(q, "id_token"));
            calls["Debug/Delete"] = q => { m_players.Remove(Find(Text(q, "name"))); return Reply.Ok(new JsonObject()); };
            calls["Debug/GetHash"] = q => Find(Text(q, "name")) is JsonObject p ? Reply.Ok(new JsonObject { ["value"] = Text(p, "security_hash") }) : Reply.Status(404);
            calls["Game/Store"] = Store;
            calls["Game/GetStats"] = q => Reply.Ok(new JsonObject { ["stats"] = Stats(m_games) });
            calls["Game/GetColorWarState"] = q => Authenticate(q) is JsonObject p ? Reply.Ok(ColorWar(p)) : Reply.Status(403);
            calls["Game/TakeAward"] = q => Change(q, p => p["award_taken"] = Date(Monday().AddDays(-7)));
            calls["Ladder/GetTopsByLeague"] = q => Reply.Ok(new JsonObject { ["list"] = Ladder(Ranked().Where(p => League(p) == Int(q, "league")).Take(Math.Max(1, Int(q, "limit")))) });
            calls["Ladder/GetRanks"] = q => Reply.Ok(new JsonObject { ["ranks"] = Ranks(Int(q, "league"), Int(q, "division")) });
            calls["Ladder/GetFriendsRanking"] = GetFriendsRanking;
        }

        /// <summary>The player of the name and hash (or of the id and hash when no name is sent); null when none matches.</summary>
        public JsonObject Authenticate(JsonObject q)
        {
            string name = Text(q, "name");
            JsonObject player = string.IsNullOrEmpty(name) ? m_players.FirstOrDefault(p => Int(p, "id") == Int(q, "id")) : Find(name);
            return player != null && Text(player, "security_hash") == Text(q, "hash") ? player : null;
        }

        public JsonObject Find(string name)
        {
            return string.IsNullOrEmpty(name) ? null : m_players.FirstOrDefault(p => string.Equals(Text(p, "name"), name, StringComparison.OrdinalIgnoreCase));
        }

        public JsonObject FindById(int id)
        {
            return m_players.FirstOrDefault(p => Int(p, "id") == id);
        }

        #region accounts

        JsonObject NewPlayer(string name, int color, string lang)
        {
            return new JsonObject
            {
                ["id"] = m_nextId++, ["name"] = name, ["security_hash"] = Guid.NewGuid().ToString("N"), ["lang"] = lang,
                ["level"] = 1, ["xp"] = 0, ["money"] = 0, ["hard_currency"] = 0, ["elo"] = 500, ["color"] = color,
                ["tutorial_step"] = 0, ["current_title"] = 0, ["war_fighter"] = 0, ["invite_remaining"] = 0, ["invite_friends_price"] = 0,
                ["clothing"] = 0, ["game_version"] = "", ["data"] = new JsonObject { ["ToolTipsId"] = NewPlayerTips },
                ["map_unlocked"] = "", ["current_grade_medals"] = "", ["mercenaries"] = "", ["pillaging_pieces"] = "0",
                ["unviewed"] = new JsonArray(), ["revenge_done"] = new JsonArray(), ["current_boost"] = new JsonArray(),
                ["create_date"] = Date(DateTime.Now),
            };
        }

        void Add(JsonObject player, JsonObject values = null)
        {
            if (values != null)
                Merge(player, values);
            m_players.Add(player);
        }

        /// <summary>Pre-create (only a language): a player with no name yet. Account (a name): refused when the name is taken or badly formed.</summary>
        Reply Create(JsonObject q)
        {
            string name = Text(q, "name");
            if (q["name"] == null)
            {
                JsonObject fresh = NewPlayer("", 0, Text(q, "lang"));
                Add(fresh);
                // The colours with the fewest players get a gold boost, one entry per colour.
                JsonArray rise = new JsonArray();
                foreach (int colour in Enumerable.Range(0, Colours).OrderBy(c => Named().Count(p => Int(p, "color") == c)).Take(2))
                    rise.Add(new JsonObject { ["color"] = colour, ["gold"] = 100 });
                return Reply.Ok(new JsonObject { ["id"] = Int(fresh, "id"), ["security_hash"] = Text(fresh, "security_hash"), ["color_to_rise"] = rise });
            }
            Reply refused = CheckName(name);
            if (refused != null)
                return refused;
            JsonObject player = NewPlayer(name, Int(q, "color"), Text(q, "lang"));
            Add(player);
            return Reply.Ok(new JsonObject { ["id"] = Int(player, "id"), ["security_hash"] = Text(player, "security_hash") });
        }

        Reply FinalizeAccount(JsonObject q)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            string name = Text(q, "final_name");
            Reply refused = Text(player, "name") == name ? null : CheckName(name);
            if (refused != null)
                return refused;
            player["name"] = name;
            player["color"] = Int(q, "final_color");
            return Reply.Ok(new JsonObject { ["id"] = Int(player, "id"), ["security_hash"] = Text(player, "security_hash") });
        }

        /// <summary>The rules of CreateNewProfilButton.IsNameValid (2 to 13 characters, no dot, no space), and a name is used once.</summary>
        Reply CheckName(string name)
        {
            if (Find(name) != null)
                return Reply.Ok(new JsonObject { ["status"] = 1, ["reason"] = "LOGINUSED" });
            if (name.Length < 2 || name.Length > 13 || name.Contains('.') || name.Contains(' '))
                return Reply.Ok(new JsonObject { ["status"] = 1, ["reason"] = "LOGINBADFORMAT" });
            return null;
        }

        Reply Connect(JsonObject q)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            player["session_id"] = m_nextSession++;
            player["push_token"] = Text(q, "push_token");
            // Each news item goes to a player once: those after the ones an earlier connection sent.
            JsonArray news = new JsonArray(m_news.Skip(Int(player, "news_sent")).Select(n => n.DeepClone()).ToArray());
            player["news_sent"] = m_news.Count;
            return Reply.Ok(new JsonObject { ["shop_version"] = 1, ["session_id"] = Int(player, "session_id"), ["last_news"] = news });
        }

        /// <summary>The whole stored player, its ranks and the server time; the games it has not seen are sent once.</summary>
        Reply Pull(JsonObject q)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            Today(player);
            JsonObject answer = Public(player, true);
            answer["time_server"] = new JsonObject { ["date"] = Date(DateTime.Now) };
            player["unviewed"] = new JsonArray();
            return Reply.Ok(answer);
        }

        /// <summary>
        /// A copy of the player without its hash, with its ranks (global and in its league) from the Elo of all players; to
        /// another player (not own), his boss only while it is active.
        /// </summary>
        JsonObject Public(JsonObject player, bool own = false)
        {
            JsonObject copy = player.DeepClone().AsObject();
            copy.Remove("security_hash");
            if (!own && Int(player, "boss_state") != 2)
                copy.Remove("boss");
            copy["free_booster_remaining_time"] = (int)Math.Max(0, Int(player, "free_booster_next") - DateTimeOffset.Now.ToUnixTimeSeconds());
            if (copy["boss_of_the_day"] is JsonObject day)
                day["remaining_time"] = SecondsToMidnight();
            List<JsonObject> ranked = Ranked().ToList();
            copy["rank"] = new JsonObject
            {
                ["league"] = ranked.Where(p => League(p) == League(player)).ToList().IndexOf(player) + 1,
                ["global"] = ranked.IndexOf(player) + 1,
            };
            return copy;
        }

        /// <summary>One stored player of each other colour (the asker and unnamed players left out), nearest in Elo.</summary>
        Reply GetRandoms(JsonObject q)
        {
            JsonObject asker = Authenticate(q);
            if (asker == null)
                return Reply.Status(403);
            JsonArray list = new JsonArray();
            for (int colour = 0; colour < Colours; colour++)
            {
                if (colour == Int(q, "color"))
                    continue;
                JsonObject opponent = Named().Where(p => p != asker && Int(p, "color") == colour).OrderBy(p => Math.Abs(Int(p, "elo") - Int(asker, "elo"))).FirstOrDefault();
                if (opponent != null)
                    list.Add(Public(opponent));
            }
            return Reply.Ok(new JsonObject { ["list"] = list });
        }

        /// <summary>Runs the change on the player of the name and hash, then answers status 0; a wrong hash is refused (403).</summary>
        Reply Change(JsonObject q, Action<JsonObject> change)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            change(player);
            return Reply.Ok(new JsonObject());
        }

        /// <summary>
        /// A new day for the player: the day's boss to fight (bosses.json in turn, one a day) and three of the quests
        /// of quests.json in turn, with no progress yet.
        /// </summary>
        void Today(JsonObject player)
        {
            string today = Day();
            if (Text(player, "day") == today)
                return;
            player["day"] = today;
            int day = (int)(DateTime.Today - DateTime.UnixEpoch).TotalDays;
            player["boss_of_the_day"] = new JsonObject { ["state"] = 0, ["boss"] = m_bosses[day % m_bosses.Count].DeepClone() };
            JsonObject quests = new JsonObject();
            for (int i = 0; i < Math.Min(3, m_quests.Count); i++)
            {
                JsonObject quest = m_quests[(day * 3 + i) % m_quests.Count].DeepClone().AsObject();
                string id = Text(quest, "id");
                quest.Remove("id");
                quests[id] = quest;
            }
            player["daily_quests"] = quests;
            player["current_daily_quests"] = new JsonObject();
        }

        /// <summary>The gift codes redeemed for the player (gifts.json) and not yet given: their gold, prisms and keys are added, once.</summary>
        Reply GetGiftCode(JsonObject q)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            JsonArray given = player["gift_codes"] as JsonArray ?? new JsonArray();
            player["gift_codes"] = given;
            JsonObject gift = new JsonObject { ["money"] = 0, ["hard_currency"] = 0, ["keys"] = 0 };
            foreach (JsonObject code in m_gifts.Where(g => string.Equals(Text(g, "name"), Text(player, "name"), StringComparison.OrdinalIgnoreCase)))
            {
                if (given.Any(c => Text(code, "code") == c.GetValue<string>()))
                    continue;
                given.Add(Text(code, "code"));
                foreach (string key in new[] { "money", "hard_currency", "keys" })
                    gift[key] = Int(gift, key) + Int(code, key);
            }
            player["money"] = Int(player, "money") + Int(gift, "money");
            player["hard_currency"] = Int(player, "hard_currency") + Int(gift, "hard_currency");
            Obj(player, "data")["Keys"] = Int(Obj(player, "data"), "Keys") + Int(gift, "keys");
            return Reply.Ok(gift);
        }

        /// <summary>A key is won at the first try of each day (won 1), not at the others (won 0).</summary>
        Reply TryToWinKey(JsonObject q)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            string today = Day();
            bool won = Text(player, "key_won") != today;
            if (won)
            {
                player["key_won"] = today;
                Obj(player, "data")["Keys"] = Int(Obj(player, "data"), "Keys") + 1;
            }
            return Reply.Ok(new JsonObject { ["won"] = won ? 1 : 0 });
        }

        /// <summary>
        /// The account that RegisterExternal linked to the sign-in (status 0, name, hash and colour), or 422 when none is.
        /// The sign-in stand-ins have no token service, so a token stands for the sign-in's own id.
        /// </summary>
        Reply Linked(string type, string token)
        {
            JsonObject player = string.IsNullOrEmpty(token) ? null : Named().FirstOrDefault(p => External(p, type) == token);
            if (player == null)
                return Reply.Status(422);
            return Reply.Ok(new JsonObject { ["name"] = Text(player, "name"), ["security_hash"] = Text(player, "security_hash"), ["color"] = Int(player, "color") });
        }

        /// <summary>The player's id at the sign-in service (RegisterExternal keeps one for each service), or "".</summary>
        static string External(JsonObject player, string type)
        {
            return player["external_ids"] is JsonObject ids ? Text(ids, type) : "";
        }

        /// <summary>
        /// The invited friends who already play (players linked to Facebook, at most the count invited) win the player a
        /// prism each, while invitations remain.
        /// </summary>
        Reply InviteFriends(JsonObject q)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            int count = Math.Max(0, Math.Min(Int(q, "count"), Int(player, "invite_remaining")));
            int won = Math.Min(count, Named().Count(p => p != player && External(p, "FACEBOOK") != ""));
            player["invite_remaining"] = Int(player, "invite_remaining") - count;
            player["hard_currency"] = Int(player, "hard_currency") + won;
            return Reply.Ok(new JsonObject { ["won"] = won });
        }

        #endregion

        #region progress

        Reply StartAttack(JsonObject q)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            player["attack"] = new JsonObject { ["defender"] = Int(q, "defender"), ["area_id"] = Int(q, "area_id"), ["elo_lost_if_leave"] = Int(q, "elo_lost_if_leave") };
            player["drops"] = new JsonObject();
            JsonObject answer = new JsonObject { ["defender_cheater"] = 0 };
            // A silver card lies on the first defended tile of the attacked area; the defender's active boss holds a gold
            // one (boss slot 1, which the client keys -1).
            JsonObject defender = FindById(Int(q, "defender"));
            JsonArray items = defender == null ? null : (Parse(defender["map_informations"]) as JsonObject)?[Text(q, "area_id")]?["items"] as JsonArray;
            int slot = items == null ? -1 : items.Select(i => Int(i.AsObject(), "id")).ToList().FindIndex(id => id != 0);
            if (slot >= 0)
                answer["current_drop"] = new JsonObject { [slot.ToString()] = Drop(player, slot, "Carte_argent") };
            if (defender != null && Int(defender, "boss_state") == 2)
                answer["boss_drop"] = new JsonObject { ["1"] = Drop(player, -1, "Carte_or") };
            return Reply.Ok(answer);
        }

        /// <summary>A card of the rarity that the player finds on a slot, kept there until GetCard takes it (server rarity: 1 silver, 2 gold, 3 platinum).</summary>
        JsonObject Drop(JsonObject player, int slot, string rarity)
        {
            JsonObject drop = Card(player, rarity);
            Obj(player, "drops")[slot.ToString()] = drop.DeepClone();
            return drop;
        }

        JsonObject Card(JsonObject player, string rarity)
        {
            JsonObject card = Shop.PickCard(player, rarity);
            return new JsonObject { ["item_id"] = Text(card, "item_id"), ["card_id"] = Int(card, "card_id"), ["rarity"] = Array.IndexOf(Shop.Rarities, rarity) + 1 };
        }

        /// <summary>The card kept on the slot enters the collection (not collected yet), once.</summary>
        static void TakeDrop(JsonObject player, int slot)
        {
            JsonObject drops = Obj(player, "drops");
            if (drops[slot.ToString()] is JsonObject drop)
            {
                AddCard(player, Text(drop, "item_id"), Int(drop, "card_id"), false);
                drops.Remove(slot.ToString());
            }
        }

        /// <summary>A try at the boss of the day leaves it to retry; a victory closes it for the day and drops a gold card into the collection.</summary>
        Reply TryBossOfTheDay(JsonObject q)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            JsonObject day = Obj(player, "boss_of_the_day");
            if (Int(q, "victory") != 1)
            {
                day["state"] = 1;
                return Reply.Ok(new JsonObject());
            }
            day["state"] = 2;
            BossTutoStep(player, 1);
            return Reply.Ok(new JsonObject { ["drop"] = new JsonArray(BossCard(player)) });
        }

        /// <summary>
        /// The defender's boss is beaten: an active one is destroyed (until its owner repairs it) and the card it held since
        /// the attack began (slot -1) enters the collection, with no drop in the answer since the client already shows it;
        /// otherwise the victory drops a gold card into the collection.
        /// </summary>
        Reply BeatBoss(JsonObject q)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            JsonObject defender = FindById(Int(q, "defender"));
            BossTutoStep(player, 1);
            if (defender != null && Int(defender, "boss_state") == 2)
            {
                defender["boss_state"] = 3;
                TakeDrop(player, -1);
                return Reply.Ok(new JsonObject());
            }
            return Reply.Ok(new JsonObject { ["drop"] = new JsonArray(BossCard(player)) });
        }

        /// <summary>
        /// The boss tutorial's steps that the server sets (the client writes 0, 3, 4 and 5): 1 once the map tutorial is
        /// done, 2 once a boss is beaten; each only from the step before it.
        /// </summary>
        static void BossTutoStep(JsonObject player, int from)
        {
            JsonObject data = Obj(player, "data");
            if (Int(data, "BossTutoStep") == from)
                data["BossTutoStep"] = from + 1;
        }

        /// <summary>
        /// The boss tutorial's walkthrough (steps 2 to 4) unlocks its modules on the device only (BossCollectionData.UnlockModule
        /// sends nothing): the modules of the boss it stores enter the collection, collected, with their upgrades.
        /// </summary>
        static void TutorialModules(JsonObject player)
        {
            int step = Int(Obj(player, "data"), "BossTutoStep");
            if (step < 2 || step > 4 || !(player["boss"] is JsonObject boss))
                return;
            foreach (JsonObject module in boss.Select(slot => slot.Value).OfType<JsonObject>().Where(m => Int(m, "ID") > 0))
            {
                string id = Int(module, "ID").ToString();
                AddCard(player, id, 0, true);
                AddUpgrade(player, id, Int(module, "Upgrade"));
            }
        }

        /// <summary>An upgrade of a boss module that the player holds, in the module's "upgrade" list (once).</summary>
        public static void AddUpgrade(JsonObject player, string itemId, int upgrade)
        {
            JsonArray upgrades = Obj(Obj(player, "collection"), itemId)["upgrade"] as JsonArray;
            if (upgrades != null && upgrade > 0 && !upgrades.Any(u => u.GetValue<int>() == upgrade))
                upgrades.Add(upgrade);
        }

        /// <summary>
        /// The whole collection item bought: its cards that the player lacks are his, paid from his prisms at their
        /// price (Shop.Price); refused (602), changing nothing, when he has too few.
        /// </summary>
        Reply UnlockItem(JsonObject q)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            List<JsonObject> cards = Shop.MissingCards(player, Text(q, "item_id"));
            int price = Shop.Price(cards);
            if (Int(player, "hard_currency") < price)
                return Reply.Status(602, new JsonObject { ["reason"] = "PAIDFAILED" });
            player["hard_currency"] = Int(player, "hard_currency") - price;
            Shop.Unlock(player, cards);
            return Reply.Ok(new JsonObject());
        }

        /// <summary>A beaten boss's gold card, added to the collection at once (the client asks no GetCard for its first boss card).</summary>
        JsonObject BossCard(JsonObject player)
        {
            JsonObject drop = Card(player, "Carte_or");
            AddCard(player, Text(drop, "item_id"), Int(drop, "card_id"), false);
            return drop;
        }

        /// <summary>
        /// The quest of the day keeps the progress and state sent; a prisms reward is paid once, when it is first collected
        /// (state 2). The client pays the money and XP rewards itself and sends its totals.
        /// </summary>
        void UpdateDailyQuest(JsonObject player, JsonObject q)
        {
            string id = Text(q, "id");
            JsonObject current = Obj(player, "current_daily_quests");
            if (!(Obj(player, "daily_quests")[id] is JsonObject quest) || (current[id] is JsonObject old && Int(old, "state_id") == 2))
                return;
            current[id] = new JsonObject { ["variable_count"] = Int(q, "variable_count"), ["state_id"] = Int(q, "state") };
            if (Int(q, "state") != 2)
                return;
            if (Text(quest, "reward_type") == "HC")
                player["hard_currency"] = Int(player, "hard_currency") + Int(quest, "reward_quantity");
            player["last_daily_quest_success"] = Date(DateTime.Now);
        }

        Reply PillagePieces(JsonObject q)
        {
            JsonObject defender = FindById(Int(q, "defender"));
            return Change(q, p =>
            {
                if (defender != null)
                    defender["pillaging_pieces"] = Pieces(defender, Int(q, "territory_id"), Int(q, "circle_index"));
            });
        }

        /// <summary>
        /// pillaging_pieces as the client reads it (NetworkPlayer): the count of areas, then "area time small big" for each,
        /// the pieces on its small and big circle. The player collects a circle's pieces (GetPieces) or the defender has
        /// them taken (PillagePieces): the circle is empty from then on.
        /// </summary>
        static string Pieces(JsonObject player, int territory, int circle)
        {
            List<string> words = Text(player, "pillaging_pieces").Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).ToList();
            int at = 0;
            while (at + 3 < words.Count && words[at] != territory.ToString())
                at += 4;
            if (at + 3 >= words.Count)
                words.AddRange(new[] { territory.ToString(), "0", "0", "0" });
            words[at + 1] = DateTimeOffset.Now.ToUnixTimeSeconds().ToString();
            words[at + 2 + circle] = "0";
            return words.Count / 4 + " " + string.Join(" ", words);
        }

        Reply ModifyAchievement(JsonObject q)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            // Each achievement sent replaces the stored one; the steps it passed pay their prisms (achievements.json).
            JsonObject success = Obj(player, "success");
            int prisms = 0;
            foreach (KeyValuePair<string, JsonNode> sent in Parse(q["success"]).AsObject())
            {
                int step = success[sent.Key] is JsonObject old ? Int(old, "current_step") : 0;
                // The first reward collected after the map tutorial is its success: the hub's next visit plays step 16.
                if (step < Int(sent.Value.AsObject(), "current_step") && Int(player, "tutorial_step") == MapTutorialEnd)
                    player["tutorial_step"] = MapTutorialEnd + 1;
                for (; step < Int(sent.Value.AsObject(), "current_step"); step++)
                    prisms += m_achievements[sent.Key] is JsonArray steps && step < steps.Count ? steps[step].GetValue<int>() : 0;
                success[sent.Key] = sent.Value.DeepClone();
            }
            player["hard_currency"] = Int(player, "hard_currency") + prisms;
            return Reply.Ok(new JsonObject { ["amount"] = prisms, ["cards"] = new JsonArray() });
        }

        /// <summary>A potion (100 XP, 101 gold, 102 chance) runs for an hour; the free pack (900) drops its cards and comes back after its wait, not before.</summary>
        Reply ActivateBoost(JsonObject q)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            int id = Int(q, "sItemId");
            if (id == 900)
            {
                long now = DateTimeOffset.Now.ToUnixTimeSeconds();
                if (Int(player, "free_booster_next") > now)
                    return Reply.Status(403);
                player["free_booster_next"] = now + FreePackWait;
                return Reply.Ok(new JsonObject { ["drop"] = Shop.FreePack(player) });
            }
            JsonArray boosts = player["current_boost"].AsArray();
            foreach (JsonNode old in boosts.Where(b => Int(b.AsObject(), "id") == id).ToList())
                boosts.Remove(old);
            boosts.Add(new JsonObject { ["id"] = id, ["remaining_time"] = 3600 });
            return Reply.Ok(new JsonObject { ["drop"] = new JsonArray() });
        }

        #endregion

        #region games and ladders

        /// <summary>Applies the Elo offsets and hands the game to the defender's unviewed list.</summary>
        Reply Store(JsonObject q)
        {
            JsonObject attacker = FindById(Int(q, "attacker"));
            JsonObject defender = FindById(Int(q, "defender"));
            if (attacker == null || Text(attacker, "security_hash") != Text(q, "hash"))
                return Reply.Status(403);
            JsonObject game = new JsonObject
            {
                ["id"] = m_games.Count + 1, ["attacker"] = Int(q, "attacker"), ["attacker_name"] = Text(attacker, "name"),
                ["attacker_color"] = Int(attacker, "color"), ["defender"] = Int(q, "defender"),
                ["defender_color"] = defender == null ? -1 : Int(defender, "color"),
                ["informations"] = Parse(q["informations"]), ["stats"] = Parse(q["stats"]), ["destructions"] = Text(q, "destructions"),
                ["victory_attacker"] = Int(q, "victory_attacker"), ["game_elo_offset_attacker"] = Int(q, "elo_offset_attacker"),
                ["game_elo_offset_defender"] = Int(q, "elo_offset_defender"), ["date"] = Date(DateTime.Now), ["version"] = Text(q, "game_version"),
            };
            m_games.Add(game);
            attacker["elo"] = Int(attacker, "elo") + Int(q, "elo_offset_attacker");
            if (defender != null)
            {
                defender["elo"] = Int(defender, "elo") + Int(q, "elo_offset_defender");
                defender["unviewed"].AsArray().Add(game.DeepClone());
            }
            return Reply.Ok(new JsonObject());
        }

        /// <summary>Counts of the stored games: fights, the colours by attacks and by defences, and the most frequent duel.</summary>
        static JsonObject Stats(IEnumerable<JsonObject> games)
        {
            List<JsonObject> list = games.ToList();
            JsonObject stats = new JsonObject
            {
                ["fights"] = list.Count,
                ["fights_att"] = ByCount(list.Select(g => Int(g, "attacker_color"))),
                ["fights_def"] = ByCount(list.Where(g => Int(g, "defender_color") >= 0).Select(g => Int(g, "defender_color"))),
                ["dangerous_units"] = new JsonObject(),
                ["mercenary"] = new JsonObject(),
            };
            var duel = list.Where(g => Int(g, "defender_color") >= 0).GroupBy(g => Math.Min(Int(g, "attacker_color"), Int(g, "defender_color")) + "_" + Math.Max(Int(g, "attacker_color"), Int(g, "defender_color"))).OrderByDescending(d => d.Count()).FirstOrDefault();
            if (duel != null)
                stats["duels"] = duel.Key;
            return stats;
        }

        /// <summary>An object whose keys are the colours (all six), the busiest first, each with its count.</summary>
        static JsonObject ByCount(IEnumerable<int> colours)
        {
            List<int> all = colours.ToList();
            JsonObject counts = new JsonObject();
            foreach (int colour in Enumerable.Range(0, Colours).OrderByDescending(c => all.Count(x => x == c)))
                counts[colour.ToString()] = all.Count(x => x == colour);
            return counts;
        }

        /// <summary>The colour bonuses and support bonuses, as the client's enums (ColorWarState) name them, None aside.</summary>
        static readonly string[] s_colourBonuses = { "AddGatling", "SuperNono", "BoostLoot", "VictoryXP", "VictoryGold", "AllMercenary", "MoreSoldiers", "MorePillaging", "CheapRetry", "LootGoldPlat", "StartWithPowerUp", "VictorySGivePrisms" };
        static readonly string[] s_supportBonuses = { "MercLifeDoubled", "VictoryMore", "MercenaryDeathBlast", "PowerUpMore", "PointCapturedInvincibility", "PointCapturedPowerUp", "VictoryCrownDouble" };

        /// <summary>
        /// The season of this week (the games stored since Monday; it ends next Monday) and the ladders and colour ranking
        /// of last week's; the award of last season, until taken, for a player who attacked in it: the better his colour's
        /// rank, the more rewards its wheel holds (maxlevel), and it stops on the last of them (id); the day's bonus and
        /// support bonus (each list in turn, one a day) for the colour last in the season's points, until the day's end.
        /// </summary>
        JsonObject ColorWar(JsonObject player)
        {
            DateTime monday = Monday();
            JsonObject current = Season(monday, monday.AddDays(7));
            JsonObject last = Season(monday.AddDays(-7), monday);
            int day = (int)(DateTime.Today - DateTime.UnixEpoch).TotalDays;
            JsonObject colour = new JsonObject { ["id"] = current["ranking"].AsArray().Last().GetValue<int>() };
            JsonObject bonus = new JsonObject { ["color"] = colour, ["bonus"] = new JsonObject { ["name"] = s_colourBonuses[day % s_colourBonuses.Length] }, ["date_end"] = Date(DateTime.Today.AddDays(1)) };
            JsonObject support = new JsonObject { ["color"] = colour.DeepClone(), ["bonus"] = new JsonObject { ["name"] = s_supportBonuses[day % s_supportBonuses.Length] } };
            current.Remove("ranking");
            current["endtime"] = Date(monday.AddDays(7));
            JsonObject answer = new JsonObject { ["last"] = new JsonObject { ["ladders"] = last["ladders"].DeepClone(), ["ranking"] = last["ranking"].DeepClone() }, ["current"] = current, ["color_bonus"] = bonus, ["color_support_bonus"] = support };
            if (Text(player, "award_taken") != Date(monday.AddDays(-7)) && Games(monday.AddDays(-7), monday).Any(g => Int(g, "attacker") == Int(player, "id")))
            {
                int rewards = Colours - last["ranking"].AsArray().Select(c => c.GetValue<int>()).ToList().IndexOf(Int(player, "color"));
                answer["award"] = new JsonObject { ["id"] = rewards, ["maxlevel"] = rewards };
            }
            return answer;
        }

        /// <summary>Today, as the player's daily marks hold it.</summary>
        static string Day()
        {
            return DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        static DateTime Monday()
        {
            return DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
        }

        List<JsonObject> Games(DateTime from, DateTime to)
        {
            return m_games.Where(g => DateTime.Parse(Text(g, "date"), CultureInfo.InvariantCulture) is DateTime date && date >= from && date < to).ToList();
        }

        /// <summary>
        /// A season's stats, ladders, colour ranking (by points) and states: its opening state, dated at its start, holds
        /// each colour with no piece and 0 points; after each game a state holds, per colour, its
        /// pieces and points (victories). A victory takes a piece from the beaten colour when it has one; the client animates
        /// each piece of another colour than its owner's as won from that colour, so the piece won carries the beaten
        /// colour in that game's state only, and its owner's colour in the later ones.
        /// </summary>
        JsonObject Season(DateTime from, DateTime to)
        {
            List<JsonObject> season = Games(from, to);
            int[] pieces = new int[Colours];
            int[] points = new int[Colours];
            JsonObject State(int winner, int beaten, string date)
            {
                JsonArray colours = new JsonArray();
                for (int c = 0; c < Colours; c++)
                {
                    List<int> owned = Enumerable.Repeat(c, pieces[c]).ToList();
                    if (c == winner)
                        owned[owned.Count - 1] = beaten;
                    colours.Add(new JsonArray(owned.Select(x => (JsonNode)x).ToArray()));
                }
                return new JsonObject { ["pieces"] = colours, ["points"] = new JsonArray(points.Select(p => (JsonNode)p).ToArray()), ["date"] = date };
            }
            JsonArray states = new JsonArray { State(-1, 0, Date(from)) };
            foreach (JsonObject game in season)
            {
                int winner = Int(game, "victory_attacker") == 1 ? Int(game, "attacker_color") : -1;
                int beaten = Math.Max(0, Int(game, "defender_color"));
                if (winner >= 0)
                {
                    pieces[winner]++;
                    points[winner]++;
                    if (beaten != winner && pieces[beaten] > 0)
                        pieces[beaten]--;
                }
                states.Add(State(winner, beaten, Text(game, "date")));
            }
            JsonObject ladders = new JsonObject
            {
                ["attackers"] = Colour(ByCount(season.Select(g => Int(g, "attacker_color")))),
                ["defenders"] = Colour(ByCount(season.Where(g => Int(g, "victory_attacker") == 0 && Int(g, "defender_color") >= 0).Select(g => Int(g, "defender_color")))),
                ["scorers"] = Colour(ByCount(season.Where(g => Int(g, "victory_attacker") == 1).Select(g => Int(g, "attacker_color")))),
                ["generals"] = Colour(ByCount(Named().Select(p => Int(p, "color")))),
            };
            JsonArray ranking = new JsonArray(Enumerable.Range(0, Colours).OrderByDescending(c => points[c]).Select(c => (JsonNode)c).ToArray());
            return new JsonObject { ["stats"] = Stats(season), ["ladders"] = ladders, ["state"] = states, ["ranking"] = ranking };
        }

        static JsonArray Colour(JsonObject byCount)
        {
            return new JsonArray(byCount.Select(kv => (JsonNode)new JsonObject { ["player_color"] = int.Parse(kv.Key) }).ToArray());
        }

        Reply GetFriendsRanking(JsonObject q)
        {
            JsonObject player = Authenticate(q);
            if (player == null)
                return Reply.Status(403);
            List<JsonObject> friends = Parse(q["external_ids"]).AsArray().Select(f => f.AsObject()).ToList();
            return Reply.Ok(new JsonObject { ["ranks"] = Ladder(Ranked().Where(p => p == player || friends.Any(f => External(p, Text(f, "type")) == Text(f, "id")))) });
        }

        IEnumerable<JsonObject> Named()
        {
            return m_players.Where(p => !string.IsNullOrEmpty(Text(p, "name")));
        }

        IEnumerable<JsonObject> Ranked()
        {
            return Named().OrderByDescending(p => Int(p, "elo")).ThenBy(p => Int(p, "id"));
        }

        /// <summary>The leagues of NetworkPlayer.LeagueFromElo: 0 below 800, 1 below 1200, 2 below 2000, then 3.</summary>
        static int League(JsonObject player)
        {
            return s_leagueElo.Count(elo => Int(player, "elo") >= elo);
        }

        /// <summary>The league's rank curve: its players' (Elo, rank) points; a league with no player gets one point, rank 1 at
        /// its lowest Elo, since the client takes the curve's league from its points.</summary>
        JsonArray Ranks(int league, int points)
        {
            JsonArray ranks = Ladder(Ranked().Where(p => League(p) == league).Take(Math.Max(1, points)));
            if (ranks.Count == 0)
                ranks.Add(new JsonObject { ["player_elo"] = league == 0 ? 0 : s_leagueElo[Math.Min(league, s_leagueElo.Length) - 1], ["player_rank"] = 1, ["player_league"] = league });
            return ranks;
        }

        JsonArray Ladder(IEnumerable<JsonObject> players)
        {
            List<JsonObject> ranked = Ranked().ToList();
            JsonArray list = new JsonArray();
            foreach (JsonObject p in players)
            {
                list.Add(new JsonObject
                {
                    ["player_id"] = Int(p, "id"), ["player_name"] = Text(p, "name"), ["name"] = Text(p, "name"), ["player_level"] = Int(p, "level"),
                    ["player_xp"] = Int(p, "xp"), ["player_elo"] = Int(p, "elo"), ["elo"] = Int(p, "elo"), ["player_color"] = Int(p, "color"),
                    ["player_league"] = League(p), ["player_rank"] = ranked.Where(o => League(o) == League(p)).ToList().IndexOf(p) + 1,
                    ["player_global_rank"] = ranked.IndexOf(p) + 1,
                });
            }
            return list;
        }

        #endregion

        #region values

        /// <summary>Copies each value over the player's (an object given as JSON text is stored as the object).</summary>
        static void Merge(JsonObject player, JsonObject values)
        {
            foreach (KeyValuePair<string, JsonNode> field in values.ToList())
                player[field.Key] = field.Value is JsonValue && (Text(values, field.Key).StartsWith("{") || Text(values, field.Key).StartsWith("[")) ? Parse(field.Value) : field.Value?.DeepClone();
        }

        /// <summary>A node, or the JSON a text node holds.</summary>
        static JsonNode Parse(JsonNode node)
        {
            if (node is JsonValue && node.GetValueKind() == System.Text.Json.JsonValueKind.String)
            {
                string text = node.GetValue<string>();
                return text.StartsWith("{") || text.StartsWith("[") ? JsonNode.Parse(text) : node.DeepClone();
            }
            return node?.DeepClone() ?? new JsonObject();
        }

        /// <summary>Whether the card is among the player's unlocked cards of the item.</summary>
        public static bool Holds(JsonObject player, string itemId, int cardId)
        {
            return Obj(player, "collection")[itemId]?["unlocked"] is JsonArray unlocked && unlocked.Any(u => Int(u.AsObject(), "id") == cardId);
        }

        /// <summary>A card in the collection as the client reads it: {item: {unlocked: [{id}], not_collected: [{id}], upgrade: []}}; a new card is not collected until the player collects it, a card that he holds given again stays as it is.</summary>
        public static void AddCard(JsonObject player, string itemId, int cardId, bool collected)
        {
            JsonObject item = Obj(Obj(player, "collection"), itemId);
            foreach (string list in new[] { "unlocked", "not_collected", "upgrade" })
                if (!(item[list] is JsonArray))
                    item[list] = new JsonArray();
            if (!collected && Holds(player, itemId, cardId))
                return;
            JsonArray notCollected = item["not_collected"].AsArray();
            notCollected.Where(c => Int(c.AsObject(), "id") == cardId).ToList().ForEach(c => notCollected.Remove(c));
            if (!collected)
                notCollected.Add(new JsonObject { ["id"] = cardId });
            if (!item["unlocked"].AsArray().Any(c => Int(c.AsObject(), "id") == cardId))
                item["unlocked"].AsArray().Add(new JsonObject { ["id"] = cardId });
        }

        public static JsonObject Obj(JsonObject parent, string key)
        {
            if (!(parent[key] is JsonObject))
                parent[key] = new JsonObject();
            return parent[key].AsObject();
        }

        public static string Text(JsonObject o, string key)
        {
            JsonNode node = o[key];
            if (node == null)
                return "";
            return node.GetValueKind() == System.Text.Json.JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
        }

        public static int Int(JsonObject o, string key)
        {
            int value;
            return int.TryParse(Text(o, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        static string Date(DateTime time)
        {
            return time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        static int SecondsToMidnight()
        {
            return (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds;
        }

        #endregion
    }
}
