namespace VMModelContainer
{
    /// <summary>
    /// Entry of a part's material offset list; the exporters keep the list but store nothing in
    /// it yet.
    /// </summary>
    public class VMMaterialOffSet
    {
    }
}
