/// <summary>
/// Three coin item kinds, numbered zero to two in declaration order.
/// </summary>
public enum CoinItemType
{
    GoldPocket, GoldBasket, GoldCart
}
