/// <summary>
/// Callback receiving three integer ids: a variant id, a user id and an owned id.
/// </summary>
public delegate void VisitingCritterDelegate(int variantId, int userId, int ownedId);
