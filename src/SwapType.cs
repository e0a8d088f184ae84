/// <summary>
/// Implicit members follow the previous explicit value: Square_Normal to Cross_Normal are 1 to 3,
/// Fish_Fish is 6, Color_Fish to Color_Striped are 34 to 36, and Dye_Fish is 66.
/// </summary>
public enum SwapType
{
    None,
    Square_Normal,
    Striped_Normal,
    Cross_Normal,
    Normal = 5,
    Fish_Fish,
    Striped_Fish = 10,
    Striped_Striped = 12,
    Square_Fish = 18,
    Square_Square = 20,
    Square_Striped = 24,
    Cross_Square = 26,
    Cross_Striped = 27,
    Cross_Cross = 28,
    Color = 33,
    Color_Fish,
    Color_Square,
    Color_Striped,
    Color_Cross = 41,
    Color_Color = 48,
    Dye = 65,
    Dye_Fish,
    Dye_Striped = 68,
    Dye_Square = 72,
    Dye_Color = 80,
    Dye_Dye = 96
}
