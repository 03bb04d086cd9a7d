/*
 * Callback that hands over one Unity Texture2D, whose type comes from UnityEngine.
 */
using UnityEngine;

public delegate void Texture2DReceivedFunc(Texture2D texture);
