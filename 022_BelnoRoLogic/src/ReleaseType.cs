namespace BelnoRo.Logic
{
    public enum ReleaseType
    {
        Stable
    }
}
