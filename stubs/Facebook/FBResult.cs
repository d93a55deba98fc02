// Stand-in for the Facebook SDK for Unity (sign-in service): FBResult, the answer handed to a request's callback.
public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    /// <summary>The response body (JSON).</summary>
    public string Text { get; private set; }

    /// <summary>Null or empty when the request succeeded.</summary>
    public string Error { get; private set; }
}
