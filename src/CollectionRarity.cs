/// <summary>
/// Rarity of a collection card part. Silver, Gold and Platinium are the server's rarities 1, 2 and
/// 3 less one, as the drops are cast to this type; GDC is the centre part of colour war awards and
/// premium skins. Normal is the older name of Silver.
/// </summary>
public enum CollectionRarity
{
    Silver = 0,
    Gold = 1,
    Platinium = 2,
    GDC = 3,
    Normal = Silver
}
