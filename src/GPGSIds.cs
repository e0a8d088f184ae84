/// <summary>
/// Static class holding seventeen public string constants, one per achievement, each named
/// achievement_ plus a lowercase key whose uppercase form ends its string, as achievement_busted
/// ends in BUSTED. Because the members are const, every caller gets the value copied in when it is
/// compiled, so a changed value reaches a caller only after that caller is rebuilt. The class has
/// no state and no methods, and being static it cannot be instantiated.
/// </summary>
public static class GPGSIds
{
    public const string achievement_cat_bath = "YOUR_ACHIEVEMENT_ID_CAT_BATH";
    public const string achievement_couch_hunter = "YOUR_ACHIEVEMENT_ID_COUCH_HUNTER";
    public const string achievement_double_rainbow = "YOUR_ACHIEVEMENT_ID_DOUBLE_RAINBOW";
    public const string achievement_fix_the_door = "YOUR_ACHIEVEMENT_ID_FIX_THE_DOOR";
    public const string achievement_fountain_of_joy = "YOUR_ACHIEVEMENT_ID_FOUNTAIN_OF_JOY";
    public const string achievement_hidden_love_letter = "YOUR_ACHIEVEMENT_ID_HIDDEN_LOVE_LETTER";
    public const string achievement_name_your_cat = "YOUR_ACHIEVEMENT_ID_NAME_YOUR_CAT";
    public const string achievement_popularity = "YOUR_ACHIEVEMENT_ID_POPULARITY";
    public const string achievement_redecorate = "YOUR_ACHIEVEMENT_ID_REDECORATE";
    public const string achievement_renovator = "YOUR_ACHIEVEMENT_ID_RENOVATOR";
    public const string achievement_secret_lab = "YOUR_ACHIEVEMENT_ID_SECRET_LAB";
    public const string achievement_shifty_painting = "YOUR_ACHIEVEMENT_ID_SHIFTY_PAINTING";
    public const string achievement_suit_of_armor = "YOUR_ACHIEVEMENT_ID_SUIT_OF_ARMOR";
    public const string achievement_the_fancy_box = "YOUR_ACHIEVEMENT_ID_THE_FANCY_BOX";
    public const string achievement_wish_tree = "YOUR_ACHIEVEMENT_ID_WISH_TREE";
    public const string achievement_youve_got_mail = "YOUR_ACHIEVEMENT_ID_YOUVE_GOT_MAIL";
    public const string achievement_busted = "YOUR_ACHIEVEMENT_ID_BUSTED";
}
