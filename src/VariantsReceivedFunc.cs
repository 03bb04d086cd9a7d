/// <summary>
/// Callback receiving the variants as one unparsed JSON string.
/// </summary>
public delegate void VariantsReceivedFunc(string json_obj);
