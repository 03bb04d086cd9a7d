/*
 * Callback passing a Unity Rect area, with the Rect type supplied by UnityEngine.
 */
using UnityEngine;

public delegate void WindowVisibilityDelegate(Rect area);
