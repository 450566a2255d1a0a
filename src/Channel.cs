/// <summary>
/// Gives each new channel a unique sequential id, which also serves as its hash.
/// </summary>
public class Channel
{
    static int nextID = 0;
    public readonly int id;

    public Channel()
    {
        this.id = nextID;
        nextID++;
    }

    public override int GetHashCode()
    {
        return id;
    }
}
