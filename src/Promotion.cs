using SimpleJSON;

/// <summary>
/// Promotion of a shop article, from its "promo" array: a percent off the price ("-20%") or a count
/// of extra units ("+5"). The first entry that reads as either kind is used; an article with no
/// promo array, or none readable, has no promotion.
/// </summary>
public class Promotion
{
    public enum PromotionType
    {
        NONE,
        PERCENT,
        COUNT
    }

    public PromotionType PromoType = PromotionType.NONE;
    public int PromoValue;

    /// <summary>
    /// Each entry is read as {"type": "percent" or "count", "value": n}, the type in any case.
    /// </summary>
    public Promotion(JSONArray promo)
    {
        if (promo == null)
        {
            return;
        }
        foreach (JSONNode entry in promo.Childs)
        {
            string type = ((string)entry["type"] ?? string.Empty).ToUpperInvariant();
            if (type == "PERCENT")
            {
                PromoType = PromotionType.PERCENT;
            }
            else if (type == "COUNT")
            {
                PromoType = PromotionType.COUNT;
            }
            else
            {
                continue;
            }
            PromoValue = entry["value"].AsInt;
            return;
        }
    }
}
