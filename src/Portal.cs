/// <summary>
/// Pairs a portal id with its entry and exit cells.
/// </summary>
public class Portal {
    public int	id;
    public CellModel	teleIn;
    public CellModel	teleOut; 

    // constructor
    public Portal (int id) {
        this.id = id;
    }
}
