/*
 * Three request stages, plus a parameterless callback for signalling content changes.
 */
namespace HTTP
{
    public enum RequestState { Waiting, Reading, Done };
    public delegate void ContentsChangedDelegate();
}
