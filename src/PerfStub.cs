/// <summary>
/// Begins a profile sample on construction and ends it in Dispose.
/// </summary>
public class PerfStub : System.IDisposable
{
    private string token;

    public PerfStub(string token)
    {
        this.token = token;
        PerfTool.Instance.BeginProfile(token);
    }

    /// <summary>
    /// This runs on the calling thread at scope exit when used in a using block.
    /// </summary>
    public void Dispose()
    {
        PerfTool.Instance.EndProfile(token);
    }
}
