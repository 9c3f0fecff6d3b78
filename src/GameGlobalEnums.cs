// Hair-salon steps in the order HairSalonAllItemView walks them.
public enum HairsalonCategory
{
    /// <summary>
    /// None is the enum's default value, so an unset step reads as None.
    /// </summary>
    None,
    Scissors,
    Shampoo,
    Shower,
    Direr,
    Curler,
    ShowRight,
    HairDress,
    HairColor,
    HairColorAuto,
}

public enum HailsalonAnimationType
{
    Start,
    End,
}

public enum MapMenu
{
    Character,
    DIY,
}

public enum MakeupClearTag
{
    Cheek,
    Eye,
    Mouth,
    face,
}

public enum CameraDeviceType
{
    Front,
    Back,
}

public enum AlbumProcessResult
{
    /// <summary>
    /// None is the enum's default value, so an unset result reads as None.
    /// </summary>
    None,
    Cancelled,
    Failed,
    Successest,
}
