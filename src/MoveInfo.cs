/// <summary>
/// A falling piece's motion carried from one drop to the next: the speed it has gathered. A piece
/// that lands starts again from rest (Reset); a replacement takes the motion over (Clone).
/// </summary>
public class MoveInfo
{
    public float speed;

    public void Clone(MoveInfo other)
    {
        speed = other.speed;
    }

    public void Reset()
    {
        speed = 0f;
    }
}
