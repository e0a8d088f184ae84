/// <summary>
/// Dye is set to 6, so Cross follows as 7; every paired value from Striped_Striped 12 up is given
/// explicitly.
/// </summary>
public enum ExplodeType
{
    None,
    Horizontal,
    Vertical,
    Square,
    Color,
    Dye = 6,
    Cross,
    Striped_Striped = 12,
    Square_Striped = 20,
    Square_Square = 24,
    Cross_Cross = 25,
    Cross_Square = 26,
    Color_Striped = 36,
    Color_Square = 40,
    Color_Color = 48,
    Dye_Striped = 68,
    Dye_Square = 72,
    Dye_Color = 80,
    Dye_Dye = 96
}
