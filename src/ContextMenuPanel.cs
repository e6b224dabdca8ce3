/*
 * Declares a context menu panel whose behavior comes entirely from AnimatedPanel, adding no
 * members of its own.
 */
using UnityEngine;

public class ContextMenuPanel : AnimatedPanel 
{
}
