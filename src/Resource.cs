namespace ValviRel.Mobile
{
    public partial class Resource
    {
    }
}
