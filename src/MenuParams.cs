/*
 * Per-menu flags for whether a top bar and a menu bar show; both default to true.
 */
using UnityEngine;

public class MenuParams : TogglableUI {
	public bool hasTopBar = true;
	public bool hasMenuBar = true;
}
