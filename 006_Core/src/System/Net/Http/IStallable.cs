namespace System.Net.Http
{
    /// <summary>
    /// A message handler that can hold its outgoing requests back (StallableHttpClientHandler).
    /// No caller reaches a handler through this type, so it declares no members.
    /// </summary>
    public interface IStallable
    {
    }
}
