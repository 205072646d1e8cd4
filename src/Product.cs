/// <summary>
/// Groups products into numeric bands: gold from 100, stamina from 200 and cash from 300.
/// Stamina_Max and Cash_Max alias each band's last entry, and InventoryItem sits at 310.
/// </summary>
public enum Product
{
    Gold_2 = 100,
    Gold_5 = 101,
    Gold_10 = 102,
    Gold_20 = 103,
    Gold_50 = 104,
    Gold_100 = 105,
    Stamina_1 = 200,
    Stamina_2 = 201,
    Stamina_3 = 202,
    Stamina_4 = 203,
    Stamina_5 = 204,
    Stamina_6 = 205,
    Stamina_7 = 206,
    Stamina_Max = Stamina_7,
    Cash_1 = 300,
    Cash_2 = 301,
    Cash_3 = 302,
    Cash_4 = 303,
    Cash_5 = 304,
    Cash_6 = 305,
    Cash_7 = 306,
    Cash_8 = 307,
    Cash_9 = 308,
    Cash_10 = 309,
    Cash_Max = Cash_10,
    InventoryItem = 310
}
