/// <summary>
/// One row of the AddMoves config: the diamonds the extra moves cost, how many moves they give
/// and the boosters that come with them.
/// </summary>
public class AddMovesData
{
    public int Id;
    public int Cost;
    public int AddMove;
    public SystemAwardItem[] AddBoosters;
}
