/// <summary>
/// The application when it previews a single sphere: it reports itself as a preview run, and the
/// current sphere is previewSphereID.
/// </summary>
public class PreviewApp : AppBase
{
	public int previewSphereID;

	public override bool RunningAsPreview()
	{
		return true;
	}
}
