/// <summary>
/// Null log.
/// </summary>
public class NullLog : Log
{
    /// <summary>
    /// Logs under the name "null", and RouteLog discards every message at every level.
    /// </summary>
    public NullLog () : base("null")
    {
    }
    
    //! Override and ignore any and all logging.
    public override void RouteLog (LogLevel level, string text)
    {
        //Do Nothing
    }
}
