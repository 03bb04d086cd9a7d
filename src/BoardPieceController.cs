/// <summary>
/// Board pieces; each PieceType value is the id of the sphere the piece stands for (A_ELNEDEX is
/// the whale sphere, 15).
/// </summary>
public class BoardPieceController
{
	public enum PieceType
	{
		A_ELNEDEX = 15
	}
}
