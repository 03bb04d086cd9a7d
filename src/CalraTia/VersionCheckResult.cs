namespace CalraTia
{
/// <summary>
/// What the version check found: the kind of update, the update page and installer URLs, the
/// downloaded installer's path and the change notes.
/// </summary>
public class VersionCheckResult
{
    public UpdateType updateType = UpdateType.None;
    public string updateURL;
    public string installURL;
    public string installFile;
    public string updateMessage;

    public override string ToString()
    {
        return "updateType: " + updateType + "\nupdateURL: " + updateURL + "\ninstallURL: " + installURL
            + "\ninstallFile: " + installFile + "\nupdateMessage: " + updateMessage;
    }
}
}
