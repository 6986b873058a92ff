/// <summary>
/// Begins a profile sample on construction and ends it in the finalizer.
/// </summary>
public class PerfStub
{
    private string token;

    public PerfStub(string token)
    {
        this.token = token;
        PerfTool.Instance.BeginProfile(token);
    }

    /// <summary>
    /// This runs whenever the garbage collector finalizes the object, not at scope exit.
    /// </summary>
    ~PerfStub()
    {
        PerfTool.Instance.EndProfile(token);
    }
}
