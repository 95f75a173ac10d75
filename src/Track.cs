/// <summary>
/// Plain data holder for one track's id, name, level and text.
/// </summary>
public class Track
{
    public int id;
    public string name;
    public int level;
    public string desc;
}
