/*
 * Callback passing two Unity Texture2D objects in a single call.
 */
using UnityEngine;

public delegate void TwoTexturesReceivedFunc(Texture2D texture1, Texture2D texture2);
