/// <summary>
/// Fourteen values numbered 0 to 13, from h3 to D51.
/// </summary>
public enum ElimConfEnum
{
    h3,
    h4,
    h5,
    h6,
    v3,
    v4,
    v5,
    v6,
    L33,
    L34,
    T33,
    C33,
    S22,
    D51
}
