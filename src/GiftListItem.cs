using System.Collections.Generic;

/// <summary>
/// One gift of the star-progress chest: it opens once star spent stars have gathered.
/// </summary>
public class GiftListItem
{
    public int index;
    public int star;
    public List<SystemAwardItem> awardItems = new List<SystemAwardItem>();

    public GiftListItem(int index_)
    {
        index = index_;
    }
}
