/// <summary>
/// None is 0; Monkey 1 through Lady 12.
/// </summary>
public enum MixedCustomerType
{
    None,
    Monkey,
    Cat,
    Rabbit,
    Dog,
    Fairy,
    Parrot,
    Deer,
    Bear,
    GrandMa,
    Sheep,
    Schnauzer,
    Lady
}
