/// <summary>
/// Callback receiving a variant id and its data as raw JSON text.
/// </summary>
public delegate void SingleVariantReceivedFunc(int variant_id, string json_text);
