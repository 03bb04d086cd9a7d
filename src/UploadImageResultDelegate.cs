/// <summary>
/// Callback receiving one ImageUploadResult value and returning nothing.
/// </summary>
public delegate void UploadImageResultDelegate(ImageUploadResult result);
