using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shop article as ShopInfo reads it from the shop server: its price (soft, hard or real money),
/// what it gives (items, cards, purses, keys, XP, a colour, names) and how it shows in the shop.
/// The constants are the ids of the hard-coded boosters, negative so that they never meet a server
/// article id; a booster converts to its ArticleID, so it can be switched on those ids.
/// </summary>
[Serializable]
public class Booster
{
    public const int HIGH_FIRST_BONUS = -1;
    public const int HIGH_SECOND_BONUS = -2;
    public const int HIGH_THIRD_BONUS = -3;
    public const int INCOME_FIRST_BONUS = -4;
    public const int INCOME_SECOND_BONUS = -5;
    public const int INCOME_THIRD_BONUS = -6;
    public const int COIN_PURSE = -7;
    public const int LIGHT_SWORD = -8;
    public const int AXE = -9;
    public const int SPEAR = -10;
    public const int DEF_SPELL = -11;
    public const int ITEM_BONUS_1 = -12;
    public const int ITEM_BONUS_2 = -13;
    public const int ITEM_BONUS_3 = -14;
    public const int EXTRA_SIDE = -15;
    public const int HEALTH_POTION = -16;
    public const int BIG_HEALTH_POTION = -17;
    public const int LESS_ATTACK_SPEED_BONUS1 = -18;
    public const int HEALTH_BONUS = -19;

    /// <summary>
    /// Shop server article id.
    /// </summary>
    public int ArticleID;
    /// <summary>
    /// Title shown on the article (the server's "subtitle").
    /// </summary>
    public string ID;
    public string Description;
    /// <summary>
    /// Server key of the article; its picture is named after it.
    /// </summary>
    public string Key;
    public ShopCategory ShopCategory;
    public bool Visible;

    /// <summary>
    /// Price in soft currency (0 when not sold for it).
    /// </summary>
    public int CostWeak;
    /// <summary>
    /// Price in hard currency (0 when not sold for it).
    /// </summary>
    public int CostStrong;
    /// <summary>
    /// Store product of an article sold for real money.
    /// </summary>
    public string CostRealID;
    public bool IsRealCurency;

    /// <summary>
    /// Base items given, one entry per unit, with the upgrade level of each in UBItem_upgrade.
    /// </summary>
    public List<CommonLoader.SpecialItem> UBItem = new List<CommonLoader.SpecialItem>();
    public List<int> UBItem_upgrade = new List<int>();
    public int UBCount;
    /// <summary>
    /// Cards given, one entry per card.
    /// </summary>
    public List<CollectionRarity> CardsRarity = new List<CollectionRarity>();
    /// <summary>
    /// Cards of a random pack.
    /// </summary>
    public int RandomCount;
    public bool isRandom;
    public int SoftPurse;
    public int HardPurse;
    public int KeyQuantity;
    public int XPQuantity;
    /// <summary>
    /// Colour index a repaint gives, or null.
    /// </summary>
    public int? NewColor;
    /// <summary>
    /// Hidden collection items given (e.g. "Gold_Name").
    /// </summary>
    public List<string> PurchasedNames = new List<string>();

    /// <summary>
    /// A unique article can be bought once.
    /// </summary>
    public bool isUnique;
    public bool AlreadyBought;
    public bool IsOutOfStock;
    public string OutOfStockReason;

    public Promotion Promo = new Promotion(null);
    public Dictionary<int, BoosterMeta> metas;
    /// <summary>
    /// Start and end of a timed offer; DateTime.MinValue when unset.
    /// </summary>
    public DateTime StartDate;
    public DateTime EndDate;

    public List<string> PicturesURL;
    public Dictionary<string, string> PictureUrlDico;
    public ImageCache ImageLoader;
    /// <summary>
    /// Illustration, once loaded.
    /// </summary>
    public Texture BoosterIllu;

    /// <summary>
    /// Booster page selection: upgrade category name, count and upgrade level.
    /// </summary>
    public string Category;
    public int Count;
    public int Upgrade;

    /// <summary>
    /// Receives the illustration from the image cache; null when it could not be loaded.
    /// </summary>
    public void OnLoad(Texture2D texture)
    {
        BoosterIllu = texture;
    }

    public static implicit operator int(Booster booster)
    {
        return booster == null ? 0 : booster.ArticleID;
    }
}
