/// <summary>
/// Two callbacks sharing the same int variantId signature, one for entering the scene and one for
/// leaving it.
/// </summary>
public delegate void VariantIsNowInSceneDelegate(int variantId);
public delegate void VariantIsNowNotInSceneDelegate(int variantId);
